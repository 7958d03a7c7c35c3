using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    #region Thread Events

    /// <summary>
    /// 添加新的MicroBlog帖子前调用 
    /// </summary>
    public delegate List<int> MicroBlogBodyEventHandler(MicroBlogThread thread, GlobalEventArgs e);

    /// <summary>
    /// 发布帖子成功后调用
    /// </summary>
    public delegate void MicroBlogThreadEventHandler(MicroBlogThread thread, GlobalEventArgs e);

    /// <summary>
    /// 修改用户积分时处理
    /// </summary>
    public delegate void PointChangeOfMicroBlogThreadHandler(MicroBlogThread thread, GlobalEventArgs e, UserPointDirection userPointDirection);


    #endregion

    #region Comment Events

    /// <summary>
    /// 发布帖子成功后调用
    /// </summary>
    public delegate void MicroBlogCommentEventHandler(MicroBlogComment comment, GlobalEventArgs e);

    /// <summary>
    /// 修改用户积分时处理
    /// </summary>
    public delegate void PointChangeOfMicroBlogCommentHandler(MicroBlogComment comment, GlobalEventArgs e, UserPointDirection userPointDirection);

    #endregion

}
