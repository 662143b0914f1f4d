/*
 * Gives the fields content can be sorted by and the sort direction; NONE and ASC are the zero
 * defaults.
 */
namespace Belrinor.Hub.Sdk.Api
{
    public enum ContentSortBy
    {
        NONE,
        CREATIONDATE,
        UPLOADDATE,
        SESSIONDATE,
        NAME,
        SIZE,
        IMPORTDATE
    }

    public enum ContentSorting
    {
        ASC,
        DESC
    }

}
