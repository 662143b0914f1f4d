/*
 * Maps a file extension to the mime type sent with an upload.
 */
using System;
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.Common.Helpers
{
    /// <summary>
    /// File type lookups for uploads.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Keys include the leading dot and compare ordinally, ignoring case, so ".JPG" gives
        /// image/jpeg but "jpg" without its dot is not found.
        /// </summary>
        private static readonly Dictionary<string, string> _mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".bmp", "image/bmp" }, { ".tif", "image/tiff" }, { ".tiff", "image/tiff" }, { ".heic", "image/heic" },
            { ".mp4", "video/mp4" }, { ".mov", "video/quicktime" }, { ".avi", "video/x-msvideo" }, { ".mkv", "video/x-matroska" },
            { ".wmv", "video/x-ms-wmv" }, { ".mpg", "video/mpeg" }, { ".mpeg", "video/mpeg" },
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".ogg", "audio/ogg" }, { ".flac", "audio/flac" },
            { ".m4a", "audio/mp4" }, { ".aac", "audio/aac" }, { ".wma", "audio/x-ms-wma" }
        };

        /// <summary>
        /// The mime type of a photo, video or audio extension (with its dot), else
        /// application/octet-stream.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            // The null check comes first because TryGetValue throws ArgumentNullException on a
            // null key. Example: ".MOV" gives video/quicktime, while ".txt" and null both give
            // application/octet-stream.
            return extension != null && _mimeTypes.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }
    }
}
