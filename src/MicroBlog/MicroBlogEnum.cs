using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    #region Thread Stratege
    /// <summary>
    /// 查询类型
    /// </summary>
    public enum MicroBlogScopes
    {
        /// <summary>
        /// 我发布的
        /// </summary>
        MyCreate = 1,
        /// <summary>
        /// 我的偶像
        /// </summary>
        MyFriends = 2,
        /// <summary>
        /// 我关注的
        /// </summary>
        MyFollow = 3,
        /// <summary>
        /// 提到我的
        /// </summary>
        ReferMe = 4,
        /// <summary>
        /// 我收藏的
        /// </summary>
        MyFavorite = 5,
    }
    #endregion

    #region Thread
    /// <summary>
    /// These members carry fixed codes, not ordinals. Reordering them changes nothing, but editing
    /// a number changes the value callers receive.
    /// </summary>
    public enum TopicSortBy
    {
        /// <summary>
        /// 话题的创建时间
        /// </summary>
        DateCreated = 121031,
        /// <summary>
        /// 话题的总数量
        /// </summary>
        ItemCount = 121032,
        /// <summary>
        /// 已通过的话题总数量
        /// </summary>
        StageItemCount = 121033
    }

    /// <summary>
    /// 微博消息的分类
    /// </summary>
    public enum MicroBlogTypes
    {
        /// <summary>
        /// 纯文本
        /// </summary>
        Text = 0,
        /// <summary>
        /// 照片
        /// </summary>
        Photo = 1,
        /// <summary>
        /// 视频
        /// </summary>
        Video = 2,
        /// <summary>
        /// 音乐
        /// </summary>
        Music = 3,
        /// <summary>
        /// 原始帖子
        /// </summary>
        Original = 4
    }

    /// <summary>
    /// Preview is 0, so it is the default for an unset MicroBlogPhotoTypes.
    /// </summary>
    public enum MicroBlogPhotoTypes
    {
        Preview = 0,

        View = 1,

        Mobile = 2,

        Original = 3,
    }
    /// <summary>
    /// 关注行为统计
    /// </summary>
    public enum FollowStatistics
    {
        /// <summary>
        /// Increase is 0, so an unset FollowStatistics reads as Increase.
        /// </summary>
        Increase = 0,
        Reduction = 1
    }

    /// <summary>
    /// 微博排序
    /// </summary>
    public enum MicroBlogThreadSortBy
    {
        /// <summary>
        /// 转发排行榜
        /// </summary>
        ForwardedCount = 1211010,
        /// <summary>
        /// 评论排行榜
        /// </summary>
        ReplayCount = 2121011,
        /// <summary>
        /// 时间排行榜
        /// </summary>
        DateCreated = 2121012
    }

    /// <summary>
    /// 微博 屏蔽的状态
    /// </summary>
    public enum ScreenStatuses
    {
        /// <summary>
        /// 未屏蔽
        /// </summary>
        //开放，显示
        Published = 1,
        //屏蔽
        Finished = 9,
    }

    #endregion

    #region Counters

    /// <summary>
    /// 查询用户帖子相关的刚统计
    /// </summary>
    public enum MicroBlogManageableCounts
    {
        /// <summary>
        /// PendingThreadCount is 0, so it is the default value of this enum.
        /// </summary>
        PendingThreadCount = 0,
        AgainThreadCount = 1,
        PendingCommentCount = 2,
    }
    #endregion

    #region Post


    /// <summary>
    /// 发布方式
    /// </summary>
    public enum PostModes
    {
        /// <summary>
        /// Web is 0, so a thread whose PostMode was never set reports Web. The other values are not
        /// contiguous (11, then 21 to 24), so arithmetic over the range does not work.
        /// </summary>
        Web = 0,
        SMS = 11,
        MSN = 21,
        QQ = 22,
        Gtalk = 23,
        Mobile = 24,
    }
    #endregion
}
