/*
 * Handler signature for point changes on a thread, with their direction.
 */
using DalroNia.Common;

namespace DalroNia.News
{
    public delegate void PointChangeOfNewsThreadHandler( NewsThread thread, GlobalEventArgs e, UserPointDirection userPointDirection );
}
