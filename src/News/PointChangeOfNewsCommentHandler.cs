/*
 * Handler signature for point changes on a comment, with their direction.
 */
using DalroNia.Common;

namespace DalroNia.News
{
    public delegate void PointChangeOfNewsCommentHandler( NewsComment comment, GlobalEventArgs e, UserPointDirection userPointDirection );
}
