/*
 * Tests the OpenID Connect sign-in provider against the StandIn hub. StandIn.LoginAs supplies the
 * callback Login runs for the sign-in page, and the tests follow the token through GetToken,
 * silent reuse, Logout, SetToken and the override scope. Several tests build a second provider on
 * the same UserTokenCacheFilePath to act as a restarted program, checking that the file restores
 * the sign-in, holds no plain token and is ignored when damaged. The last tests check user info,
 * plans and the auto-login link, and that failures leave the user signed out.
 */
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.OpenIdConnectAuth;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

[Collection("stand-in")]
public class SignInTests
{
    readonly StandIn _hub;

    public SignInTests(StandIn hub) => _hub = hub;

    [Fact]
    public async Task LoginGivesATokenSilentlyUntilLogout()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());

        Assert.True(await provider.Login(StandIn.LoginAs("ann")));
        var token = await provider.GetToken();
        Assert.False(string.IsNullOrEmpty(token));
        // A second GetToken returns the same token without signing in again.
        Assert.Equal(token, await provider.GetToken());
        Assert.True(await provider.GetIsAutoLoginActive());

        await provider.Logout();
        Assert.False(await provider.GetIsAutoLoginActive());
        // After Logout the token is the empty string, not null.
        Assert.Equal(string.Empty, await provider.GetToken());
    }

    [Fact]
    public async Task LoginSignsInAgainWhenTheCachedSignInCanNotBeRefreshed()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());
        Assert.True(await provider.Login(StandIn.LoginAs("fay")));
        // With fay's refresh tokens revoked, the cached sign-in can no longer be refreshed. The
        // second Login must still succeed and leave auto-login on.
        _hub.Store.RevokeRefreshTokens("fay");
        provider.SetOverrideScope(BelrinorHubOpenIdConnectAuthenticationProvider.eScope.VegasContentApp);

        Assert.True(await provider.Login(StandIn.LoginAs("fay")));
        Assert.True(await provider.GetIsAutoLoginActive());
    }

    [Fact]
    public async Task TheCacheFileBringsTheSignInBackAfterARestartUntilLogout()
    {
        var settings = _hub.AuthSettings();
        settings.UserTokenCacheFilePath = Path.Combine(Path.GetTempPath(), "hub-tests", Guid.NewGuid().ToString("N"), "tokens.bin");
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(settings);
        Assert.True(await provider.Login(StandIn.LoginAs("dan")));
        var token = await provider.GetToken();

        var restarted = new BelrinorHubOpenIdConnectAuthenticationProvider(settings);
        Assert.True(await restarted.GetIsAutoLoginActive());
        Assert.Equal(token, await restarted.GetToken());
        // Latin1 maps each byte to one character, so a token stored as plain ASCII bytes would
        // show up as a substring. The test expects none.
        Assert.DoesNotContain(token, System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(settings.UserTokenCacheFilePath)));

        await restarted.Logout();
        // A fresh provider on the same file no longer signs in automatically, which shows that
        // Logout also cleared the file.
        Assert.False(await new BelrinorHubOpenIdConnectAuthenticationProvider(settings).GetIsAutoLoginActive());
    }

    [Fact]
    public async Task ACacheFileNamedWithoutAFolderIsKeptInTheWorkingFolder()
    {
        var settings = _hub.AuthSettings();
        // A bare file name is resolved against the working folder, and finally deletes it there
        // through the same relative name.
        settings.UserTokenCacheFilePath = "tokens-" + Guid.NewGuid().ToString("N") + ".bin";
        try
        {
            Assert.True(await new BelrinorHubOpenIdConnectAuthenticationProvider(settings).Login(StandIn.LoginAs("gus")));
            Assert.True(await new BelrinorHubOpenIdConnectAuthenticationProvider(settings).GetIsAutoLoginActive());
        }
        finally
        {
            File.Delete(settings.UserTokenCacheFilePath);
        }
    }

    [Fact]
    public async Task ADamagedCacheFileLeavesTheCacheBlank()
    {
        var settings = _hub.AuthSettings();
        settings.UserTokenCacheFilePath = Path.Combine(Path.GetTempPath(), "hub-tests", Guid.NewGuid().ToString("N"), "tokens.bin");
        Assert.True(await new BelrinorHubOpenIdConnectAuthenticationProvider(settings).Login(StandIn.LoginAs("eve")));
        var bytes = File.ReadAllBytes(settings.UserTokenCacheFilePath);
        // Flipping the lowest bit of the last byte damages the file. The restarted provider must
        // then start blank rather than throw.
        bytes[^1] ^= 1;
        File.WriteAllBytes(settings.UserTokenCacheFilePath, bytes);

        var restarted = new BelrinorHubOpenIdConnectAuthenticationProvider(settings);

        Assert.False(await restarted.GetIsAutoLoginActive());
        Assert.Equal(string.Empty, await restarted.GetToken());
    }

    [Fact]
    public async Task ASetTokenIsReturnedUntilLogout()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());

        // SetToken takes the token as given, with no sign-in and no check against the hub.
        await provider.SetToken("given-token");
        Assert.Equal("given-token", await provider.GetToken());

        await provider.Logout();
        Assert.Equal(string.Empty, await provider.GetToken());
    }

    [Fact]
    public async Task TheOverrideScopeIsRequestedAtTheNextSignInAndFromConfigRestoresTheConfiguredOne()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());
        // LoginAs adds the address of each sign-in page request to this list, one entry per Login.
        var requested = new List<Uri>();

        provider.SetOverrideScope(BelrinorHubOpenIdConnectAuthenticationProvider.eScope.VegasContentApp);
        Assert.True(await provider.Login(StandIn.LoginAs("bea", requested)));
        await provider.Logout();
        provider.SetOverrideScope(BelrinorHubOpenIdConnectAuthenticationProvider.eScope.FromConfig);
        Assert.True(await provider.Login(StandIn.LoginAs("bea", requested)));

        // The query is unescaped because the scopes travel URL-encoded. The first request, under
        // VegasContentApp, must hold vegas.content and core.userdetail but not hub/content.read,
        // and the FromConfig request must hold the reverse.
        Assert.Contains("vegas.content", Uri.UnescapeDataString(requested[0].Query));
        Assert.Contains("core.userdetail", Uri.UnescapeDataString(requested[0].Query));
        Assert.DoesNotContain("hub/content.read", Uri.UnescapeDataString(requested[0].Query));
        Assert.Contains("hub/content.read", Uri.UnescapeDataString(requested[1].Query));
        Assert.DoesNotContain("vegas.content", Uri.UnescapeDataString(requested[1].Query));
    }

    [Fact]
    public async Task UserInfoPlansAndTheAutoLoginUrlAreTheSignedInUsers()
    {
        var (provider, _) = await _hub.SignIn("cem");

        var info = await provider.GetUserInfo();
        var plans = await provider.GetPlans();
        var link = await provider.GetAutoLoginUrl("product-7");

        Assert.Equal("cem", info.Name);
        Assert.Equal("Free", Assert.Single(plans).Name);
        Assert.Equal(Common.Model.CategoryType.Media, plans[0].ContentCategory);
        // The auto-login link must point at the hub's own host and name the product in its query.
        Assert.Equal(_hub.Host, link.Authority);
        Assert.Contains("product=product-7", link.Query);
    }

    [Fact]
    public async Task AFailingSignInPageLeavesTheUserSignedOut()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());

        // The page callback throws, and Login is expected to report false rather than let the
        // exception out.
        Assert.False(await provider.Login((_, _, _) => throw new HttpRequestException("the page failed")));

        Assert.False(await provider.GetIsAutoLoginActive());
        Assert.Equal(string.Empty, await provider.GetToken());
    }

    [Fact]
    public async Task UserInfoWithATokenTheHubDoesNotKnowIsRefused()
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(_hub.AuthSettings());
        await provider.SetToken("unknown-token");

        // The unknown token is accepted locally and only refused by the hub, which answers 401
        // when user info is requested.
        var ex = await Assert.ThrowsAsync<MxHubApiException>(() => provider.GetUserInfo());

        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, ex.StatusCode);
    }
}
