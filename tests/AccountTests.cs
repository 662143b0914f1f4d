/*
 * Checks the agreement and user-info endpoints on the hub that the shared StandIn fixture runs.
 * Each test signs in a user of its own, then reads or changes that user's account through the API
 * wrappers and compares the replies with each other and with the user's plan.
 */
using Belrinor.Hub.Sdk.Api;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

[Collection("stand-in")]
public class AccountTests
{
    readonly StandIn _hub;

    public AccountTests(StandIn hub) => _hub = hub;

    [Fact]
    public async Task TheAgreementIsReadAndConfirmed()
    {
        var (_, token) = await _hub.SignIn("pia");
        var settings = _hub.ApiSettings();
        var agreement = new UserAgreementApiWrapper(settings);

        // The German agreement text is expected to run over more than one line.
        Assert.Contains("\n", await agreement.GetAgreementText("de"));
        // A newly signed-in user starts with the agreement unconfirmed, so the later True results
        // come from ConfirmAgreement alone.
        Assert.False(await agreement.GetAgreementConfirmation(token));
        await agreement.ConfirmAgreement(token, true);

        Assert.True(await agreement.GetAgreementConfirmation(token));
        Assert.True((await new UserInfoApi(settings).GetUserInfo(token)).ConfirmAgreement);
    }

    [Fact]
    public async Task UserInfoAndLimitationsComeFromThePlan()
    {
        var (_, token) = await _hub.SignIn("quin");
        var api = new UserInfoApi(_hub.ApiSettings());

        var info = await api.GetUserInfo(token);
        var limitation = await api.GetLimitations(token);

        Assert.Equal("quin", info.Name);
        Assert.Equal(info.Plans[0].DbUserPlan.Name, limitation.SubscriptionName);
        // SpaceGB is shifted left by 30 bits to get bytes, so a plan of 1 GB would give
        // 1073741824.
        Assert.Equal((long)info.Plans[0].DbUserPlan.SpaceGB << 30, limitation.Hub.MaxSpaceByte);
        Assert.Equal(10, limitation.STT.MaxSecond);
    }
}
