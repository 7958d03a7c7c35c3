/*
 * Holds one user's choice for one application, looked up by the pair of user ID and application
 * ID.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户对某一应用的设置
    /// </summary>
    [Serializable]
    public class UserApplicationSetting
    {
        /// <summary>
        /// Starts as true, so a new setting shows the application until it is turned off.
        /// </summary>
        private bool displayInUserDomain = true;

        public int UserID { get; set; }

        public int ApplicationID { get; set; }

        /// <summary>
        /// 是否在个人空间中显示该应用（默认显示）
        /// </summary>
        public bool DisplayInUserDomain
        {
            get { return displayInUserDomain; }
            set { displayInUserDomain = value; }
        }
    }
}
