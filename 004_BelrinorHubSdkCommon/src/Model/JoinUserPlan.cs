/*
 * Links a user plan id to its plan object.
 */
namespace Belrinor.Hub.Sdk.Common.Model
{
    public class JoinUserPlan
    {
        public int dbUserPlanId { get; set; }
        public UserPlan DbUserPlan { get; set; }
    }
}
