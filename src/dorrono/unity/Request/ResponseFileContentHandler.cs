/*
 * Streams response bytes unchanged to a temporary file named fileName plus ".tmpx". When
 * GetContent is called at end of stream, it closes that file, moves it over fileName and returns
 * the path as the content. If no bytes ever arrived, GetContent still creates the temporary file
 * and leaves an empty file at fileName.
 */
using System.IO;
using System.Text;
using Request = dorrono.unity.Request.Request;
using Response = dorrono.unity.Request.Response;

namespace dorrono.unity.Request
{
    public class ResponseFileContentHandler : Constraints.IResponseContentHandler
    {
        private Decoder _decoder;
        public Decoder Decoder
        {
            get { return _decoder ?? (_decoder = Encoding.UTF8.GetDecoder()); }
        }
        private FileStream _fileStream;
        private FileStream FileStream
        {
            get
            {
                // FileMode.Create truncates any temporary file left from an earlier run.
                return _fileStream ??
                    (_fileStream = new FileStream(_fileNameTmp, FileMode.Create, FileAccess.Write));
            }
        }
        private string _fileName;
        private string _fileNameTmp;
        private StringBuilder _contentBuffer = new StringBuilder();

        public ResponseFileContentHandler(string fileName)
        {
            _fileName = fileName;
            _fileNameTmp = fileName + ".tmpx";
        }

        public void AddBytes(byte[] bytes, int length, Request req)
        {
            this.FileStream.Write(bytes, 0, length);
        }

        public string GetContent()
        {
            this.FileStream.Close();
            // The overwrite flag replaces an existing file at fileName.
            File.Move(_fileNameTmp, _fileName, true);
            return _fileName;
        }
    }
}
