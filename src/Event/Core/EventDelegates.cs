/*
 * Declares the handler signatures that EventEventManager uses for its events. Change handlers
 * receive the changed item and a GlobalEventArgs. Point handlers also receive a
 * UserPointDirection. Every handler returns void, so handlers can only report back by changing the
 * objects they are given.
 */
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动事件的委托
    /// </summary>
    public delegate void EventEventHandler(EventThread eventThread, GlobalEventArgs e);
    public delegate void EventMemberEventHandler(EventMember eventMember, GlobalEventArgs e);
    public delegate void EventPostEventHandler(EventPost eventPost, GlobalEventArgs e);
    public delegate void EventPhotoEventHandler(EventPhoto eventPhoto, GlobalEventArgs e);
    public delegate void EventPhotoCommentEventHandler(EventPhotoComment eventPhotoComment, GlobalEventArgs e);

    /// <summary>
    /// 活动内容引起积分变化的委托
    /// </summary>
    public delegate void EventThreadPointEventHandler(EventThread eventThread, GlobalEventArgs e, UserPointDirection userPointDirection);
    /// <summary>
    /// EventEventManager's ExecutePointChange methods pass the direction they are given through to
    /// these handlers unchanged.
    /// </summary>
    public delegate void EventPostPointEventHandler(EventPost eventPost, GlobalEventArgs e, UserPointDirection userPointDirection);
    public delegate void EventPhotoPointEventHandler(EventPhoto eventPhoto, GlobalEventArgs e, UserPointDirection userPointDirection);
    public delegate void EventPhotoCommentPointEventHandler(EventPhotoComment eventPhotoComment, GlobalEventArgs e, UserPointDirection userPointDirection);
}
