namespace DalroNia.Club
{
    public enum ForumGroupOptions
    {
        Club = 0,
        ForumGroup = 2
    }
}
