/*
 * Builds application-relative URLs for pages, handlers, shared stylesheets and the user, club and
 * message-center areas. Each one passes a "~/" path through WebUtils.ResolveUrl. One lazily
 * created instance is shared through Instance(). Many methods choose between an extensionless
 * route and an ".aspx" form by comparing IISVersion with 7; IISVersion is read once from the app
 * settings. Login and ManageLogin reuse a ReturnUrl already present in the current request through
 * ExtractQueryParams. The invitation URLs carry an encrypted, URL-encoded token built from the
 * inviting user's ID.
 */
using System;
using System.Configuration;
using DalroNia.Common;
using System.Collections.Specialized;
using System.Web;
using System.Web.Hosting;
using DalroNia.Utils;
using DalroNia.Web;

namespace DalroNia.Configuration
{
    public class SiteUrls 
    {
        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static SiteUrls Instance()
        {
            if (_instance == null)
            {
                _instance = new SiteUrls();
            }
            return _instance;
        }
        /// <summary>
        /// The value -1 means the IISVersion app setting has not been read yet. The IISVersion
        /// property replaces it on first access.
        /// </summary>
        int iisVersion = -1;
        /// <summary>
        /// Private, so Instance() is the only way to get an object.
        /// </summary>
        private SiteUrls()
        { 
        
        }
        /// <summary>
        /// 网站首页
        /// </summary>
        /// <returns></returns>
        public string Home()
        {
            return WebUtils.ResolveUrl("~/");
        }
        /// <summary>
        /// 帮助首页
        /// </summary>
        /// <returns></returns>
        public string HelpHome()
        {
            return WebUtils.ResolveUrl("~/help/default.htm");
        }
        
        /// <summary>
        /// Favicon.ico
        /// </summary>
        /// <returns></returns>
        public string Favicon()
        {
            return WebUtils.ResolveUrl("~/favicon.ico");
        }
        /// <summary>
        /// 网站出错显示页面
        /// </summary>
        /// <returns></returns>
        public string ShowExceptionMessage(ExceptionType exceptionType)
        {
            // Passes a null message. The two-argument overload treats null like an empty string,
            // so the URL gets no query string.
            return ShowExceptionMessage(exceptionType, null);
        }
        /// <summary>
        /// Puts the numeric value of exceptionType in the last path segment. When message is
        /// non-empty it also adds a URL-encoded message parameter. For example, a type whose value
        /// is 3 gives ~/ShowExceptionMessage/3 under IIS 7 or higher, and
        /// ~/ShowExceptionMessage.aspx/3 below that, each followed by ?message= and the encoded
        /// text when a message is given.
        /// </summary>
        public string ShowExceptionMessage(ExceptionType exceptionType, string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                if(IISVersion>=7)
                    return WebUtils.ResolveUrl("~/ShowExceptionMessage/" + (int)exceptionType);
                else
                    return WebUtils.ResolveUrl("~/ShowExceptionMessage.aspx/" + (int)exceptionType);
            }
            else
            {
                if (IISVersion >= 7)
                    return WebUtils.ResolveUrl(String.Format("~/ShowExceptionMessage/{0}?message={1}", (int)exceptionType, WebUtils.UrlEncode(message)));
                else
                    return WebUtils.ResolveUrl(String.Format("~/ShowExceptionMessage.aspx/{0}?message={1}", (int)exceptionType, WebUtils.UrlEncode(message)));
            }
        }
        /// <summary>
        /// 显示错误信息的页面
        /// </summary>
        public string Error(string message)
        {
            // Always passes ExceptionType.Custom with the caller's text. An empty message yields
            // the URL without a query string.
            return ShowExceptionMessage(ExceptionType.Custom, message);
        }
        /// <summary>
        /// 显示"找不到"信息的错误页面
        /// </summary>
        public string Error404(string message)
        {
            // Yields exactly the same URL as Error for the same message, because it also passes
            // ExceptionType.Custom.
            return ShowExceptionMessage(ExceptionType.Custom, message);
        }
        /// <summary>
        /// 公共样式表（~/Themes/Shared/Styles/）
        /// </summary>
        public string TN_CoreCss()
        {
            // The four stylesheet methods resolve fixed files under ~/Themes/Shared/Styles/ and
            // take no theme into account.
            return WebUtils.ResolveUrl("~/Themes/Shared/Styles/tn.core.css");
        }
        public string TN_ThemeCss()
        {
            return WebUtils.ResolveUrl("~/Themes/Shared/Styles/tn.theme.css");
        }
        public string TN_WidgetsCss()
        {
            return WebUtils.ResolveUrl("~/Themes/Shared/Styles/tn.widgets.css");
        }
        public string CommonCss()
        {
            return WebUtils.ResolveUrl("~/Themes/Shared/Styles/common.css");
        }
        /// <summary>
        /// 用于返回验证码图片
        /// </summary>
        /// <returns></returns>
        public string VerifyCodeImage(int codeLength, int fontSize, bool enableChaos)
        {
            // The two integers and the bool go into the query as they are. String.Format writes
            // the bool as True or False, so enableChaos appears in that form.
            return WebUtils.ResolveUrl(String.Format("~/Services/VerifyCodeImage.ashx?codeLength={0}&fontSize={1}&enableChaos={2}",
                codeLength, fontSize, enableChaos));
        }
        /// <summary>
        /// 获取用来增加内容阅读量的地址
        /// </summary>
        /// <returns></returns>
        public string AggView(Type conterType, int itemID)
        {
            // AssemblyQualifiedName contains commas, spaces and equals signs. It is therefore
            // URL-encoded before it becomes the ConterType value; itemID is inserted directly.
            return WebUtils.ResolveUrl(String.Format("~/Services/AggView.ashx?ItemID={0}&ConterType={1}",
                itemID, WebUtils.UrlEncode(conterType.AssemblyQualifiedName)));
        }

