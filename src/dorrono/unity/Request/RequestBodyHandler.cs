/*
 * Writes a request body by calling the Request's BodyWriter on the web request; CreateWebRequest
 * calls it only when BodyWriter is set.
 */
using System.Net;

namespace dorrono.unity.Request
{
    public class RequestBodyHandler
    {
        public RequestBodyHandler() { }

        public void WriteBody(HttpWebRequest webRequest, Request req)
        {
            req.BodyWriter(webRequest);
        }
    }
}
