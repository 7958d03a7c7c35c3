/*
 * Lists the three forum group choices with explicit values, Club being zero.
 */
namespace DalroNia.Club
{
    public enum ForumGroupOptions
    {
        Club = 0,
        None = 1,
        ForumGroup = 2
    }
}
