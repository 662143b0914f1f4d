/*
 * Plain data holders for agreement records and agreement texts, with no logic; every property is a
 * public read-write auto-property.
 */
namespace Belrinor.Hub.Sdk.MAGIXHUB_API.Helpers
{
    class AgreementInfoGet
    {
        public string id { get; set; }
        public bool confirmed { get; set; }
        public string agreementTextId { get; set; }
        public string createDate { get; set; }
    }

    /// <summary>
    /// Holds only the confirmed and agreementTextId members of AgreementInfoGet, leaving out id and
    /// createDate.
    /// </summary>
    class AgreementInfoPost
    {
        public bool confirmed { get; set; }
        public string agreementTextId { get; set; }
    }

    class AgreementTextInfo
    {
        public string id { get; set; }
        public string text { get; set; }
        public string language { get; set; }
        public string createDate { get; set; }
    }
}
