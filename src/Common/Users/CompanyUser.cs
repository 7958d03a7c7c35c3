using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 企业用户：用户及其联系资料
    /// </summary>
    [Serializable]
    public class CompanyUser : User
    {
        public CompanyUser()
        {
            // UserType is set here so that a CompanyUser built in code is saved as a company user:
            // CreateUser writes (int)UserType as it stands.
            UserType = UserTypes.Company;
        }

        #region 联系资料

        /// <summary>
        /// 联系电话
        /// </summary>
        public string LinkTel { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Linkman { get; set; }

        /// <summary>
        /// 联系人职务
        /// </summary>
        public string LinkmanDuty { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// 所在地区
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string Postcode { get; set; }

        /// <summary>
        /// 主页
        /// </summary>
        public string PersonalHomepage { get; set; }

        #endregion
    }
}
