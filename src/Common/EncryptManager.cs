/*
 * Turns a string token into a Base64 string protected by ASP.NET MachineKey under a fixed purpose,
 * and turns it back.
 */
using System;
using System.Text;
using System.Web.Security;

namespace DalroNia.Common
{
    /// <summary>
    /// 加密URL及Cookie中传递的令牌（使用站点的machineKey）
    /// </summary>
    public static class EncryptManager
    {
        /// <summary>
        /// Unprotect only succeeds with the same purpose string, so changing it invalidates every
        /// token already issued.
        /// </summary>
        private const string Purpose = "DalroNia.Token";

        /// <summary>
        /// 加密令牌（如邀请人的用户ID）
        /// </summary>
        public static string EncryptTokenForInviteFriend(string token)
        {
            return Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(token), Purpose));
        }

        /// <summary>
        /// 解密令牌，无效时返回空字符串
        /// </summary>
        public static string DecryptTokenForInviteFriend(string encryptedToken)
        {
            try
            {
                return Encoding.UTF8.GetString(MachineKey.Unprotect(Convert.FromBase64String(encryptedToken), Purpose));
            }
            catch (Exception)
            {
                // Malformed Base64, tampered data and a null argument all end here.
                return string.Empty;
            }
        }
    }
}