        /// <summary>
        /// 获取内容类型ICON缩略图相联的URL
        /// </summary>
        /// <returns></returns>
        public string GetContentTypeThumbnailUrl(string fileName, ContentTypeThumbnailSize size, bool isFolder)
        {
            // The extension comes from Globals.GetExtension and is used verbatim inside the icon
            // file name.
            string extension = Globals.GetExtension(fileName);
            string iconText
                = String.Empty;
            // Only the Small size adds a suffix, made from the enum name. Small gives iconText
            // "-Small" and names like folder-Small.gif; every other size uses the bare name, such
            // as folder.gif.
            if (size==ContentTypeThumbnailSize.Small)
                iconText="-"+size.ToString();
            string iconUrl
                = String.Empty;
            // A folder always gets the folder icon, whatever fileName holds.
            if (isFolder)
            {
                iconUrl=WebUtils.ResolveUrl("~/utility/filethumbnails/folder"+iconText+".gif");
            }
            else if (!String.IsNullOrEmpty(extension))
            {
                // An icon specific to the file type is used only if the virtual path provider
                // finds a matching gif. For extension E at Small size, the checked path is
                // ~/utility/filethumbnails/E-Small.gif.
                if (HostingEnvironment.VirtualPathProvider.FileExists("~/utility/filethumbnails/" + extension + iconText + ".gif"))
                {
                    iconUrl = WebUtils.ResolveUrl("~/utility/filethumbnails/" + extension + iconText + ".gif"); 
                }
            }
            // Falls back to unknown.gif, or unknown-Small.gif, when there is no extension or no
            // matching icon file. The method therefore never returns an empty string.
            if(String.IsNullOrEmpty(iconUrl))
                iconUrl = WebUtils.ResolveUrl("~/utility/filethumbnails/unknown" + iconText + ".gif");
            return iconUrl;
        }
        /// <summary>
        /// 获取用户频道首页的URL
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="menuType"></param>
        /// <returns></returns>
        public string UserChannelHome(int userID, UserDomainMenuType menuType)
        {
            // The menu type goes into the query as its integer value.
            return WebUtils.ResolveUrl(String.Format("~/services/UserDomainChannelRedirect.ashx?UserID={0}&MenuType={1}",userID, (int)menuType));
        }
        /// <summary>
        /// 获取用户某个应用在个人空间中的首页URL（应用没有对应的菜单时为个人空间首页）
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="applicationID">应用ID，或 UserDomainSpecialAppIDs</param>
        /// <returns></returns>
        public string UserChannelHome(int userID, int applicationID)
        {
            // Only the Friend application ID maps to the Friend menu. Every other value goes to
            // the Home menu.
            if (applicationID == ApplicationIDs.Instance().Friend())
                return UserChannelHome(userID, UserDomainMenuType.Friend);
            return UserChannelHome(userID, UserDomainMenuType.Home);
        }
        public string UserChannelHome(User user, int applicationID)
        {
            // The user must not be null, because its UserID is read directly.
            return UserChannelHome(user.UserID, applicationID);
        }
        /// <summary>
        /// 获取用户头像的URL
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public string UserAvatarUrl(int userID)
        {
            // Fixed to the picture avatar at large size. It never includes the enableCaching
            // parameter, which the four-argument overload adds only when caching is off.
            return WebUtils.ResolveUrl(String.Format("~/services/UserAvatar.ashx?UserID={0}&AvatarType={1}&AvatarSizeType={2}", userID, (int)UserAvatarType.PictureAvatar, (int)AvatarSizeTypes.Large));
        }

