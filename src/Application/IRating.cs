/*
 * Declares the handler signature for rating events, taking the rating and event arguments.
 */
#region using

using DalroNia.Common;
using DalroNia.Framework;

#endregion

namespace DalroNia.Application
{
    public delegate void RateEventHandler(Rating rating, GlobalEventArgs e);

}
