/*
 * Checks that SpeechRecognizer refuses to be built when any one required setting is missing: a
 * config value, a product version part or the token. Each case blanks exactly one value and
 * expects an ArgumentException that names it, wrapped in the thrown exception.
 */
using Belrinor.Hub.Speech.STT;
using Belrinor.Hub.Speech.STT.Client.Model;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

public class SpeechRecognizerValidationTests
{
    [Theory]
    [InlineData("HubUrl")]
    [InlineData("ProductKey")]
    [InlineData("MajorVersion")]
    [InlineData("MinorVersion")]
    [InlineData("PatchVersion")]
    [InlineData("token")]
    public void AMissingSettingIsRefusedNamingIt(string missing)
    {
        // Blanks are empty strings for some settings and null for others, so the refusal must
        // cover both.
        var config = new SpeechRecognizerConfig { HubUrl = missing == "HubUrl" ? "" : "https://localhost:1/stt", ProductKey = missing == "ProductKey" ? null : "key" };
        var product = new ProductConfig
        {
            MajorVersion = missing == "MajorVersion" ? "" : "1",
            MinorVersion = missing == "MinorVersion" ? null : "2",
            PatchVersion = missing == "PatchVersion" ? "" : "3",
        };

        var ex = Assert.Throws<Exception>(() => new SpeechRecognizer(config, product, missing == "token" ? "" : "a-token"));

        Assert.Equal(missing, Assert.IsAssignableFrom<ArgumentException>(ex.InnerException).ParamName);
    }
}
