/*
 * Obtains OAuth access tokens through an MSAL public client application and uses them to call the
 * user info and auto-login APIs. GetToken returns a token stored by SetToken, or else builds the
 * MSAL application lazily and calls AcquireToken. AcquireToken tries a silent request for the
 * first cached account, then an interactive sign-in when Login has set the force flag. An empty
 * result or any failure leads to Logout, which clears the shared state (_token, _forceLogin,
 * _login) and removes every cached account. When a cache path is configured, the MSAL token cache
 * is loaded from and saved to a DPAPI-protected file around each cache access, guarded by one
 * static lock.
 */
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Common.Authentication;
using Belrinor.Hub.Sdk.Common.Model;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Belrinor.Hub.Sdk.OpenIdConnectAuth
{
    /// <summary>
    /// The microsoft oAuth 2.0 implementation for BELRINOR Hub.
    /// </summary>
    /// <remarks>
    /// See: <see href="https://github.com/AzureAD/microsoft-authentication-library-for-dotnet" />
    /// </remarks>
    public class BelrinorHubOpenIdConnectAuthenticationProvider : IAuthenticationProvider
    {
        /// <summary>
        /// Null until GetToken or GetIsAutoLoginActive builds it; while null, DeleteCache removes
        /// nothing.
        /// </summary>
        private IPublicClientApplication _app;
        /// <summary>
        /// When non-empty, GetToken returns this value without contacting MSAL; only SetToken sets
        /// it and Logout clears it.
        /// </summary>
        private string _token;
        private Settings _settings;
        /// <summary>
        /// Keeps the constructor's scopes so SetOverrideScope(FromConfig) can restore them after an
        /// override.
        /// </summary>
        string[] _initialConfigScopes;
        private string _cacheFilePath;
        /// <summary>
        /// Static, so every instance in the process takes the same lock around cache file reads and
        /// writes.
        /// </summary>
        private static readonly object _fileLock = new object();
        /// <summary>
        /// Set by Login and read by AcquireToken to choose between the custom web UI and MSAL's own
        /// UI; cleared by Logout.
        /// </summary>
        ExternalWebLogin.UserLogin _login;
        /// <summary>
        /// True only between Login and the end of a successful AcquireToken pass or a Logout; it
        /// enables the interactive step.
        /// </summary>
        bool _forceLogin = false;

        private static void SetProtocolSecurityOptions()
        {
            // The setting is process-wide; when it is SystemDefault the OS choice is left alone.
            var protocols = ServicePointManager.SecurityProtocol;
            if (protocols != SecurityProtocolType.SystemDefault)
            {
                // Adds TLS 1.2 and removes TLS 1.0 and 1.1, e.g. Ssl3|Tls becomes Ssl3|Tls12.
                ServicePointManager.SecurityProtocol = (protocols | SecurityProtocolType.Tls12) & ~(SecurityProtocolType.Tls | SecurityProtocolType.Tls11);
            }
        }

        private string _vegasContent = "https://identity.example/00000000-0000-0000-0000-000000000000/vegas.content"; //use this to skip terms and core user details scopes
        private string _coreUserDetails = "https://identity.example/00000000-0000-0000-0000-000000000000/core.userdetail";

        /// <summary>
        /// Instantiates a new instance of the <see cref="BelrinorHubOpenIdConnectAuthenticationProvider"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ArgumentNullException">settings</exception>
        public BelrinorHubOpenIdConnectAuthenticationProvider(Settings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // _settings is the caller's object, so later scope overrides also change the caller's
            // Scopes.
            _settings = settings;
            _cacheFilePath = _settings.UserTokenCacheFilePath;
            _settings.Scopes = settings.Scopes;
            _initialConfigScopes = settings.Scopes;

        }

        public enum eScope
        {
            FromConfig, VegasContentApp
        }

        /// <summary>
        /// Replaces _settings.Scopes, which the next silent or interactive request reads; a token
        /// already stored in _token is still returned as is.
        /// </summary>
        public void SetOverrideScope(eScope overrideScope = eScope.FromConfig)
        {
            switch (overrideScope)
            {
                case eScope.FromConfig:
                    _settings.Scopes = _initialConfigScopes;
                    break;
                case eScope.VegasContentApp:
                    _settings.Scopes = new string[] { _vegasContent, _coreUserDetails};
                    break;

                default:
                    break;
            }
        }

        internal async Task<string> AcquireToken()
        {
            AuthenticationResult authResult = null;
            try
            {
                // Only the first cached account is tried for silent acquisition.
                var result = (await _app.GetAccountsAsync()).ToList();
                if (result.Any())
                {
                    // With _forceLogin a failed silent attempt falls through to the interactive
                    // sign-in. Otherwise MsalUiRequiredException is caught below and other MSAL
                    // failures reach the catch in GetToken; both log out.
                    try
                    {
                        authResult = await _app.AcquireTokenSilent(_settings.Scopes, result.FirstOrDefault()).ExecuteAsync();
                    }
                    catch (MsalException) when (_forceLogin)
                    {
                    }
                }
                // A caller-supplied login delegate drives the interactive flow through
                // ExternalWebLogin as a custom web UI.
                if (_forceLogin && _login != null)
                {
                    var embeddedWebViewUsableForLogin = _app.IsSystemWebViewAvailable;
                    authResult = await _app.AcquireTokenInteractive(_settings.Scopes)
                         .WithCustomWebUi(new ExternalWebLogin(_login))
                        .WithPrompt(Prompt.SelectAccount)
                         .ExecuteAsync();


                }
                else if (_forceLogin)
                {
                    // Uses the embedded web view only when no system web view is available.
                    var embeddedWebViewUsableForLogin = !_app.IsSystemWebViewAvailable;
                    authResult = await _app.AcquireTokenInteractive(_settings.Scopes)
                        .WithUseEmbeddedWebView(embeddedWebViewUsableForLogin) //System webview will stop embedded if usable
                        .WithPrompt(Prompt.SelectAccount)
                        .ExecuteAsync();
                }
                // Reached only when no exception escaped, so a failed interactive attempt leaves
                // the flag set for the next call.
                _forceLogin = false;
            }

            catch (MsalUiRequiredException)
            {
            }
            // Without forced login and with no cached account, authResult stays null, so this
            // wipes the cache; the method then returns an empty string rather than null.
            if ((authResult == null)||(string.IsNullOrEmpty(authResult.AccessToken)))
            {
                await Logout();
            }
            return authResult != null ? authResult.AccessToken : string.Empty;
        }


        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <returns>The access token</returns>
        /// <exception cref="MsalUiRequiredException"></exception>
        public async Task<string> GetToken(System.Threading.CancellationToken cancellationToken = default)
        {
            // Re-applied on each public call because ServicePointManager is shared by the whole
            // process.
            SetProtocolSecurityOptions();
            if (!string.IsNullOrEmpty(_token))
                return _token;

            if (_app == null)
            {
                _app = GetApplicationBuilder();
            }
            // Any exception from AcquireToken logs out and yields an empty string, so callers
            // check for an empty result rather than catching.
            try
            {
                return await AcquireToken();
            }
            catch (Exception)
            {
                await Logout();
                return string.Empty;
            }
        }

        /// <summary>
        /// Cache persistence is attached only when a cache path is configured; otherwise this class
        /// never writes the MSAL cache to disk.
        /// </summary>
        private IPublicClientApplication GetApplicationBuilder()
        {
            var app =
                PublicClientApplicationBuilder
                .Create(_settings.ClientId)
                .WithB2CAuthority(_settings.Authority)
                .WithRedirectUri(_settings.RedirectUrl)
                .Build();

            if (!string.IsNullOrEmpty(_cacheFilePath))
            {
                // GetFullPath resolves a relative file name so GetDirectoryName yields a real
                // directory.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_cacheFilePath))); // Ensure directory exists
                EnableSerialization(app.UserTokenCache);
            }

            return app;
        }

        public async Task<UserPlan[]> GetPlans(System.Threading.CancellationToken cancellationToken = default)
        {
            SetProtocolSecurityOptions();
            UserInfo ui = null;
            UserPlan[] ups = null;

            // Returns null, not an empty array, when no token or no user info is obtained.
            if (!string.IsNullOrEmpty(await GetToken(cancellationToken)))
            {
                ui = await GetUserInfo(cancellationToken);
                if (ui != null)
                    ups = ui.Plans.Select(p=> new UserPlan() { ContentCategory = p.DbUserPlan.ContentCategory, Name = p.DbUserPlan.Name, SpaceGB = p.DbUserPlan.SpaceGB}).ToArray();
            }
            return ups;
        }


        public async Task<UserInfo> GetUserInfo(System.Threading.CancellationToken cancellationToken = default)
        {
            SetProtocolSecurityOptions();
            var infoApi = new UserInfoApi(new Belrinor.Hub.Sdk.Api.Settings { ApiHostName = _settings.ApiHostName });
            // The token passed on may be an empty string if acquisition failed.
            return await infoApi.GetUserInfo(await GetToken(cancellationToken));
        }

        public async Task<Uri> GetAutoLoginUrl(string productKey, CancellationToken cancellationToken = default)
        {
            SetProtocolSecurityOptions();
            var api = new LoginApi(new Belrinor.Hub.Sdk.Api.Settings { ApiHostName = _settings.ApiHostName });
            return await api.GetAutoLoginUrl(await GetToken(cancellationToken), productKey, cancellationToken);
        }

        /// <summary>
        /// Checks whether a token can be obtained silently for the first cached account; it stores
        /// no token and never logs out, and MSAL failures other than MsalUiRequiredException
        /// propagate.
        /// </summary>
        public async Task<bool> GetIsAutoLoginActive()
        {
            SetProtocolSecurityOptions();
            try
            {
                if (_app == null)
                {
                    _app = GetApplicationBuilder();
                }
                var result = (await _app.GetAccountsAsync()).ToList();
                if (result.Any())
                {
                    var authResult = await _app.AcquireTokenSilent(_settings.Scopes, result.FirstOrDefault()).ExecuteAsync();
                    return authResult != null;
                }
            }
            catch (MsalUiRequiredException)
            {
                return false;
            }
            return false;


        }

        /// <summary>
        /// A null or empty value makes GetToken go back to MSAL.
        /// </summary>
        public async Task SetToken(string token, CancellationToken cancellationToken = default)
        {
            _token = token;
        }

        /// <summary>
        /// If a token was stored by SetToken, GetToken returns it without signing in and
        /// _forceLogin stays set for the next acquisition.
        /// </summary>
        public async Task<bool> Login(Belrinor.Hub.Sdk.OpenIdConnectAuth.ExternalWebLogin.UserLogin login=null,CancellationToken cancellationToken = default)
        {
            _forceLogin = true;
            _login = login;
            return !string.IsNullOrEmpty(await GetToken(cancellationToken));

        }

        public async Task Logout(CancellationToken cancellationToken = default)
        {
            _forceLogin=false;
            _token = null;
            _login = null;
            // Removes the accounts from MSAL's cache, which then triggers the after-access write
            // to the cache file.
            await DeleteCache();
        }

        /// <summary>
        /// Re-reads the account list after each removal and stops only when it is empty.
        /// </summary>
        private async Task DeleteCache()
        {

            if (_app != null)
            {
                var accounts = (await _app.GetAccountsAsync()).ToList();
                while (accounts.Any())
                {
                    await _app.RemoveAsync(accounts.First());
                    accounts = (await _app.GetAccountsAsync()).ToList();
                }
            }
        }
        /// <summary>
        /// MSAL calls these hooks before and after each cache operation, so the file is loaded and
        /// saved around every access.
        /// </summary>
        private void EnableSerialization(ITokenCache tokenCache)
        {
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }

        /// <summary>
        /// Decrypts the file with DPAPI for the current user and loads it into the MSAL cache; any
        /// read, decrypt or parse failure is swallowed and the in-memory cache is kept.
        /// </summary>
        private void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (_fileLock)
            {
                try
                {
                    if (File.Exists(_cacheFilePath))
                    {
                        using (FileStream fileStream = File.Open(_cacheFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            var buffer = new byte[fileStream.Length];
                            fileStream.Read(buffer, 0, (int)fileStream.Length);
                            var data = ProtectedData.Unprotect(buffer, null, DataProtectionScope.CurrentUser);
                            args.TokenCache.DeserializeMsalV3(data);
                        }
                    }
                }
                catch (Exception)
                {
                    //ignored, something is messed up with our token file, so just return a new blank one
                }
            }
        }

        /// <summary>
        /// Writes only when MSAL reports a change; exceptions here are not caught and reach the
        /// MSAL caller.
        /// </summary>
        private void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            if (args.HasStateChanged)
            {
                lock (_fileLock)
                {
                    // Deleted first because FileMode.CreateNew throws if the file exists.
                    if (File.Exists(_cacheFilePath))
                    {
                        File.Delete(_cacheFilePath);
                    }
                    using (FileStream fileStream = File.Open(_cacheFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        var data = ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser);
                        fileStream.Write(data, 0, data.Length);
                    }
                }
            }
        }
    }
}
