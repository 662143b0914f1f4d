/*
 * Category values; Undefined is zero, so it is the default value.
 */
namespace Belrinor.Hub.Sdk.Common.Model
{
    public enum CategoryType
    {
        Undefined = 0,
        Media,
        VRX,
        Vdl
    }
}
