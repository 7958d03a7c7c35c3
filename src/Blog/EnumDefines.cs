/*
 * Declares the sort keys for blog lists, the kinds of thread list, and the delegate type for
 * weblog events, which takes the Weblog and a GlobalEventArgs.
 */
using System;

using DalroNia.Common;


namespace DalroNia.Blog
{

    public enum SortBlogsBy
    {
        CreateDate=1,
        Points=2,
        PostCount=3,
        CommentCount=6,
        WeekHitTimes=11,
        HitTimes=12
    }
    public enum BlogThreadsListType
    {
        Recent = 0,
        Year = 1,
        Month = 2,
        Day = 3,
        Tag = 4
    }
    /// <summary>
    /// Delegate for Weblog Events.
    /// </summary>
    public delegate void WeblogEventHandler(Weblog weblog, GlobalEventArgs e);

}
