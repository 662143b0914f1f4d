using System.IO;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    /// <summary>
    /// Process-wide settings of the SDK; Log reads them when it opens its file.
    /// </summary>
    public class ConfigSettings
    {
        public static ConfigSettings Instance { get; } = new ConfigSettings();

        /// <summary>
        /// May hold %VARIABLE% placeholders.
        /// </summary>
        public string LogFilePath { get; set; } = Path.Combine(Path.GetTempPath(), "BelrinorHub", "BelrinorHubSdk.log");

        public bool UseDetailedLogging { get; set; } = false;
    }
}
