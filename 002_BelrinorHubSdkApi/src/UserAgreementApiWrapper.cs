/*
 * Thin facade that forwards each agreement call unchanged to one UserAgreementApi built from the
 * given settings. The cached agreement text and confirmation state therefore persist across calls
 * on the same wrapper.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.MAGIXHUB_API.Helpers;
using RestSharp;

namespace Belrinor.Hub.Sdk.Api
{
    public class UserAgreementApiWrapper
    {
        UserAgreementApi _api;
        Settings _settings;
        public UserAgreementApiWrapper(Settings configSettings)
        {
            _settings = configSettings ?? throw new ArgumentNullException(paramName: nameof(configSettings));
            // The inner client is created once here, so ConfirmAgreement can reuse text loaded by
            // an earlier GetAgreementText call through this wrapper.
            _api = new UserAgreementApi(_settings);
        }
        private UserAgreementApiWrapper()
        { }

        public async Task ConfirmAgreement(string authcode, bool confirm, CancellationToken cancellationToken = default)
        {
            await _api.ConfirmAgreement(authcode, confirm, cancellationToken);
        }

        public async Task<bool> GetAgreementConfirmation(string authcode, CancellationToken cancellationToken = default)
        {
            return await _api.GetAgreementConfirmation(authcode, cancellationToken);
        }

        public async Task<string> GetAgreementText(string locale, CancellationToken cancellationToken = default)
        {
            return await _api.GetAgreementText(locale, cancellationToken);
        }
    }
}
