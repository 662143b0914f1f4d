/*
 * Fetches account data for the holder of the bearer token. GetUserInfo reads the user profile from
 * the Content endpoint, and GetLimitations reads subscription limits from the core Limitation
 * endpoint, which also needs the subscription key. Both build a fresh RestClient per call, treat a
 * zero status as a lost connection, raise MxHubApiException for other non-OK replies, and
 * deserialize the body only on OK.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.Converters;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Common.Model;
using Newtonsoft.Json;
using RestSharp;
using static Belrinor.Hub.Sdk.Common.Helpers.ApiHelpers;

namespace Belrinor.Hub.Sdk.Api
{
    public class UserInfoApi
    {
        Settings _settings;
        public UserInfoApi(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException(paramName: nameof(configSettings));
        }
        private UserInfoApi()
        { }

        public async Task<UserInfo> GetUserInfo(string authcode, CancellationToken cancellationToken = default)
        {
            RestClient client = new();
            Uri uri = GetEndpointBaseUrl("v0/api/Content/userinfo/", _settings.ApiHostName);
            RestRequest request = new(uri)
            {
                Method = Method.GET
            };
            _ = request.AddHeader("Authorization", "Bearer " + authcode);
            RestResponse response = await client.ExecuteAsync(request, cancellationToken) as RestResponse;
            if (response.StatusCode == default(HttpStatusCode))
            {
                throw new MxHubConnectionException(response, $"Could not connect to {uri}. Check your internet connection.");
            }

            // Non-OK statuses throw with an empty message, but the response object still travels
            // with the exception.
            return response.StatusCode != HttpStatusCode.OK ? throw new MxHubApiException(response, "") : JsonConvert.DeserializeObject<UserInfo>(response.Content);
        }

        public async Task<Limitation> GetLimitations(string authcode, CancellationToken cancellationToken = default)
        {
            Uri uri = GetEndpointBaseUrl("Core/v1/Limitation", _settings.ApiHostName);

            RestClient client = new();
            RestRequest restRequest = new(uri.ToString())
            {
                Method = Method.GET
            };
            _ = restRequest.AddHeader("Authorization", "Bearer " + authcode);
            _ = restRequest.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey);


            RestResponse response = null;
            // Exceptions thrown while sending are rewrapped as MxAssetException, with the original
            // kept as the inner exception.
            try
            {
                response = await client.ExecuteAsync(restRequest, cancellationToken) as RestResponse;
            }
            catch (Exception ex)
            {
                throw new MxAssetException(ex.Message, ex);
            }

            // The status is read through a null-conditional, so the switch compares a nullable
            // value, and case default matches a zero status.
            switch (response?.StatusCode)
            {
                case HttpStatusCode.OK:
                    // The pattern check returns the parsed Limitation, or null when parsing yields
                    // nothing.
                    return JsonParseConvert<Limitation>.Parse(response.Content) is Limitation result ? result : null;
                case default(HttpStatusCode):
                    throw new MxHubConnectionException(response, $"Could not connect to {uri}. Check your internet connection.");
                default:
                    throw new MxHubApiException(response, response.ToString());
            }
        }
    }
}
