/*
 * Adapts a caller-supplied delegate to MSAL's ICustomWebUi, so the interactive authorization step
 * of a login runs through code the application provides.
 */
using Microsoft.Identity.Client.Extensibility;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrinor.Hub.Sdk.OpenIdConnectAuth
{
    public class ExternalWebLogin : ICustomWebUi
    {
        public delegate Task<Uri> UserLogin(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken);

        private readonly UserLogin login;

        public ExternalWebLogin(UserLogin login)
        {
            this.login = login;
        }

        public Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
        {
            // Passes both URIs and the token through unchanged; a null delegate is stored without
            // complaint and fails only here.
            return login.Invoke(authorizationUri, redirectUri, cancellationToken);
        }
    }
}
