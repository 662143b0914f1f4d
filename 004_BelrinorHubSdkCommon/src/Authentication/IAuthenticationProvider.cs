/*
 * Contract for getting and storing an access token, logging in and out, checking auto-login, and
 * reading the signed-in user's info and plans; the code shown holds no implementation, so each
 * behaviour rests with the class that implements it.
 */
using Belrinor.Hub.Sdk.Common.Model;
using Belrinor.Hub.Sdk.OpenIdConnectAuth;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belrinor.Hub.Sdk.Common.Authentication
{
    public interface IAuthenticationProvider
    {
        Task<string> GetToken(CancellationToken cancellationToken = default);

        Task SetToken(string token, CancellationToken cancellationToken = default);

        Task<UserPlan[]> GetPlans(CancellationToken cancellationToken = default);

        Task<UserInfo> GetUserInfo(CancellationToken cancellationToken = default);

        Task<bool> GetIsAutoLoginActive();

        /// <summary>
        /// The optional delegate has the same shape ExternalWebLogin wraps, so a caller can run the
        /// browser step itself.
        /// </summary>
        Task<bool> Login(ExternalWebLogin.UserLogin login = null, CancellationToken cancellationToken = default);

        Task Logout(CancellationToken cancellationToken = default);

        Task<Uri> GetAutoLoginUrl(string productKey, CancellationToken cancellationToken = default);
    }
}
