/*
 * Runs a Request without blocking, using HttpWebRequest's Begin/End pattern. Async applies the
 * middleware, builds the web request and starts BeginGetResponse with a WebRequestState carrying
 * the request, callback and read buffer. WebResponseCallback opens the response stream, and
 * BeginRead starts chunked reads. ReadCallback feeds each chunk to the request's
 * ResponseContentHandler and, at end of stream, passes its GetContent result to the callback.
 * Async<T> adds deserialization through the request's ResponseDataHandler on top.
 */
using UnityEngine;
using System;
using System.Net.Security;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace dorrono.unity.Request
{
    public class RequestService
    {
        public RequestService() { }

        public void Async<T>(Request req, Action<Exception, T> cb) where T : class
        {
            this.Async(req, (ex, res) =>
            {
                try
                {
                    if (ex != null)
                    {
                        throw ex;
                    }
                    // A failure inside GetData, such as malformed JSON, is caught below and
                    // reported as an error with null data.
                    T data = req.ResponseDataHandler.GetData<T>(res.Content, req, res);
                    cb(ex, data);
                }
                catch (Exception exception)
                {
                    Debug.LogError("RequestService.Async<T>() " + exception);
                    cb(exception, null);
                }
            });
        }

        public void Async(Request req, Action<Exception, Response> cb)
        {
            try
            {
                // ServicePointManager's callback is process-wide, so assigning it here affects
                // every HTTPS request in the process and is repeated on each call.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    MyRemoteCertificateValidationCallback);
                // also see http://wiki.unity3d.com/index.php/ValidateServerCertificate
				Debug.Log("RequestService.Async(): Uri: " + req.Uri);
                // Middleware runs in list order and may change req before its headers and URI are
                // read by CreateWebRequest.
                foreach (Action<Request> middleware in req.Middleware)
                {
                    middleware(req);
                }
                HttpWebRequest request = req.CreateWebRequest();
                WebRequestState webRequestState = new WebRequestState(req);
                webRequestState.Request = req;
                webRequestState.WebRequest = request;
                webRequestState.Callback = cb;
                request.BeginGetResponse(new AsyncCallback(WebResponseCallback), webRequestState);
            }
            catch (Exception ex)
            {
                Debug.LogError("RequestService.Async() " + ex);
                if (cb != null)
                {
                    cb(ex, null);
                }
            }
        }

        /// <summary>
        /// Any policy error other than a chain error returns false at once; for example, a name
        /// mismatch alone is rejected. With chain errors, the chain is rebuilt with online
        /// revocation checking for each status other than RevocationStatusUnknown, and one failed
        /// rebuild makes the result false. If every status is RevocationStatusUnknown, the result
        /// stays true.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(System.Object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
            {
                return false;
            }
            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }

        private void WebResponseCallback(IAsyncResult ar)
        {
            WebRequestState state = ar.AsyncState as WebRequestState;
            Stream responseStream = null;
            try
            {
                HttpWebRequest request = state.WebRequest;
                // EndGetResponse throws WebException for HTTP error statuses, so those reach the
                // callback through the catch.
                WebResponse webResponse = request.EndGetResponse(ar);
                responseStream = webResponse.GetResponseStream();
                state.WebResponseStream = responseStream;
                // Read first chunk into buffer
                BeginRead(state);
            }
            catch (Exception ex)
            {
                Debug.LogError("RequestService.WebResponseCallback() " + ex);
                if (state.Callback != null)
                {
                    state.Callback(ex, null);
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                }
            }
            finally
            {

            }
        }

        private void ReadCallback(IAsyncResult ar)
        {
            WebRequestState state = ar.AsyncState as WebRequestState;
            Stream responseStream = state.WebResponseStream;
            try
            {
                // Throws when ReadTimeoutCallback has closed the stream; the catch then reports
                // the error and closes the stream.
                int bytesRead = responseStream.EndRead(ar);
                if (bytesRead > 0)
                {
                    // The handler lives on the Request and is created once, so running the same
                    // Request again appends to content already collected.
                    state.Request.ResponseContentHandler.AddBytes(state.BufferRead, bytesRead, state.Request);
                    // get the next chunk
                    BeginRead(state);
                }
                else
                {
                    // This Response carries only Content; Request and RawWebResponse stay null on
                    // this path.
                    Response resp = new Response();
                    resp.Content = state.Request.ResponseContentHandler.GetContent();
                    if (state.Callback != null)
                    {
                        state.Callback(null, resp);
                    }
                    responseStream.Close();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("RequestService.ReadCallback() " + ex);
                if (state.Callback != null)
                {
                    state.Callback(ex, null);
                }
                responseStream.Close();
            }
            finally
            {
            }
        }

        /// <summary>
        /// The web request's Timeout does not reach reads of the response stream, so a read still
        /// pending after it closes the stream, which ends the read with an error.
        /// </summary>
        private void BeginRead(WebRequestState state)
        {
            // Each chunk registers its own one-shot wait of Timeout milliseconds on the read's
            // wait handle, so the limit applies per chunk, not to the whole download.
            IAsyncResult result = state.WebResponseStream.BeginRead(state.BufferRead, 0, state.Request.BufferSize, new AsyncCallback(ReadCallback), state);
            ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(ReadTimeoutCallback), state, state.Request.Timeout, true);
        }

        /// <summary>
        /// timedOut is false when the read completed first, and then nothing is done.
        /// </summary>
        private void ReadTimeoutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                ((WebRequestState)state).WebResponseStream.Close();
            }
        }
    }
}
