/*
 * Common user model with an id, a name, an agreement flag and plan links; each plan names a
 * content category and a space allowance in whole gigabytes.
 */
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.Common.Model
{
    public class UserInfo 
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool ConfirmAgreement { get; set; }
        public List<JoinUserPlan> Plans { get; set; }
    }

    public class UserPlan
    {
        public string Name { get; set; }
        public CategoryType ContentCategory { get; set; }
        public int SpaceGB { get; set; }
    }
}
