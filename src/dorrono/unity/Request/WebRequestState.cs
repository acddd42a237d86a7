/*
 * Carries the state for one request between RequestService's async callbacks: the Request, the
 * HttpWebRequest, the response stream once opened, the read buffer and the result callback.
 */
using dorrono.unity.Request;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace dorrono.unity.Request
{
    public class WebRequestState
    {
        private byte[] _bufferRead;
        private Request _request;
        public StringBuilder WebRequestData = new StringBuilder(string.Empty);
        public Decoder StreamDecode = Encoding.UTF8.GetDecoder();
        public WebRequestState(Request req)
        {
            _request = req;
        }
        public byte[] BufferRead
        {
            // Sized from Request.BufferSize on first access; the same array is reused for every
            // chunk read.
            get { return _bufferRead ?? (_bufferRead = new byte[this.Request.BufferSize]); }
        }
        public HttpWebRequest WebRequest { get; set; }
        public Stream WebResponseStream { get; set; }
        public Request Request { get { return _request; } set { _request = value; } }
        public Action<Exception, Response> Callback { get; internal set; }
    }
}
