/*
 * Wraps the common UserInfo and UserPlan models for hub users; Plans can only be assigned inside
 * MxHubUser.
 */
using Belrinor.Hub.Sdk.Common.Model;
using Newtonsoft.Json.Converters;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class MxHubUser
    {
        public UserInfo _userInfo;
        public MxHubUserPlan[] Plans { get; private set; }
    }

    public class MxHubUserPlan
    {
        public UserPlan _userPlan;
    }
}
