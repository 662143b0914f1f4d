using System.Net;
using System.Net.Sockets;
using Belrinor.Hub.Sdk.OpenIdConnectAuth;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

/// <summary>
/// The hub stand-in (stubs/HubStandIn), started once for the tests that talk to it.
/// </summary>
public sealed class StandIn : IAsyncLifetime
{
    WebApplication _app;

    public string Host { get; private set; }

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Host = "localhost:" + port;
        _app = HubStandIn.Program.Build(new[] { "--urls", "https://" + Host });
        await _app.StartAsync();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    public HubStandIn.HubStore Store => _app.Services.GetRequiredService<HubStandIn.HubStore>();

    public OpenIdConnectAuth.Settings AuthSettings() => new()
    {
        ApiHostName = Host,
        Authority = $"https://{Host}/tfp/tests.example/B2C_1_signin",
        ClientId = "6f1c2a40-0000-4000-8000-000000000001",
        RedirectUrl = "https://localhost/signin-callback",
        Scopes = new[] { "https://identity.example/hub/content.read" },
    };

    public Api.Settings ApiSettings() => new() { ApiHostName = Host, OcpApimSubscriptionKey = "subscription" };

    /// <summary>
    /// A sign-in page that signs in as the given user: it asks for the authorize URI and hands back
    /// where it redirects.
    /// </summary>
    public static ExternalWebLogin.UserLogin LoginAs(string user, List<Uri> requested = null) => async (authorize, redirect, cancellationToken) =>
    {
        requested?.Add(authorize);
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var response = await http.GetAsync(authorize + "&login_hint=" + Uri.EscapeDataString(user), cancellationToken);
        return response.Headers.Location;
    };

    /// <summary>
    /// A fresh provider signed in as the user.
    /// </summary>
    public async Task<(BelrinorHubOpenIdConnectAuthenticationProvider Provider, string Token)> SignIn(string user)
    {
        var provider = new BelrinorHubOpenIdConnectAuthenticationProvider(AuthSettings());
        Assert.True(await provider.Login(LoginAs(user)));
        return (provider, await provider.GetToken());
    }
}

[CollectionDefinition("stand-in")]
public class StandInCollection : ICollectionFixture<StandIn>
{
}
