namespace Belrinor.Hub.Sdk.OpenIdConnectAuth
{
    /// <summary>
    /// Scopes is overwritten by the provider when a scope override is set, so one instance should
    /// not be shared between providers expecting different scopes.
    /// </summary>
    public class Settings
    {

        /// <summary>
        /// BELRINOR Api host name
        /// </summary>
        public string ApiHostName { get; set; }
        /// <summary>
        /// azure: scopes
        /// </summary>
        public string[] Scopes { get; set; }
        /// <summary>
        /// azure: app client Id
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// azure: app authority
        /// </summary>
        public string Authority { get; set; }
        /// <summary>
        /// azure: app redirect url
        /// </summary>
        public string RedirectUrl { get; set; }
        /// <summary>
        /// Cache Path for the json user token file
        /// </summary>
        public string UserTokenCacheFilePath { get; set; }

    }
}
