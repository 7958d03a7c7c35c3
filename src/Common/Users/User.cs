using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户
    /// </summary>
    [Serializable]
    public class User
    {
        /// <summary>
        /// Starts as an empty list so the role checks below never see null.
        /// </summary>
        private List<string> roleNames = new List<string>();

        #region Properties

        /// <summary>
        /// 用户ID，匿名用户为0
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 成员资格标识（验证邮箱、重设密码的令牌）
        /// </summary>
        public Guid MembershipID { get; set; }

        /// <summary>
        /// 用户名（登录名，也是个人空间的域名）
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 密码（MD5散列，十六进制大写）
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 真实姓名（个人用户的资料）
        /// </summary>
        public string CommonName { get; set; }

        /// <summary>
        /// 昵称（个人用户的资料）
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// MSN
        /// </summary>
        public string MsnIM { get; set; }

        /// <summary>
        /// 雅虎通
        /// </summary>
        public string YahooIM { get; set; }

        /// <summary>
        /// QQ
        /// </summary>
        public string QQIM { get; set; }

        /// <summary>
        /// Skype
        /// </summary>
        public string SkypeIM { get; set; }

        /// <summary>
        /// 私人邮箱（用于接收系统邮件）
        /// </summary>
        public string PrivateEmail { get; set; }

        /// <summary>
        /// 公开邮箱
        /// </summary>
        public string PublicEmail { get; set; }

        /// <summary>
        /// 用户类型
        /// </summary>
        public UserTypes UserType { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 个人空间主题
        /// </summary>
        public string Theme { get; set; }

        /// <summary>
        /// 个人空间皮肤
        /// </summary>
        public string ThemeAppearance { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// 存储空间配额（MB）
        /// </summary>
        public long DatabaseQuota { get; set; }

        /// <summary>
        /// 已用存储空间
        /// </summary>
        public long DatabaseQuotaUsed { get; set; }

        /// <summary>
        /// 是否已激活
        /// </summary>
        public bool IsActivated { get; set; }

        /// <summary>
        /// 是否被封禁
        /// </summary>
        public bool IsBanned { get; set; }

        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后活动时间
        /// </summary>
        public DateTime LastActivity { get; set; }

        /// <summary>
        /// 所属角色名称
        /// </summary>
        public List<string> RoleNames
        {
            get { return roleNames; }
            // A null assignment is replaced by an empty list, which keeps IsAdministrator and
            // IsContentAdministrator from throwing.
            set { roleNames = value ?? new List<string>(); }
        }

        /// <summary>
        /// 是否匿名用户
        /// </summary>
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// 是否超级管理员
        /// </summary>
        public bool IsAdministrator
        {
            // Reads the field, which the setter keeps non-null. List.Contains is an ordinal,
            // case-sensitive match, so stored role names must match the constant exactly.
            get { return roleNames.Contains(RoleNames_Administrators); }
        }

        /// <summary>
        /// 是否内容管理员（超级管理员也是内容管理员）
        /// </summary>
        public bool IsContentAdministrator
        {
            // Administrators count as content administrators even without the
            // ContentAdministrators role.
            get { return IsAdministrator || roleNames.Contains(RoleNames_ContentAdministrators); }
        }

        #endregion

        /// <summary>
        /// These names must equal the role names held in RoleNames, character for character, or
        /// both checks return false.
        /// </summary>
        internal const string RoleNames_Administrators = "Administrators";
        internal const string RoleNames_ContentAdministrators = "ContentAdministrators";
    }
}