        /// <summary>
        /// 获取用户头像的URL
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="avatarSizeType"></param>
        /// <returns></returns>
        public string UserAvatarUrl(int userID,UserAvatarType avatarType, AvatarSizeTypes avatarSizeType)
        {
           // Client caching defaults to on, which leaves enableCaching out of the URL.
           return UserAvatarUrl(userID, avatarType, avatarSizeType, true);
        }
        /// <summary>
        /// 获取用户头像的URL
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="avatarSizeType"></param>
        /// <param name="enableClientCaching"></param>
        /// <returns></returns>
        public string UserAvatarUrl(int userID, UserAvatarType avatarType,AvatarSizeTypes avatarSizeType, bool enableClientCaching)
        {
            // enableCaching appears only when caching is disabled. It then always reads
            // enableCaching=False, because the bool is formatted directly.
            if (enableClientCaching)
                return WebUtils.ResolveUrl(String.Format("~/services/UserAvatar.ashx?UserID={0}&AvatarType={1}&AvatarSizeType={2}", userID, (int)avatarType, (int)avatarSizeType));
            else
                return WebUtils.ResolveUrl(String.Format("~/services/UserAvatar.ashx?UserID={0}&AvatarType={1}&AvatarSizeType={2}&enableCaching={3}", userID, (int)avatarType, (int)avatarSizeType, enableClientCaching));
        }
        public string DownloadVCard(int userID)
        {
            // The user ID is inserted as a plain integer.
            return WebUtils.ResolveUrl(String.Format("~/services/DownloadVCard.ashx?UserID={0}", userID));
        }
        public string DownloadTempAttachment(Guid attachmentID)
        {
            // The Guid uses its default string form: 32 hexadecimal digits in hyphen-separated
            // groups.
            return WebUtils.ResolveUrl(String.Format("~/Services/TempAttachment.ashx?AttachmentID={0}", attachmentID));
        }
        /// <summary>
        /// 获取后台管理首页的URL
        /// </summary>
        /// <returns></returns>
        public string ManageHome()
        {
            // A fixed path with no IIS check, so it always includes .aspx.
            return WebUtils.ResolveUrl("~/Manage/Default.aspx");
        }
        /// <summary>
        /// 获取后台管理员登录URL
        /// </summary>
        public string ManageLogin()
        {
            // Reads the current request, so this method needs an active HttpContext.
            HttpContext context = HttpContext.Current;
            string currentUrl = context.Request.Url.PathAndQuery;
            // Looks for a ReturnUrl already in the current query first. A request that already
            // carries one passes that target on, instead of nesting the current URL inside a new
            // ReturnUrl.
            string returnUrl = ExtractQueryParams(currentUrl)["ReturnUrl"];

            // Without an existing ReturnUrl, the current RawUrl is URL-encoded and used. An
            // existing value is inserted exactly as it appeared in the query: ExtractQueryParams
            // does not decode it, and it is not encoded again.
            if (string.IsNullOrEmpty(returnUrl))
                return WebUtils.ResolveUrl(String.Format("~/Manage/Manage.aspx/ManageLogin?ReturnUrl={0}",
                    WebUtils.UrlEncode(HttpContext.Current.Request.RawUrl)));
            else
                return WebUtils.ResolveUrl(String.Format("~/Manage/Manage.aspx/ManageLogin?ReturnUrl={0}",
                   returnUrl));
        }
        /// <summary>
        /// 获取用户注册页面URL
        /// </summary>
        /// <returns></returns>
        public string UserRegister()
        {
            return WebUtils.ResolveUrl(String.Format("~/User/Register.aspx"));
        }

        /// <summary>
        /// 获取用户注册页面URL
        /// </summary>
        /// <returns></returns>
        public string RegisterByUserInvite(int inviteUserID)
        {
            // The inviting user's ID is encrypted by EncryptManager and then URL-encoded, because
            // the result goes into the query string. LoginByInvite and InviteFriendAction build
            // the same token for their own pages.
            string invitationUserToken = EncryptManager.EncryptTokenForInviteFriend(inviteUserID.ToString());
            invitationUserToken = WebUtils.UrlEncode(invitationUserToken);
            return WebUtils.ResolveUrl(String.Format("~/User/Register.aspx?Token={0}",
                invitationUserToken));
        }


