/*
 * Lists the content categories that key storage figures and user plans, with Undefined as the zero
 * default.
 */
using System.Runtime.CompilerServices;

namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public enum CategoryType
    {
        Undefined,
        Media,
        VRX,
        Vdl
    }
}
