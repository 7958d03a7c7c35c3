/*
 * Distinguishes mini-blog threads from comments, using fixed explicit values 13 and 23.
 */
namespace DalroNia.MiniBlog.Controllers
{
    public enum MiniBlogThreadOrComment
    {
        Threads = 13,
        Comments = 23
    }
}
