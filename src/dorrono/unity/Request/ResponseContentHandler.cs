/*
 * Collects response bytes as UTF-8 text across chunks. One Decoder keeps its state between
 * AddBytes calls, so a multi-byte character split across two chunks still decodes into one
 * character.
 */
using System.Text;
using Request = dorrono.unity.Request.Request;
using Response = dorrono.unity.Request.Response;

namespace dorrono.unity.Request
{
    public class ResponseContentHandler : Constraints.IResponseContentHandler
    {
        private Decoder _decoder;
        private Decoder Decoder
        {
            get { return _decoder ?? (_decoder = Encoding.UTF8.GetDecoder()); }
        }

        private StringBuilder _contentBuffer = new StringBuilder();

        public ResponseContentHandler() { }
        public void AddBytes(byte[] bytes, int length, Request req)
        {
            char[] utf8chars = new char[req.BufferSize];
            int charLength = Decoder.GetChars(bytes, 0, length, utf8chars, 0);
            _contentBuffer.Append(utf8chars, 0, charLength);
        }

        /// <summary>
        /// The buffer is never cleared, so repeated calls return everything collected so far.
        /// </summary>
        public string GetContent()
        {
            return _contentBuffer.ToString();
        }
    }
}
