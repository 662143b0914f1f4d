/*
 * Response body carrying a single link string for automatic login.
 */
namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    public class AutoLoginUrl
    {
        public string Link
        { get; set; }
    }
}
