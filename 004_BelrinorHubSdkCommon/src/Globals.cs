/*
 * Reports where the running executable lives and which file version it carries, the name and
 * assembly version of the assembly that holds this class, and a settable thumbnail cache folder
 * under the temp path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Belrinor.Hub.Sdk.Common
{
    /// <summary>
    /// Paths and versions of the running process and of this module.
    /// </summary>
    public static class Globals
    {
        public static string ThumbnailCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "BelrinorHub", "Thumbnails");

        public static string MainProcessPath => Environment.ProcessPath;

        /// <summary>
        /// Environment.ProcessPath can be null, and FileVersionInfo.GetVersionInfo then throws
        /// ArgumentNullException instead of returning a version.
        /// </summary>
        public static string MainProcessVersion => FileVersionInfo.GetVersionInfo(MainProcessPath).FileVersion;

        public static string CurrentModuleName => typeof(Globals).Assembly.GetName().Name;

        public static string CurrentModuleVersion => typeof(Globals).Assembly.GetName().Version.ToString();
    }
}
