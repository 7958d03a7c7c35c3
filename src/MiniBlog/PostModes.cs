namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客的发表方式
    /// </summary>
    public enum PostModes
    {
        Web = 0,
        Html = 1
    }
}
