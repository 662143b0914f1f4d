/*
 * Holds configuration values for the API classes. LoginApi and PlayApi read only ApiHostName from
 * it, as the host for their endpoint URLs.
 */
using System.Security.Policy;

namespace Belrinor.Hub.Sdk.Api
{
    public class Settings
    {
        public Settings()
        {}

        public string ApiHostName{ get; set; }
        public string OcpApimSubscriptionKey { get; set; }
        public string OAuthHostName { get; set; }
        public string[] Scopes { get; set; }        
        public string LocalApiHostName { get; set; }
        public int LocalApiHostPort { get; set; }
    }
}
