/*
 * Adjusts a user's database quota when their rank changes, by the configured interval per rank
 * step, then passes the user to Users.UpdateDatabaseQuotaUsed.
 */
namespace DalroNia.Common.Modules
{
    /// <summary>
    /// 用户等级改变时修改配额.
    /// </summary>
    public class DisposeUserRankChanged : IGlobalModule
    {
        public void Init(GlobalEventManager gem, System.Xml.XmlNode node)
        {
            gem.UserRankChange += new UserRankChangedHandler(gem_UserRankChange);
        }

        private void gem_UserRankChange(User user, int oldRank)
        {
            if (oldRank < 1) return;
            // Rank 3 to 5 with interval 10 adds 20; a drop from 5 to 3 subtracts 20.
            int i = user.Rank - oldRank;
            
            //按等级的变化量调整用户数据库配额
            user.DatabaseQuota = user.DatabaseQuota + i * SiteSettingsManager.GetSiteSettings().DatabaseQuotaIntervalValue;

            Users.UpdateDatabaseQuotaUsed(user);
        }

    }
}
