/*
 * Internal join row tying a keyword to a local file record by its id.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    class JoinKeywordAndLocalFileInfo
    {
		public int? KeywordId { get; set; }
		public virtual MxKeyword Keyword { get; set; }

		public int? LocalFileInfoId { get; set; }
    }
}
