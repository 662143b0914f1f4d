/*
 * Wraps a RestSharp response from a failed hub connection, keeping the response and its status
 * code for callers.
 */
using RestSharp;
using System;
using System.Net;
using System.Net.Http;

namespace Belrinor.Hub.Sdk.Common.Exceptions
{
    public class MxHubConnectionException : Exception
    {
        public IRestResponse RestResponse { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// The message is the given text followed by the status code and description on separate
        /// lines.
        /// </summary>
        public MxHubConnectionException(IRestResponse response, string message = "") :
            base(message + Environment.NewLine +
                "HttpStatusCode: " + response.StatusCode.ToString() + Environment.NewLine +
                "RequestMessage: " + response.StatusDescription)
        {
            RestResponse = response;
            StatusCode = response.StatusCode;
        }
    }
}
