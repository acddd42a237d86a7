/*
 * Holds the result of a request. Content is the response text, or the saved file's path when
 * ResponseFileContentHandler is used. Request and RawWebResponse are set only by Request.ASync and
 * Sync.
 */
using System.Net;

namespace dorrono.unity.Request
{
    #region Response
    public class Response
    {
        public Response() { }
        public Request Request { get; set; }
        public string Content { get; set; }
        public WebResponse RawWebResponse { get; set; }
    }
    #endregion
}
