/*
 * Section layout options with power-of-two values, and None is 1, not 0.
 */
namespace DalroNia.News
{
    public enum NewsSectionsOrganizeOptions
    {
        None = 1,
        Embed = 1 << 1,
        Indented = 1 << 2
    }
}
