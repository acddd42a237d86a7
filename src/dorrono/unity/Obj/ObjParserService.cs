using System.IO;
using System.Text.RegularExpressions;
using System.Text;

namespace dorrono.unity.Obj
{
    public class ObjParserService
    {
        public ObjParserService()
        {
        }

        /// <summary>
        /// Find line of format "mtllib <name.mtl>" in given .obj file
        /// and return <name.mtl>
        /// </summary>
        /// <param name="objFile">
        /// full path to .obj file
        /// </param>
        /// <returns>
        /// returns the name of the found .mtl file (without path info)
        /// if nothing found an empty string will be returned
        /// </returns>
        public string FindMtlInObjFile(string objFile)
        {
            // Reading stops at the first match, so the rest of a large file is not read.
            // FileShare.ReadWrite lets the file be read while another process holds it open for
            // writing.
            string retval = string.Empty;
            string line = null;
            using (FileStream stream = new FileStream(objFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The reader detects a byte order mark. The pattern requires "mtllib " at the very
                // start of the line.
                using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8,
                                                               true, 128))
                {
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        Match match = Regex.Match(line, @"^mtllib (.*)$");
                        if (match.Success)
                        {
                            retval = match.Groups[1].Value;
                            break;
                        }
                    }
                }
            }
            return retval;
        }
    }
}
