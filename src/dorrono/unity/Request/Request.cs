/*
 * Builds an HTTP request fluently: Get, Post, Body, Set, SetTimeout, the handler setters and Use
 * each change this instance and return it, so calls chain. CreateWebRequest turns the collected
 * state into an HttpWebRequest. ASync and Sync both block on the calling thread, read the whole
 * response as text and wrap it in a Response. The middleware list and the handlers are consumed by
 * RequestService's non-blocking path. Each handler property creates its default implementation on
 * first read when none was set.
 */
using dorrono.unity.Request.Constraints;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

namespace dorrono.unity.Request
{
    #region Request
    public class Request
    {
        private IResponseContentHandler _responseContentHandler;
        private ResponseDataHandler _responseDataHandler;
        private RequestBodyHandler _requestBodyHandler;

        public Request() { }

        public string Uri { get; set; }
        public EMethod Method { get; set; }
        public Action<WebRequest> BodyWriter { get; set; }
        private Dictionary<string, string> _header = new Dictionary<string, string>();
        /// <summary>
        /// Timeout in milliseconds, 300000 by default (5 minutes); it applies to the web request
        /// and to each chunk read that RequestService waits on.
        /// </summary>
        private int _timeout = 300000;
        /// <summary>
        /// Number of bytes requested per read in RequestService; it also sizes WebRequestState's
        /// buffer and ResponseContentHandler's char array.
        /// </summary>
        private int _bufferSize = 1024;
        /// <summary>
        /// Run in order by RequestService.Async before the web request is built; ASync and Sync do
        /// not run them.
        /// </summary>
        private List<Action<Request>> _middleware = new List<Action<Request>>();
        public Dictionary<string, string> Header { get { return _header; } }
        public int Timeout { get { return _timeout; } set { _timeout = value; } }
        public int BufferSize { get { return _bufferSize; } set { _bufferSize = value; } }
        public List<Action<Request>> Middleware { get { return _middleware; } }
        public IResponseContentHandler ResponseContentHandler { get { return _responseContentHandler ?? (_responseContentHandler = new ResponseContentHandler()); } set { _responseContentHandler = value; } }
        public ResponseDataHandler ResponseDataHandler { get { return _responseDataHandler ?? (_responseDataHandler = new ResponseDataHandler()); } set { _responseDataHandler = value; } }
        public RequestBodyHandler RequestBodyHandler { get { return _requestBodyHandler ?? (_requestBodyHandler = new RequestBodyHandler()); } set { _requestBodyHandler = value; } }

        public Request Get(string uri)
        {
            this.Method = EMethod.GET;
            this.Uri = uri;
            return this;
        }

        public Request Post(string uri)
        {
            this.Method = EMethod.POST;
            this.Uri = uri;
            return this;
        }

        /// <summary>
        /// Writing is deferred until CreateWebRequest runs. The string is sent as-is, labelled as
        /// form-urlencoded, and ContentLength is its UTF-8 byte count, so "a=é" gives 4.
        /// </summary>
        public Request Body(string body)
        {
            this.BodyWriter = (webRequest) =>
            {
                webRequest.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                webRequest.ContentLength = bytes.Length;
                Stream requestStream = webRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
            };
            return this;
        }

        public Request Set(string key, string value)
        {
            // Setting a key again replaces the previous value.
            this.Header[key] = value;
            return this;
        }

        public Request SetTimeout(int timeout)
        {
            this.Timeout = timeout;
            return this;
        }

        public Request SetResponseContentHandler(IResponseContentHandler responseContentHandler)
        {
            this.ResponseContentHandler = responseContentHandler;
            return this;
        }

        public Request SetResponseDataHandler(ResponseDataHandler responseDataHandler)
        {
            this.ResponseDataHandler = responseDataHandler;
            return this;
        }

        public Request SetRequestBodyHandler(RequestBodyHandler requestBodyHandler)
        {
            this.RequestBodyHandler = requestBodyHandler;
            return this;
        }

        public Request Use(Action<Request> middleware)
        {
            _middleware.Add(middleware);
            return this;
        }

        /// <summary>
        /// Headers, timeout and method are set before the body writer runs, because HttpWebRequest
        /// rejects header changes once the request stream has been obtained. The cast throws for a
        /// URI scheme that does not produce an HttpWebRequest.
        /// </summary>
        internal HttpWebRequest CreateWebRequest()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Uri);
            foreach (var header in Header)
            {
                request.Headers[header.Key] = header.Value;
            }
            request.Timeout = Timeout;
            request.Method = Method.ToString();
            if (BodyWriter != null)
            {
                RequestBodyHandler.WriteBody(request, this);
            }
            return request;
        }

        /// <summary>
        /// Blocks on the calling thread and calls cb before the finally block, so RawWebResponse is
        /// still open during cb. If cb itself throws inside the try, the catch calls cb a second
        /// time with that exception.
        /// </summary>
        public void ASync(Action<Exception, Response> cb)
        {
            StreamReader streamReader = null;
            WebResponse response = null;
            try
            {
                HttpWebRequest request = CreateWebRequest();
                response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                streamReader = new StreamReader(dataStream);
                string receivedData = streamReader.ReadToEnd();
                Response res = new Response();
                res.Request = this;
                res.Content = receivedData;
                res.RawWebResponse = response;
                cb(null, res);
            }
            catch (Exception ex)
            {
                cb(ex, null);
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        public Response Sync()
        {
            Response res = null;
            StreamReader streamReader = null;
            WebResponse response = null;
            try
            {
                HttpWebRequest request = CreateWebRequest();
                response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                streamReader = new StreamReader(dataStream);
                string receivedData = streamReader.ReadToEnd();
                res = new Response();
                res.Request = this;
                res.Content = receivedData;
                // The finally block closes this response before Sync returns, so the caller gets a
                // RawWebResponse that is already closed.
                res.RawWebResponse = response;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
            return res;
        }

        public enum EMethod { GET, POST }
    }
    #endregion
}