        /// <summary>
        /// 获取用户登录URL
        /// </summary>
        /// <returns></returns>
        public string Login()
        {
            // The plain login URL, with no ReturnUrl. Login(false) also returns it.
            return WebUtils.ResolveUrl("~/User/login.aspx");
        }

        /// <summary>
        /// 获取用户登录并返回到主页面的URL
        /// </summary>
        /// <returns></returns>
        public string LoginReturnHome()
        {
            // Home() is already resolved, so the resolved home path is what gets URL-encoded into
            // ReturnUrl.
            return WebUtils.ResolveUrl(String.Format("~/User/login.aspx?ReturnUrl={0}",
                                                    WebUtils.UrlEncode(this.Home())));
        }

        /// <summary>
        /// 获取用户响应好友邀请用户登录URL
        /// </summary>
        /// <returns></returns>
        public string LoginByInvite(int inviteUserID)
        {
            string invitationUserToken = EncryptManager.EncryptTokenForInviteFriend(inviteUserID.ToString());
            invitationUserToken = WebUtils.UrlEncode(invitationUserToken);
            return WebUtils.ResolveUrl(String.Format("~/User/login.aspx?Token={0}",
                invitationUserToken));
        }

        /// <summary>
        /// 获取用户登录URL,可包含返回url
        /// </summary>
        /// <param name="includeReturnUrl">可包含返回url</param>
        /// <returns></returns>
        public string Login(bool includeReturnUrl)
        {
            // When true, this follows the same ReturnUrl rule as ManageLogin, but targets the user
            // login page. When false, it returns the plain Login() URL.
            if (includeReturnUrl)
            {
                HttpContext context = HttpContext.Current;
                string currentUrl = context.Request.Url.PathAndQuery;
                string returnUrl = ExtractQueryParams(currentUrl)["ReturnUrl"];

                if (string.IsNullOrEmpty(returnUrl))
                {
                    return WebUtils.ResolveUrl(String.Format("~/User/login.aspx?ReturnUrl={0}",
                                                        WebUtils.UrlEncode(HttpContext.Current.Request.RawUrl)));
                }
                else
                {
                    return WebUtils.ResolveUrl(String.Format("~/User/login.aspx?ReturnUrl={0}",
                                                       returnUrl));
                }
            }
            else
            {
                return this.Login();
            }
        }

        /// <summary>
        /// 获取用邮箱验证的URL
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public string ValidateUserEmail(User user)
        {
            // The user's name and MembershipID go into the userName and token parameters as they
            // are. UserResetPassword builds the same pair of parameters for the reset page.
            return WebUtils.ResolveUrl(String.Format("~/User/ValidateUserEmail.aspx?userName={0}&token={1}",
                                            user.UserName,
                                            user.MembershipID));
        }
        /// <summary>
        /// 获取用户重设密码的URL
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public string UserResetPassword(User user)
        {
            return WebUtils.ResolveUrl(String.Format("~/User/ResetPassword.aspx?userName={0}&token={1}",
                                            user.UserName,
                                            user.MembershipID));
        }
        /// <summary>
        /// 获取用户忘记密码的URL
        /// </summary>
        /// <returns></returns>
        public string ForgotPassword()
        {
            return WebUtils.ResolveUrl("~/User/ForgotPassword.aspx");
        }
        /// <summary>
        /// 获取等待好友响应注册验证页面URL
        /// </summary>
        /// <returns></returns>
        public string InviteFriendAction(int inviteUserID)
        {
            // Uses the same encrypt-then-URL-encode token as RegisterByUserInvite, aimed at the
            // invitation page.
            string invitationUserToken = EncryptManager.EncryptTokenForInviteFriend(inviteUserID.ToString());
            invitationUserToken = WebUtils.UrlEncode(invitationUserToken);

            return WebUtils.ResolveUrl(String.Format("~/User/InvitationFriend.aspx?Token={0}",
                invitationUserToken));
        }
        /// <summary>
        /// 获取举报内容地址
        /// </summary>
        /// <returns></returns>
        public string NewImpeachReport()
        {
            // The Channel.aspx addresses here and below have no IIS check and always include
            // .aspx.
            return WebUtils.ResolveUrl(String.Format("~/Channel.aspx/NewImpeachReport"));
        }
        /// <summary>
        /// 获取社区暂停提示页地址
        /// </summary>
        /// <returns></returns>
        public string SitePause()
        {
            return WebUtils.ResolveUrl(String.Format("~/Channel.aspx/SiteSuspended"));
        }
        /// <summary>
        /// 获取表情选择器地址
        /// </summary>
        /// <returns></returns>
        public string SmileySelector()
        {
            return WebUtils.ResolveUrl("~/Channel.aspx/Control_SmileySelector");
        }
        public string SmileySelector(string textAreaID)
        {
            return WebUtils.ResolveUrl(String.Format("~/Channel.aspx/Control_SmileySelector?textAreaID={0}", textAreaID));
        }

