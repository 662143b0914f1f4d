/*
 * Names the media kinds a hub file's Type can carry; an unset value defaults to OTHER.
 */
namespace Belrinor.Hub.Sdk.Api.Data
{
    public enum AssetType
    {
        OTHER,
        PHOTO,
        VIDEO,
        AUDIO,
    }
}
