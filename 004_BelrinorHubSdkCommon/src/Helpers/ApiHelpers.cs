using System;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    /// <summary>
    /// Builds the https endpoint URLs of the hub APIs.
    /// </summary>
    public static class ApiHelpers
    {
        /// <summary>
        /// The body of a call that answers a single value as text.
        /// </summary>
        public class StringResponse
        {
            public string Response { get; set; }
        }

        /// <summary>
        /// https://hostName/endpoint; a leading '/' of the endpoint is optional and a trailing one
        /// is kept.
        /// </summary>
        public static Uri GetEndpointBaseUrl(string endpoint, string hostName)
        {
            return new Uri("https://" + hostName + "/" + endpoint.TrimStart('/'));
        }

        /// <summary>
        /// https://hostName:port/endpoint, for a host that listens on a port of its own.
        /// </summary>
        public static Uri GetEndpointBaseUrl(string endpoint, string hostName, int port)
        {
            return GetEndpointBaseUrl(endpoint, hostName + ":" + port);
        }
    }
}
