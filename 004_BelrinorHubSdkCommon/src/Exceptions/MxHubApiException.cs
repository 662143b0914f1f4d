/*
 * Carries a failed hub HTTP call together with whichever response object the caller had: an
 * HttpResponseMessage, a RestSharp response, an HttpWebResponse, or a WebException. Each
 * constructor fills only the matching property plus StatusCode. The first three also build the
 * message as the given text, then "HttpStatusCode: …" and "RequestMessage: …" on separate lines;
 * each dereferences its response, so none may receive null.
 */
using RestSharp;
using System;
using System.Net;
using System.Net.Http;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    public class MxHubApiException : Exception
    {
        public HttpResponseMessage Response { get; private set; }
        public HttpWebResponse WebResponse { get; private set; }
        public IRestResponse RestResponse { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Prefers the HttpResponseMessage reason phrase and falls back to the RestSharp status
        /// description; when the exception came from an HttpWebResponse or WebException, both are
        /// absent and null is returned.
        /// </summary>
        public string ReasonPhrase
        {
            get
            {
                if (Response != null && Response.ReasonPhrase != null)
                {
                    return Response.ReasonPhrase;
                }

                return RestResponse?.StatusDescription;
            }
        }

        /// <summary>
        /// The RequestMessage line here holds the request's ToString text, while the other
        /// constructors put the status description there.
        /// </summary>
        public MxHubApiException(HttpResponseMessage response, string message = "") :
            base(message + Environment.NewLine +
                 "HttpStatusCode: " + response.StatusCode.ToString() + Environment.NewLine +
                 "RequestMessage: " + response.RequestMessage)
        {
            Response = response;
            StatusCode = response.StatusCode;
        }

        public MxHubApiException(IRestResponse response, string message = "") :
            base(message + Environment.NewLine +
                "HttpStatusCode: " + response.StatusCode.ToString() + Environment.NewLine +
                "RequestMessage: " + response.StatusDescription)
        {
            RestResponse = response;
            StatusCode = response.StatusCode;
        }

        public MxHubApiException(HttpWebResponse response, string message = "") :
           base(message + Environment.NewLine +
                "HttpStatusCode: " + response.StatusCode.ToString() + Environment.NewLine +
                "RequestMessage: " + response.StatusDescription)
        {
            WebResponse = response;
            StatusCode = response.StatusCode;
        }

        public MxHubApiException(WebException webException, string message = "") :
            base(message)
        {
            WebResponse = (HttpWebResponse)webException.Response;

            // A WebException without a response, such as a failed connection, leaves StatusCode at
            // 0, which is no named HttpStatusCode value.
            if (WebResponse != null)
            {
                StatusCode = ((HttpWebResponse)webException.Response).StatusCode;
            }
            else
            {
                StatusCode = 0;
            }
        }
    }
}
