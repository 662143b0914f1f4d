/*
 * Reads and confirms a user agreement through the core/v1 endpoints, sending the configured
 * subscription key with every request and a bearer token where a user is involved.
 * GetAgreementText loads the agreement and keeps it in _agreementTextInfo. ConfirmAgreement needs
 * that record's id; if none has been loaded it fetches the English text itself, otherwise it
 * reuses a text loaded earlier in any language. GetAgreementConfirmation stores the parsed state
 * in _agreementInfo. Each method maps a zero status to MxHubConnectionException and other
 * unexpected statuses to MxHubApiException.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.MAGIXHUB_API.Helpers;
using Newtonsoft.Json;
using RestSharp;
using static Belrinor.Hub.Sdk.Common.Helpers.ApiHelpers;

namespace Belrinor.Hub.Sdk.Api
{
    public class UserAgreementApi
    {
        /// <summary>
        /// Last parsed confirmation state, written by GetAgreementConfirmation on status OK.
        /// </summary>
        private AgreementInfoGet _agreementInfo;
        /// <summary>
        /// Last loaded agreement text record. Its id is what ConfirmAgreement posts.
        /// </summary>
        private AgreementTextInfo _agreementTextInfo;

        Settings _settings;
        public UserAgreementApi(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException(paramName: nameof(configSettings));
        }
        private UserAgreementApi()
        { }

        public async Task ConfirmAgreement(string authcode, bool confirm, CancellationToken cancellationToken = default)
        {
            Uri uri = GetEndpointBaseUrl("core/v1/Agreement", _settings.ApiHostName);

            // With no text record loaded there is no text id to confirm, so the English text is
            // fetched first and its return value is discarded.
            if (_agreementTextInfo == null)
            {
                _ = await GetAgreementText("en", default);
            }
            AgreementInfoPost agreementInfo = new()
            {
                confirmed = confirm,
                agreementTextId = _agreementTextInfo.id
            };

            RestClient client = new();
            RestRequest restRequest = new(uri.ToString())
            {
                Method = Method.POST
            };
            _ = restRequest.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey).AddHeader("Authorization", "Bearer " + authcode);

            // The payload is serialized by hand with JsonConvert and then passed in as the JSON
            // body.
            string json = JsonConvert.SerializeObject(agreementInfo);
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.AddJsonBody(json);

            RestResponse response = await client.ExecuteAsync(restRequest, cancellationToken) as RestResponse;
            if (response.StatusCode == default(HttpStatusCode))
            {
                throw new MxHubConnectionException(response, "Could not set confirm information. Check your internet connection.");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.ToString());
            }
        }

        public async Task<bool> GetAgreementConfirmation(string authcode, CancellationToken cancellationToken = default)
        {
            Uri uri = GetEndpointBaseUrl("core/v1/Agreement", _settings.ApiHostName);

            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.GET
            };
            _ = request.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey).AddHeader("Authorization", "Bearer " + authcode);

            RestResponse response = await client.ExecuteAsync(request, cancellationToken) as RestResponse;
            switch (response.StatusCode)
            {
                // Only OK carries a body. NoContent means no confirmation record exists and counts
                // as not confirmed.
                case HttpStatusCode.OK:
                    _agreementInfo = JsonConvert.DeserializeObject<AgreementInfoGet>(response.Content);
                    return _agreementInfo.confirmed;
                case HttpStatusCode.NoContent:
                    return false;
                case default(HttpStatusCode):
                    throw new MxHubConnectionException(response, "Could not get confirmation information. Check your internet connection.");
                default:
                    throw new MxHubApiException(response, response.ToString());
            }
        }

        public async Task<string> GetAgreementText(string locale, CancellationToken cancellationToken = default)
        {
            Uri uri = GetEndpointBaseUrl("core/v1/AgreementText", _settings.ApiHostName);

            RestClient client = new();
            RestRequest request = new(uri.ToString())
            {
                Method = Method.GET
            };
            // This request carries only the subscription key and the language, with no bearer
            // token.
            _ = request.AddHeader("Ocp-Apim-Subscription-Key", _settings.OcpApimSubscriptionKey).AddQueryParameter("language", locale);

            RestResponse response = await client.ExecuteAsync(request, cancellationToken) as RestResponse;
            if (response.StatusCode == default(HttpStatusCode))
            {
                throw new MxHubConnectionException(response, "Could not get confirmation text. Check your internet connection.");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new MxHubApiException(response, response.ToString());
            }

            string cont = response.Content;
            _agreementTextInfo = JsonConvert.DeserializeObject<AgreementTextInfo>(cont);
            // The literal two-character sequences backslash-n, backslash-r and backslash-quote are
            // turned into a real newline, carriage return and quote.
            return _agreementTextInfo.text.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\\"", "\"");
        }
    }
}
