/*
 * Plain data holder for a keyword's numeric id and its name.
 */
namespace Belrinor.Hub.Sdk.Api.InterfaceTypes
{
    public class HubKeyword
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
