/*
 * Signature for handlers of news thread events with GlobalEventArgs.
 */
using DalroNia.Common;

namespace DalroNia.News
{
    public delegate void NewsThreadEventHandler( NewsThread thread, GlobalEventArgs e );
}
