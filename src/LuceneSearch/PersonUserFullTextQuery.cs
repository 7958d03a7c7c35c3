/*
 * Carries member-search criteria and paging. The constructor sets Birthday, Gender and the paging
 * values. Every other member starts at its type default: strings null, ints 0, SearchRange 0 (all
 * members) and UpdateDateScope null.
 */
using System;
using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 会员搜索的条件（0、空字符串或 DateTime.MinValue 表示不限）
    /// </summary>
    public class PersonUserFullTextQuery
    {
        /// <summary>
        /// DateTime.MinValue equals default(DateTime), so Birthday means "no limit" unless a caller
        /// sets it. Paging starts at page 1 with 20 results per page.
        /// </summary>
        public PersonUserFullTextQuery()
        {
            Birthday = DateTime.MinValue;
            Gender = Genders.None;
            PageIndex = 1;
            PageSize = 20;
        }

        /// <summary>
        /// 姓名、昵称或用户名
        /// </summary>
        public string NameKeyword { get; set; }

        /// <summary>
        /// 任一即时通讯帐号
        /// </summary>
        public string IMKeyword { get; set; }
        public DateTime Birthday { get; set; }
        /// <summary>
        /// MinAge and MaxAge are separate bounds; either can be left at 0 on its own.
        /// </summary>
        public int MinAge { get; set; }
        public int MaxAge { get; set; }
        public Genders Gender { get; set; }
        public int NowAreaID { get; set; }
        public int HomeAreaID { get; set; }
        public int Degree { get; set; }
        public string School { get; set; }
        public string Interest { get; set; }
        public string Expertise { get; set; }
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public int CompanyTrade { get; set; }
        public int Shape { get; set; }
        public int Blood { get; set; }
        public int Marriage { get; set; }
        /// <summary>
        /// These per-service fields are separate from IMKeyword, which matches any account.
        /// </summary>
        public string MsnIM { get; set; }
        public string YahooIM { get; set; }
        public string QQIM { get; set; }
        public string SkypeIM { get; set; }
        public string Mobile { get; set; }
        public string PublicEmail { get; set; }

        /// <summary>
        /// 搜索范围：0 所有会员，1 好友，2 两度以内，3 三度以内
        /// </summary>
        public int SearchRange { get; set; }

        /// <summary>
        /// 最近若干天内更新（建立索引）的会员
        /// </summary>
        public int? UpdateDateScope { get; set; }

        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
