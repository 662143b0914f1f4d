/*
 * Holds one key/value string pair of file metadata, as carried in MxHubFileInfo.MetaData.
 */
namespace Belrinor.Hub.Sdk.Api.Data
{
    public class HubContentMetaData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
