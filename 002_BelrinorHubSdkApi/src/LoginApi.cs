/*
 * Fetches an auto-login link from the hub's uiApp endpoint and returns it as a Uri. The caller's
 * bearer token and product key go as headers. Any failure while sending is wrapped in
 * MxAssetException, and each non-OK status is raised as a hub exception.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using RestSharp;

namespace Belrinor.Hub.Sdk.Api
{
	public class LoginApi
	{
		private readonly Settings settings;

		public LoginApi(Settings configSettings) 
		{
			settings = configSettings ?? throw new ArgumentNullException(nameof(configSettings));
        }

        private LoginApi()
        {
            
        }
        public async Task <Uri> GetAutoLoginUrl(string authcode, string productKey, CancellationToken cancellationToken = default(CancellationToken))
		{
			var uri = ApiHelpers.GetEndpointBaseUrl("/core/v1/URL/uiApp", settings.ApiHostName);

			var client = new RestClient
			{
			};

			var request = new RestRequest(uri.ToString ())
			{
				Method = Method.GET
			};				

			request.AddHeader("Authorization", "Bearer " + authcode);
			request.AddHeader("ProductKey", productKey);			

			RestResponse response=null;
			try
			{
				// Any exception thrown during the request, including one from cancellation, is
				// rethrown as MxAssetException with the original as inner exception.
				response = (await client.ExecuteAsync(request, cancellationToken)) as RestResponse;
			}
			catch(Exception ex)
			{
				throw new MxAssetException(ex.Message, ex);
			}
			
			switch (response?.StatusCode) 
			{
			case HttpStatusCode.OK:
			{
				var result =  JsonParseConvert<AutoLoginUrl>.Parse(response.Content);
				// If the body parses to null, the method returns null instead of throwing.
				if (result != null)
				{
					return new Uri(result.Link);
				}
				return null;
			}
			
			// A status of 0 means no HTTP reply came back, so it is reported as a connection
			// failure rather than an API error.
			case 0: // no response from the hub
			{
				throw new MxHubConnectionException(response, $"Could not connect to {uri}. Check your internet connection.");				
			}
			default: // hub api exceptions
			{
                throw new MxHubApiException(response, response.ToString());				
			}
			}	        
		}
    }
}
