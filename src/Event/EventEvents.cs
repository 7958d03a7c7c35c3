/*
 * Forwards lifecycle notifications for event threads, members, posts, photos, photo comments and
 * point changes to the singleton returned by EventEventManager.Instance(). Each call is wrapped so
 * that any exception is logged and swallowed, and never reaches the caller. Callers such as
 * EventPhotoComments call a Before method ahead of the data provider write and an After method
 * once it has returned, passing an ObjectState of Create, Update or Delete. Because errors are
 * swallowed, a failing handler cannot abort or undo the persistence around it. The class holds no
 * state, and every call resolves the manager again.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Event
{
    public class EventEvents
    {
        /// <summary>
        /// The constructor is private and every member is static, so the class is used only through
        /// static calls and is never instantiated.
        /// </summary>
        private EventEvents()
        {
        }

        #region EventThread

        /// <summary>
        /// Hands the thread and the kind of change to the manager's before-change handlers. If they
        /// throw, the exception is logged here, so the caller still goes on to persist.
        /// </summary>
        public static void BeforeEventChange(EventThread eventThread, ObjectState state)
        {
            try
            {
                // The manager method's name is spelled "Befor" without an "e", and calls must use
                // that spelling.
                EventEventManager.Instance().ExecuteBeforEventChangeEvents(eventThread, state);
            }
            catch (Exception exc)
            {
                // The logger is looked up only on the failure path, so successful notifications
                // never touch the logging factory.
                Logger errorLogger = LoggerFactory.GetLogger();
                // The message is logged together with the exception object, so the handler's stack
                // trace is kept in the log.
                errorLogger.Error("执行 添加、修改、删除活动，持久化以前调用 时出现错误", exc);
            }
        }

        /// <summary>
        /// This is the after-persistence counterpart of BeforeEventChange. An exception is logged
        /// and not rethrown, so the thread's saved data stays in place even if a handler fails.
        /// </summary>
        public static void AfterEventChange(EventThread eventThread, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteAfterEventChangeEvents(eventThread, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动，持久化以后调用  时出现错误", exc);
            }
        }

        /// <summary>
        /// Unlike the change notifications, this takes no ObjectState and reports only that the
        /// thread has finished.
        /// </summary>
        public static void EventFinished(EventThread eventThread)
        {
            try
            {
                EventEventManager.Instance().ExecuteEventFinishedEvents(eventThread);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 活动执行完毕以后调用 时出现错误", exc);
            }
        }

        #endregion

        #region EventMember

        /// <summary>
        /// Member notifications follow the same pattern as the thread ones: the handlers run first
        /// and any failure only produces a log entry.
        /// </summary>
        public static void BeforeEventMemberChange(EventMember eventMember, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteBeforEventMemberChangeEvents(eventMember, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动成员，持久化以前调用  时出现错误", exc);
            }
        }

        /// <summary>
        /// Runs the member after-change handlers. A handler error is caught and logged, so the
        /// member write already made is not affected.
        /// </summary>
        public static void AfterEventMemberChange(EventMember eventMember, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteAfterEventMemberChangeEvents(eventMember, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行添加、修改、删除活动成员，持久化以后调用 时出现错误", exc);
            }
        }

        #endregion

        #region EventPost

        /// <summary>
        /// Same before-change pattern as for threads, applied to posts on an event.
        /// </summary>
        public static void BeforeEventPostChange(EventPost eventPost, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteBeforEventPostChangeEvents(eventPost, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动留言，持久化以前调用  时出现错误", exc);
            }
        }

        /// <summary>
        /// After-change counterpart for posts. Exceptions end up only in the error log.
        /// </summary>
        public static void AfterEventPostChange(EventPost eventPost, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteAfterEventPostChangeEvents(eventPost, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动留言，持久化以后调用  时出现错误", exc);
            }
        }

        #endregion

        #region EventPhoto

        /// <summary>
        /// Before-change notification for event photos. Failures are logged and the caller's flow
        /// continues.
        /// </summary>
        public static void BeforeEventPhotoChange(EventPhoto eventPhoto, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteBeforEventPhotoChangeEvents(eventPhoto, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动照片，持久化以前调用  时出现错误", exc);
            }
        }

        /// <summary>
        /// After-change notification for event photos, with the same swallow-and-log handling.
        /// </summary>
        public static void AfterEventPhotoChange(EventPhoto eventPhoto, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteAfterEventPhotoChangeEvents(eventPhoto, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行添加、修改、删除活动照片，持久化以后调用 时出现错误", exc);
            }
        }

        #endregion

        #region EventPhotoComment

        /// <summary>
        /// EventPhotoComments calls this before its provider create, update or delete, with the
        /// matching ObjectState.
        /// </summary>
        public static void BeforeEventPhotoCommentChange(EventPhotoComment eventPhotoComment, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteBeforEventPhotoCommentChangeEvents(eventPhotoComment, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动照片评论，持久化以前调用 时出现错误", exc);
            }
        }

        /// <summary>
        /// EventPhotoComments calls this after the provider write and before any point notification
        /// for the same comment.
        /// </summary>
        public static void AfterEventPhotoCommentChange(EventPhotoComment eventPhotoComment, ObjectState state)
        {
            try
            {
                EventEventManager.Instance().ExecuteAfterEventPhotoCommentChangeEvents(eventPhotoComment, state);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行 添加、修改、删除活动照片评论，持久化以后调用 时出现错误", exc);
            }
        }

        #endregion

        #region UserPoint

        /// <summary>
        /// Point notifications carry a UserPointDirection in addition to the entity and its
        /// ObjectState. The caller decides whether points should change at all and calls this only
        /// when they should.
        /// </summary>
        public static void AfterPointChangeOfEventThread(EventThread eventThread, ObjectState state, UserPointDirection userPointDirection)
        {
            try
            {
                // Point manager methods use the "...Event" singular suffix, not the "...Events"
                // form used by the change notifications.
                EventEventManager.Instance().ExecutePointChangeOfEventThreadEvent(eventThread, state, userPointDirection);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行活动的积分变化并在持久化之后触发事件时出现错误", exc);
            }
        }

        /// <summary>
        /// Point-change notification for a photo. An exception is logged and swallowed like the
        /// others.
        /// </summary>
        public static void AfterPointChangeOfEventPhoto(EventPhoto eventPhoto, ObjectState state, UserPointDirection userPointDirection)
        {
            try
            {
                EventEventManager.Instance().ExecutePointChangeOfEventPhotoEvent(eventPhoto, state, userPointDirection);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行活动照片的积分变化并在持久化之后触发事件时出现错误", exc);
            }
        }

        /// <summary>
        /// EventPhotoComments calls this with Increment when a new comment passes audit at once,
        /// with Reduction on delete, and with the resolved direction when an audit status changes.
        /// </summary>
        public static void AfterPointChangeOfEventPhotoComment(EventPhotoComment eventPhotoComment, ObjectState state, UserPointDirection userPointDirection)
        {
            try
            {
                EventEventManager.Instance().ExecutePointChangeOfEventPhotoCommentEvent(eventPhotoComment, state, userPointDirection);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行活动照片评论的积分变化并在持久化之后触发事件时出现错误", exc);
            }
        }

        /// <summary>
        /// Point-change notification for a post, with the same logging on failure.
        /// </summary>
        public static void AfterPointChangeOfEventPost(EventPost eventPost, ObjectState state, UserPointDirection userPointDirection)
        {
            try
            {
                EventEventManager.Instance().ExecutePointChangeOfEventPostEvent(eventPost, state, userPointDirection);
            }
            catch (Exception exc)
            {
                Logger errorLogger = LoggerFactory.GetLogger();
                errorLogger.Error("执行活动留言的积分变化并在持久化之后触发事件时出现错误", exc);
            }
        }

        #endregion
    }
}
