/*
 * Signature for handlers of news comment events with GlobalEventArgs.
 */
using DalroNia.Common;

namespace DalroNia.News
{
    public delegate void NewsCommentEventHandler( NewsComment comment, GlobalEventArgs e );
}
