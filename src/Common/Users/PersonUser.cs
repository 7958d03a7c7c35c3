using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 个人用户：用户及其个人资料（资料保存在 pribenix_PersonUsers 中）
    /// </summary>
    [Serializable]
    public class PersonUser : User
    {
        public PersonUser()
        {
            // UserType is set here for the same reason as in CompanyUser. GetUser also picks this
            // class from the stored type.
            UserType = UserTypes.Person;
            // MinValue marks an unset birthday. ProfileIntegrity counts any year up to 1900 as
            // unfilled.
            Birthday = DateTime.MinValue;
            // Users are listed by default. The value is overwritten when GetUser finds a profile
            // row.
            EnableDisplayInMemberList = true;
        }

        #region 基本资料

        /// <summary>
        /// 性别
        /// </summary>
        public Genders Gender { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime Birthday { get; set; }

        /// <summary>
        /// 现居住地区
        /// </summary>
        public int NowAreaID { get; set; }

        /// <summary>
        /// 家乡所在地区
        /// </summary>
        public int HomeAreaID { get; set; }

        /// <summary>
        /// 头像地址（无头像时为空）
        /// </summary>
        public string AvatarUrl { get; set; }

        /// <summary>
        /// 是否上传了头像
        /// </summary>
        public bool HasAvatar
        {
            // A null and an empty string both count as having no avatar.
            get { return !string.IsNullOrEmpty(AvatarUrl); }
        }

        /// <summary>
        /// 是否显示在会员列表与会员搜索中
        /// </summary>
        public bool EnableDisplayInMemberList { get; set; }

        #endregion

        #region 个人情况

        /// <summary>
        /// 学历
        /// </summary>
        public int Degree { get; set; }

        /// <summary>
        /// 毕业学校
        /// </summary>
        public string School { get; set; }

        /// <summary>
        /// 兴趣爱好
        /// </summary>
        public string Interest { get; set; }

        /// <summary>
        /// 专长
        /// </summary>
        public string Expertise { get; set; }

        /// <summary>
        /// 身高（厘米）
        /// </summary>
        public int Stature { get; set; }

        /// <summary>
        /// 体重（公斤）
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// 体型
        /// </summary>
        public int Shape { get; set; }

        /// <summary>
        /// 血型
        /// </summary>
        public int Blood { get; set; }

        /// <summary>
        /// 婚姻状况
        /// </summary>
        public int Marriage { get; set; }

        #endregion

        #region 联系方式

        /// <summary>
        /// 家庭电话
        /// </summary>
        public string HomeTel { get; set; }

        /// <summary>
        /// 家庭传真
        /// </summary>
        public string HomeFax { get; set; }

        /// <summary>
        /// 家庭地址
        /// </summary>
        public string PersonAddress { get; set; }

        /// <summary>
        /// 家庭邮编
        /// </summary>
        public string PersonPostcode { get; set; }

        /// <summary>
        /// 个人主页
        /// </summary>
        public string PersonalHomepage { get; set; }

        #endregion

        #region 工作

        /// <summary>
        /// 职位
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 职位级别
        /// </summary>
        public int TitleLevel { get; set; }

        /// <summary>
        /// 职业类别
        /// </summary>
        public string JobSort { get; set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 公司所属行业
        /// </summary>
        public int CompanyTrade { get; set; }

        /// <summary>
        /// 公司所在地区
        /// </summary>
        public int CompanyAreaID { get; set; }

        /// <summary>
        /// 工作电话
        /// </summary>
        public string WorkTel { get; set; }

        /// <summary>
        /// 公司传真
        /// </summary>
        public string CompanyFax { get; set; }

        /// <summary>
        /// 公司地址
        /// </summary>
        public string CompanyAddress { get; set; }

        /// <summary>
        /// 公司邮编
        /// </summary>
        public string CompanyPostcode { get; set; }

        /// <summary>
        /// 公司网址
        /// </summary>
        public string CompanyWebAddress { get; set; }

        #endregion

        /// <summary>
        /// 资料完整度（0到1）：已填写的主要资料项所占的比例
        /// </summary>
        public double ProfileIntegrity
        {
            get
            {
                // There are 17 items. Gender NotSet, a birthday in or before 1900, and area IDs of
                // 0 or less are mapped to null, so they count as unfilled. For example, setting
                // only CommonName, NickName, Gender and AvatarUrl gives 4/17 ≈ 0.235.
                object[] items = new object[]
                {
                    CommonName, NickName, Gender == Genders.NotSet ? null : (object)Gender, Birthday.Year <= 1900 ? null : (object)Birthday,
                    NowAreaID > 0 ? (object)NowAreaID : null, HomeAreaID > 0 ? (object)HomeAreaID : null, AvatarUrl,
                    School, Interest, Expertise, Title, CompanyName, Mobile, PublicEmail, QQIM, MsnIM, PersonalHomepage
                };
                int filled = 0;
                foreach (object item in items)
                {
                    // Only null and "" count as empty, so a string of spaces counts as filled.
                    if (item != null && !(item is string && ((string)item).Length == 0))
                        filled++;
                }
                // The array always has 17 entries, so there is no division by zero, and the result
                // lies between 0 and 1.
                return (double)filled / items.Length;
            }
        }
    }
}
