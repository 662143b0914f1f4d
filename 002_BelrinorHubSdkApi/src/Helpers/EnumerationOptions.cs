/*
 * Holds the scope of an enumeration, Flat or Recursive, and starts every new instance at Flat.
 */
using Belrinor.Hub.Sdk.Common;

namespace Belrinor.Hub.Sdk.Api.Helpers
{
    public class EnumerationOptions
    {
        public enum Scope
        {
            Flat,
            Recursive
        }
        public Scope EnumScope { get;  set; }
        public EnumerationOptions()
        {
            EnumScope = Scope.Flat;
        }
    }
}
