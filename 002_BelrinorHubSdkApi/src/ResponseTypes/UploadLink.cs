/*
 * Response body carrying a single link string for an upload.
 */
namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    public class UploadLink
    {
        public string Link
        { get; set; }
    }
}