        public string UserContentSelector()
        {
            return WebUtils.ResolveUrl("~/Channel.aspx/UserContentSelector");
        }

        /// <summary>
        /// 获取推荐物件的URL
        /// </summary>
        /// <param name="applicationID"></param>
        /// <param name="itemID"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public string RecommendItem(int applicationID, int domainUserID, int itemID,string itemName)
        {
            // Only itemName is URL-encoded. The three IDs are integers inserted directly.
            return WebUtils.ResolveUrl(
                String.Format("~/Channel.aspx/Control_RecommendItem?applicationID={0}&domainUserID={1}&itemID={2}&itemName={3}",
                applicationID, domainUserID, itemID, WebUtils.UrlEncode(itemName)));
        }

        public string UserChangePassword(User user)
        {
            // Most user-area methods from here on follow one pattern. At IISVersion 7 or higher
            // the route has no extension; otherwise .aspx is attached to the first segment after
            // the user name. For example, ~/u/demo/Settings/ChangePassword becomes
            // ~/u/demo/Settings.aspx/ChangePassword.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings/ChangePassword", user.UserName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings.aspx/ChangePassword", user.UserName));
        }

        public string UserEditProfile(User user)
        {
            // Gives the same URL as UserSettingsHome for the same user name.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings", user.UserName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings.aspx", user.UserName));
        }
        public string UserDomainHome(User user)
        {
            // Only normal users get a domain URL. Club users and every other type get an empty
            // string, so callers must handle an empty result.
            if (user.UserType == UserTypes.Normal)
            {
                if (IISVersion >= 7)
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}", user.UserName));
                else
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}.aspx", user.UserName));
            }
            else if (user.UserType == UserTypes.Club)
                return String.Empty; 
            else
                return String.Empty; 
        }

        public string UserDomainMyHome(string userName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MyHome", userName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MyHome.aspx", userName));
        }
        public string UserMessageHome(User user)
        {
            // Compares the current user with the mailbox owner. The owner or a content
            // administrator goes to the inbox list; anyone else goes to that user's message center
            // root.
            User currentUser = Globals.GetCurrentUser();
            if (currentUser.UserID==user.UserID||currentUser.IsContentAdministrator)
            {
                if (IISVersion >= 7)
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/ListMessageInBox", user.UserName));
                else
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/ListMessageInBox", user.UserName));
            }
            else
            {
                if (IISVersion >= 7)
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter", user.UserName));
                else
                    return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx", user.UserName));
            }
        }

        public string UserProfile(User user)
        {
            // Gives the same URL as UserDomainHome does for a normal user, but without checking
            // the user type.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}", user.UserName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}.aspx", user.UserName));
        }
        public string UserFriendHome(string userName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Friend", userName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Friend.aspx", userName));
        }
        public string UserSettingsHome(string userName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings", userName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings.aspx", userName));
        }

        public string NewMessage(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/NewMessage", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/NewMessage", userDomainName));
        }
        public string NewMessage(string userDomainName, int toUserID)
        {
            // toUserID is added as a query parameter after the route. Below IIS 7 it therefore
            // follows MessageCenter.aspx/NewMessage.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/NewMessage?toUserID={1}", userDomainName, toUserID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/NewMessage?toUserID={1}", userDomainName, toUserID));
        }

        public string ShowPrivateMessage(string userDomainName, int threadID)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/ShowMessage?ThreadID={1}", userDomainName, threadID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/ShowMessage?ThreadID={1}", userDomainName, threadID));
        }

        public string UserNoticeSettings(string userName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings/NoticeSettings", userName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Settings.aspx/NoticeSettings", userName));
        }
        
        public string InvitationInbox(string userDomainName)
        {
            // The message-center addresses follow the same rule: below IIS 7, .aspx is attached to
            // MessageCenter and the action name stays a path segment.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/ListInvitationInBox", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/ListInvitationInBox", userDomainName));
        }


        public string ListGuestBookPosts(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/ShowGuestBook", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/ShowGuestBook", userDomainName));
        }
        
        public string NewFriendInvitationByEmail(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/NewFriendInvitationByEmail", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/NewFriendInvitationByEmail", userDomainName));
        }

        public string NewFriendInvitation(string userDomainName, int toUserID)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter/NewFriendInvitation?toUserID={1}", userDomainName, toUserID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/MessageCenter.aspx/NewFriendInvitation?toUserID={1}", userDomainName, toUserID));
        }

        /// <summary>
        /// 社区的home home
        /// </summary>
        /// <returns></returns>
        public string SimpleHome()
        {
            // The IIS check alone picks ~/SimpleHome or ~/SimpleHome.aspx. The format string has
            // no placeholders, so String.Format returns it unchanged.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/SimpleHome"));
            else
                return WebUtils.ResolveUrl(String.Format("~/SimpleHome.aspx"));
        }

        /// <summary>
        /// //频道成员首页
        /// </summary>
        /// <returns></returns>
        public string ChannelMemberHome()
        {
            // Same extension rule at the site root: ~/Member or ~/Member.aspx.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Member"));
            else
                return WebUtils.ResolveUrl(String.Format("~/Member.aspx"));
        }

        /// <summary>
        /// 获取俱乐部主页的URL
        /// </summary>
        /// <returns></returns>
        public string ClubDomainHome(string clubDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/c/{0}", clubDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/c/{0}.aspx", clubDomainName));
        }
        /// <summary>
        /// 获取俱乐部主页的URL
        /// </summary>
        /// <param name="clubID"></param>
        /// <returns></returns>
        public string ClubDomainHome(int clubID)
        {
            // Below IIS 7, .aspx goes after the numeric ID, so club 12 resolves from
            // ~/c/ShowClubWithClubID/12.aspx.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/c/ShowClubWithClubID/{0}", clubID));
            else
                return WebUtils.ResolveUrl(String.Format("~/c/ShowClubWithClubID/{0}.aspx", clubID));
        }

        public string UserBlogHome(string userDomainName)
        {
            // The Blog, File, Photo and Bookmark areas all follow the same pattern under
            // ~/u/{name}/.
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Blog.aspx", userDomainName));
        }

        public string UserFileHome(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/File", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/File.aspx", userDomainName));
        }

        public string UserPhotoHome(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo.aspx", userDomainName));
        }

        public string UserBookmarkHome(string userDomainName)
        {
            if (IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Bookmark", userDomainName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Bookmark.aspx", userDomainName));
        }
        /// <summary>
        /// Splits the query part of url into a NameValueCollection without URL-decoding names or
        /// values. For example, /a.aspx?x=1&amp;y&amp;x=2 gives x = "1,2" and y = "".
        /// NameValueCollection joins values added under the same name with commas.
        /// </summary>
        public static NameValueCollection ExtractQueryParams(string url)
        {
            int qi = url.IndexOf("?");
            NameValueCollection collection = new NameValueCollection();

          
            // no parameters after the url
            if (!(qi > 0))
                return collection;


           string query = url.Substring(qi + 1);
             // Splitting on '&' produces empty segments for "&&" or a trailing '&'. Each such
             // segment adds an entry whose name and value are both empty.
             foreach (string nameValuePair in query.Split('&'))
             {
                string[] pair = nameValuePair.Split('=');

                string name = pair[0];
                string value = string.Empty; 

                        // pair[0] is the name. For "k=v" the value is "v", for "k" it stays empty,
                        // and for "k=v=w" only "v" is kept.
                        if (pair.Length > 1)
                     value = pair[1];
                // Add is used rather than the indexer, so repeated names collect all their values
                // instead of the last one replacing the rest.
                collection.Add(name, value);
            }

            return collection;
          
        }

        /// <summary>
        /// Backing field for Instance(); it stays null until the first call.
        /// </summary>
        private static SiteUrls _instance = null;

        /// <summary>
        /// Reads the IISVersion app setting on first access and keeps the result. A missing or
        /// non-numeric setting makes TryParse store 0, which sends every caller down the .aspx
        /// branch. Only a configured value of -1 makes the setting be read again on each access.
        /// </summary>
        public int IISVersion
        {
            get
            {
                if (iisVersion == -1)
                {
                    int.TryParse(ConfigurationManager.AppSettings["IISVersion"], out iisVersion);
                }
                return iisVersion;
            }
        }
    }
}
