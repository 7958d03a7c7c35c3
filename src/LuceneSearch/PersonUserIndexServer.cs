/*
 * Maintains and queries a Lucene full-text index of person users, stored in a file-system
 * directory. Search turns a PersonUserFullTextQuery into one BooleanQuery in which every filled
 * criterion is a MUST clause, runs it against a freshly opened reader and pages the hits back into
 * PersonUser objects. Insert, Update and Delete open an IndexWriter on the directory, and Update
 * is a Delete followed by an Insert. ConvertPersonUserToDocument and ConvertDocumentToPersonUser
 * are paired mappings, and the field encodings each one writes (lowercased names, DAY-resolution
 * dates, integer codes, lowercase "true"/"false") are what the Search clauses must match exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.LuceneSearch.Analysis;
using Occur = Lucene.Net.Search.Occur;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 搜索引擎服务类（仅对内使用）
    /// </summary>
    public class PersonUserIndexServer
    {
        /// <summary>
        /// Private constructor so the class is never instantiated; every member is static and opens
        /// its own index handles per call.
        /// </summary>
        private PersonUserIndexServer()
        {
        }


        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public static SearchResultDataSet<PersonUser> Search(DalroNia.Common.User currentUser, PersonUserFullTextQuery query)
        {
            // Start time, taken before any query building, so SearchDuration covers both query
            // construction and the index search.
            DateTime begintime = System.DateTime.Now;

            // Every clause added to this query is MUST, so a hit has to satisfy all supplied
            // criteria at once; criteria left empty or zero add nothing.
            BooleanQuery finalQuery = new BooleanQuery();

            // bool.ToString gives "True", so it is lowercased to match the "true" that
            // ConvertPersonUserToDocument writes; users whose EnableDisplayInMemberList is false
            // are therefore never returned.
            Term eTerm = new Term(PersonUserIndexFields.ProfileEnableSearch, true.ToString().ToLower());
            Query tempQ = new TermQuery(eTerm);
            finalQuery.Add(tempQ, Occur.MUST);


            //姓名搜索
            if (!string.IsNullOrEmpty(query.NameKeyword))
            {
                // The keyword is scrubbed first and checked again, because scrubbing can leave
                // nothing; in that case the name criterion is dropped rather than producing an
                // empty query.
                query.NameKeyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.NameKeyword);
                if (!string.IsNullOrEmpty(query.NameKeyword))
                {
                    string[] namefields = { PersonUserIndexFields.CommonName, PersonUserIndexFields.NickName, PersonUserIndexFields.UserName };
                    // WhitespaceAnalyzer neither lowercases nor splits on punctuation, so the
                    // keyword is lowercased by hand to match the lowercased, not-analyzed name
                    // terms in the index; each whitespace-separated word is tried against all
                    // three name fields.
                    MultiFieldQueryParser namequeryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, namefields, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    namequeryParser.DefaultOperator = QueryParser.OR_OPERATOR;
                    Query nameQ = null;
                    // A trailing "*" turns the keyword into a prefix query (for example "li"
                    // matches "lily" in any name field), but only when the keyword starts with a
                    // letter or digit; otherwise the parsed keyword is used as it is.
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.NameKeyword))
                        nameQ = namequeryParser.Parse(query.NameKeyword.ToLower() + "*");
                    else
                        nameQ = namequeryParser.Parse(query.NameKeyword.ToLower());

                    finalQuery.Add(nameQ, Occur.MUST);
                }
            }

            //IM搜索
            if (!string.IsNullOrEmpty(query.IMKeyword))
            {
                // Same scrub-then-recheck pattern as the name search, this time across the four IM
                // fields at once, with OR between fields and prefix matching for keywords that
                // start with a letter or digit.
                query.IMKeyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.IMKeyword);
                if (!String.IsNullOrEmpty(query.IMKeyword))
                {
                    string[] imfields = { PersonUserIndexFields.MsnIM, PersonUserIndexFields.QQIM, PersonUserIndexFields.SkypeIM, PersonUserIndexFields.YahooIM };
                    MultiFieldQueryParser imqueryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, imfields, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    imqueryParser.DefaultOperator = QueryParser.OR_OPERATOR;
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.IMKeyword))
                        finalQuery.Add(imqueryParser.Parse(query.IMKeyword.ToLower() + "*"), Occur.MUST);
                    else
                        finalQuery.Add(imqueryParser.Parse(query.IMKeyword.ToLower()), Occur.MUST);
                }
            }

            //生日
            if (query.Birthday != DateTime.MinValue)
            {
                // Exact birthday match: both sides use DateTools at DAY resolution, so only the
                // calendar day must agree.
                Term birthdayTerm = new Term(PersonUserIndexFields.Birthday, DateTools.DateToString(query.Birthday, DateResolution.DAY));
                Query tempBirthdayQ = new TermQuery(birthdayTerm);
                finalQuery.Add(tempBirthdayQ, Occur.MUST);
            }

            //年龄
            if (query.MinAge > 0 || query.MaxAge > 0)
            {
                // Ages become a list of birth years, matched against the not-analyzed BirthdayYear
                // field; the parser's default OR operator means any one listed year is enough.
                QueryParser birthdayYearQuery = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.BirthdayYear, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));

                StringBuilder range = new StringBuilder();
                // The oldest allowed age gives the earliest year; with no MaxAge the bound is 100
                // years back. Example in current year Y with MinAge 20 and MaxAge 30: minyear is
                // Y-30 and maxyear is Y-20.
                int minyear = DateTime.Now.Year - (query.MaxAge > 0 ? query.MaxAge : 100);
                int maxyear = DateTime.Now.Year - (query.MinAge > 0 ? query.MinAge : 0);

                // Builds a space-separated list of every year from minyear to maxyear inclusive,
                // with no trailing space: 11 years for the 20–30 example, and 81 when only MinAge
                // 20 is given. If MaxAge is below MinAge the loop appends nothing.
                for (int index = minyear; index <= maxyear; index++)
                {
                    if (index == maxyear)
                        range.Append(index);
                    else
                        range.Append(index + " ");
                }

                Query birthdayYearRangeQuery = birthdayYearQuery.Parse(range.ToString());
                finalQuery.Add(birthdayYearRangeQuery, Occur.MUST);
            }

            //性别
            if (query.Gender != Genders.None)
            {
                // Gender is matched by its integer enum value, the same form
                // ConvertPersonUserToDocument stores.
                Term genderTerm = new Term(PersonUserIndexFields.Gender, ((int)query.Gender).ToString());
                Query genderQuery = new TermQuery(genderTerm);
                finalQuery.Add(genderQuery, Occur.MUST);
            }

            //地区
            if (query.NowAreaID > 0)
            {
                QueryParser nowAreaParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.NowAreaID, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));

                // The chosen area and all of its child areas are OR-ed together, so a user in any
                // sub-area of the selected area matches. For example, area 10 with children 11 and
                // 12 parses "10 11 12".
                List<Area> areas = Areas.GetAllChildAreas(query.NowAreaID);
                string nowAreaString = query.NowAreaID.ToString();
                foreach (Area area in areas)
                {
                    nowAreaString += " " + area.AreaID;
                }

                Query nowAreaRangeQuery = nowAreaParser.Parse(nowAreaString);
                finalQuery.Add(nowAreaRangeQuery, Occur.MUST);
            }

            if (query.HomeAreaID > 0)
            {
                // Same expansion as NowAreaID, applied to the home area field.
                QueryParser homeAreaParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.HomeAreaID, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));

                List<Area> areas = Areas.GetAllChildAreas(query.HomeAreaID);
                string homeAreaString = query.HomeAreaID.ToString();
                foreach (Area area in areas)
                {
                    homeAreaString += " " + area.AreaID;
                }

                Query homeAreaRangeQuery = homeAreaParser.Parse(homeAreaString);
                finalQuery.Add(homeAreaRangeQuery, Occur.MUST);

            }

            //学历
            if (query.Degree != 0)
            {
                // Degree, CompanyTrade, Shape, Blood and Marriage use zero to mean "no filter";
                // any other value must equal the stored integer string exactly.
                Term degreeTerm = new Term(PersonUserIndexFields.Degree, query.Degree.ToString());
                Query degreeQuery = new TermQuery(degreeTerm);
                finalQuery.Add(degreeQuery, Occur.MUST);
            }

            //学校
            if (!string.IsNullOrEmpty(query.School))
            {
                query.School = StringUtilsForLucene.LuceneKeywordsScrubber(query.School);
                if (!string.IsNullOrEmpty(query.School))
                {
                    // School is an analyzed field, so the query goes through ThesaurusAnalyzer,
                    // the same analyzer the index writers use; matching analyzers on both sides is
                    // what lets the terms line up.
                    QueryParser schoolParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.School, new ThesaurusAnalyzer());
                    Query schoolQuery = null;
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.School))
                        schoolQuery = schoolParser.Parse(query.School + "*");
                    else
                        schoolQuery = schoolParser.Parse(query.School);
                    finalQuery.Add(schoolQuery, Occur.MUST);
                }
            }

            //专业
            if (!string.IsNullOrEmpty(query.Interest))
            {

                query.Interest = StringUtilsForLucene.LuceneKeywordsScrubber(query.Interest);
                if (!string.IsNullOrEmpty(query.Interest))
                {
                    BooleanQuery tempQuery = new BooleanQuery();
                    // Interests are split on ASCII comma, space and the full-width comma '，', and
                    // empty pieces are discarded. For example "music, 读书" gives two words.
                    String[] words = query.Interest.Split(new char[] { ',', ' ', '，' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (words != null && words.Length > 0)
                    {
                        foreach (string word in words)
                        {
                            // Each word is an optional SHOULD clause inside tempQuery, and
                            // tempQuery itself is MUST, so a user needs to match at least one
                            // word, not all of them.
                            QueryParser wordParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.Interest, new ThesaurusAnalyzer());
                            if (StringUtilsForLucene.StartsWithLetterOrDigit(word))
                                tempQuery.Add(wordParser.Parse(word + "*"), Occur.SHOULD);
                            else
                                tempQuery.Add(wordParser.Parse(word), Occur.SHOULD);
                        }

                        finalQuery.Add(tempQuery, Occur.MUST);
                    }
                }
            }

            //特长
            if (!string.IsNullOrEmpty(query.Expertise))
            {
                query.Expertise = StringUtilsForLucene.LuceneKeywordsScrubber(query.Expertise);
                if (!string.IsNullOrEmpty(query.Expertise))
                {

                    BooleanQuery tempQuery = new BooleanQuery();
                    // Same split and at-least-one-word rule as Interest, applied to the Expertise
                    // field.
                    String[] words = query.Expertise.Split(new char[] { ',', ' ', '，' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (words != null && words.Length > 0)
                    {
                        foreach (string word in words)
                        {
                            QueryParser wordParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.Expertise, new ThesaurusAnalyzer());
                            if (StringUtilsForLucene.StartsWithLetterOrDigit(word))
                                tempQuery.Add(wordParser.Parse(word + "*"), Occur.SHOULD);
                            else
                                tempQuery.Add(wordParser.Parse(word), Occur.SHOULD);
                        }

                        finalQuery.Add(tempQuery, Occur.MUST);
                    }
                }
            }

            //职称
            if (!string.IsNullOrEmpty(query.Title))
            {
                query.Title = StringUtilsForLucene.LuceneKeywordsScrubber(query.Title);
                if (!string.IsNullOrEmpty(query.Title))
                {
                    // Title follows the School pattern: ThesaurusAnalyzer on an analyzed field,
                    // with prefix matching when it starts with a letter or digit.
                    QueryParser titleParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.Title, new ThesaurusAnalyzer());
                    Query titleQuery = null;
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Title))
                        titleQuery = titleParser.Parse(query.Title + "*");
                    else
                        titleQuery = titleParser.Parse(query.Title);
                    finalQuery.Add(titleQuery, Occur.MUST);
                }
            }

            //公司名称
            if (!string.IsNullOrEmpty(query.CompanyName))
            {
                // Company names use their own scrubber, are lowercased and are searched without a
                // trailing wildcard across the four company-name fields, with OR between fields.
                query.CompanyName = StringUtilsForLucene.CompanyNameScrubber(query.CompanyName);
                if (!string.IsNullOrEmpty(query.CompanyName))
                {
                    string[] namefields = { PersonUserIndexFields.CompanyName, PersonUserIndexFields.CompanyName1, PersonUserIndexFields.CompanyName2, PersonUserIndexFields.CompanyName3 };
                    MultiFieldQueryParser namequeryParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, namefields, new ThesaurusAnalyzer());
                    namequeryParser.DefaultOperator = QueryParser.OR_OPERATOR;
                    Query nameQ = namequeryParser.Parse(query.CompanyName.ToLower());
                    finalQuery.Add(nameQ, Occur.MUST);
                }
            }

            //公司行业
            if (query.CompanyTrade != 0)
            {
                Term companyTradeTerm = new Term(PersonUserIndexFields.CompanyTrade, query.CompanyTrade.ToString());
                Query companyTradeQuery = new TermQuery(companyTradeTerm);
                finalQuery.Add(companyTradeQuery, Occur.MUST);
            }

            //体型
            if (query.Shape != 0)
            {
                Term shapeTerm = new Term(PersonUserIndexFields.Shape, query.Shape.ToString());
                Query shapeQuery = new TermQuery(shapeTerm);
                finalQuery.Add(shapeQuery, Occur.MUST);
            }

            //血型
            if (query.Blood != 0)
            {
                Term bloodTerm = new Term(PersonUserIndexFields.Blood, query.Blood.ToString());
                Query bloodQuery = new TermQuery(bloodTerm);
                finalQuery.Add(bloodQuery, Occur.MUST);
            }

            //婚恋
            if (query.Marriage != 0)
            {
                Term marriageTerm = new Term(PersonUserIndexFields.Marriage, query.Marriage.ToString());
                Query marriageQuery = new TermQuery(marriageTerm);
                finalQuery.Add(marriageQuery, Occur.MUST);
            }

            //MSN
            if (!String.IsNullOrEmpty(query.MsnIM))
            {
                query.MsnIM = StringUtilsForLucene.LuceneKeywordsScrubber(query.MsnIM);
                if (!String.IsNullOrEmpty(query.MsnIM))
                {
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.MsnIM, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    // The per-IM filters always append "*" for a prefix match on the whole
                    // not-analyzed stored value, whatever the first character is, and they do not
                    // lowercase the input.
                    Query q = contentQueryParser.Parse(query.MsnIM + "*");

                    finalQuery.Add(q, Occur.MUST);
                }
            }

            //YAHOO
            if (!String.IsNullOrEmpty(query.YahooIM))
            {
                query.YahooIM = StringUtilsForLucene.LuceneKeywordsScrubber(query.YahooIM);
                if (!String.IsNullOrEmpty(query.YahooIM))
                {
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.YahooIM, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    Query q = contentQueryParser.Parse(query.YahooIM + "*");

                    finalQuery.Add(q, Occur.MUST);
                }
            }

            //QQ
            if (!String.IsNullOrEmpty(query.QQIM))
            {
                query.QQIM = StringUtilsForLucene.LuceneKeywordsScrubber(query.QQIM);
                if (!String.IsNullOrEmpty(query.QQIM))
                {
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.QQIM, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    Query q = contentQueryParser.Parse(query.QQIM + "*");

                    finalQuery.Add(q, Occur.MUST);
                }
            }

            //SKYPE
            if (!String.IsNullOrEmpty(query.SkypeIM))
            {
                query.SkypeIM = StringUtilsForLucene.LuceneKeywordsScrubber(query.SkypeIM);
                if (!String.IsNullOrEmpty(query.SkypeIM))
                {
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.SkypeIM, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    Query q = contentQueryParser.Parse(query.SkypeIM + "*");

                    finalQuery.Add(q, Occur.MUST);

                }
            }

            //手机
            if (!String.IsNullOrEmpty(query.Mobile))
            {
                query.Mobile = StringUtilsForLucene.LuceneKeywordsScrubber(query.Mobile);
                if (!String.IsNullOrEmpty(query.Mobile))
                {
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.Mobile, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    Query q = contentQueryParser.Parse(query.Mobile + "*");

                    finalQuery.Add(q, Occur.MUST);
                }
            }

            //EMAIL
            if (!String.IsNullOrEmpty(query.PublicEmail))
            {
                // Unlike the other text criteria, the email is scrubbed inside the check, so a
                // scrub that empties it is not re-tested before parsing.
                if (!String.IsNullOrEmpty(query.PublicEmail))
                {
                    query.PublicEmail = StringUtilsForLucene.LuceneKeywordsScrubber(query.PublicEmail);
                    QueryParser contentQueryParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.PublicEmail, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    Query q = contentQueryParser.Parse(query.PublicEmail + "*");
                    finalQuery.Add(q, Occur.MUST);
                }
            }


            //如果是私密搜索
            if (query.SearchRange > 0 && currentUser.UserType == UserTypes.Person)
            {
                // A private (friend-circle) search applies only when SearchRange is positive and
                // the current user is a person; for any other user type the range is ignored and
                // no friend restriction is added. An anonymous person gets an empty result set at
                // once.
                if (currentUser.IsAnonymous)
                    return new SearchResultDataSet<PersonUser>();//匿名用户不能搜索

                // The cast relies on UserType being Person, which the enclosing condition has just
                // checked.
                PersonUser user = (PersonUser)currentUser;
                StringBuilder sb = new StringBuilder();

                List<int> uids = null;
                List<FriendConnectPath> fcps = null;

                // Range 1 uses direct friend IDs. Ranges 2 and 3 use connection paths up to that
                // many steps, and any other positive value is treated like 3.
                switch (query.SearchRange)
                {
                    case 1:
                        uids = Friends.GetFriendUserIDs(user.UserID);
                        break;

                    case 2:
                        fcps = Friends.GetConnectPaths(user.UserID, 2, false);
                        break;

                    case 3:
                        fcps = Friends.GetConnectPaths(user.UserID, 3, false);
                        break;

                    default:
                        fcps = Friends.GetConnectPaths(user.UserID, 3, false);
                        break;

                }

                // Connection paths can reach the same user by several routes, so the end users are
                // collected without duplicates. For example, paths ending at 5, 7 and 5 give [5,
                // 7].
                if (uids == null && fcps != null)
                {
                    uids = new List<int>();
                    for (int i = 0; i < fcps.Count; i++)
                    {
                        if (!uids.Contains(fcps[i].ToUserID))
                            uids.Add(fcps[i].ToUserID);
                    }
                }

                // With nobody in range, nothing can match, so an empty result is returned before
                // the index is touched.
                if (uids.Count == 0)
                {
                    //没有符合条件的人
                    return new SearchResultDataSet<PersonUser>();
                }

                if (uids.Count > 0)
                {
                    //有符合条件的人
                    for (int i = 0; (i < uids.Count) && (i < 500); i++)
                    {
                        // At most the first 500 IDs are written, each preceded by a space; parsed
                        // with the default OR operator, they let a hit be any one of those users.
                        sb.AppendFormat(" {0}", uids[i].ToString());
                    }

                    QueryParser userIDRangeParser = new QueryParser(LuceneVersion.LUCENE_48, PersonUserIndexFields.UserID, new WhitespaceAnalyzer(LuceneVersion.LUCENE_48));
                    finalQuery.Add(userIDRangeParser.Parse(sb.ToString()), Occur.MUST);
                }
            }

            //用户更新时间
            if (query.UpdateDateScope.HasValue)
            {
                // Restricts hits to documents whose IndexedDate, which records the day of
                // indexing, falls within the last UpdateDateScope days. For example, a value of 7
                // spans from seven days ago through today.
                Term utcTermFrom = new Term(PersonUserIndexFields.IndexedDate, DateTools.DateToString(DateTime.Now.AddDays(-query.UpdateDateScope.Value), DateResolution.DAY));
                Term utcTermTo = new Term(PersonUserIndexFields.IndexedDate, DateTools.DateToString(DateTime.Now, DateResolution.DAY));
                // Both bounds are inclusive. DAY-resolution DateTools strings are fixed-width
                // year-month-day digits, so comparing the terms as text follows date order.
                Query rangeQuery = new TermRangeQuery(PersonUserIndexFields.IndexedDate, utcTermFrom.Bytes, utcTermTo.Bytes, true, true);
                finalQuery.Add(rangeQuery, Occur.MUST);
            }

            //开始搜索
            IndexSearcher s = new IndexSearcher(DirectoryReader.Open(FSDirectory.Open(SearchConfiguration.Instance().PersonUserIndexDirectory)));

            // Asks for as many hits as there are documents, so ScoreDocs holds every match and any
            // page can be indexed directly. The Math.Max keeps the count at least 1 when the index
            // is empty.
            TopDocs hits = s.Search(finalQuery, Math.Max(1, s.IndexReader.MaxDoc));

            SearchResultDataSet<PersonUser> result = new SearchResultDataSet<PersonUser>();

            // PageIndex is 1-based. For example, PageIndex 3 with PageSize 10 gives rows 20 to 29.
            int monitorCount = (query.PageIndex - 1) * query.PageSize;
            int limitCount = monitorCount + query.PageSize;

            // The last page is clamped to the real hit count: with 25 hits, page 3 returns rows 20
            // to 24, and a page past the end returns no records.
            if (limitCount > hits.TotalHits)
                limitCount = hits.TotalHits;

            for (int i = monitorCount; i < limitCount; i++)
            {
                // Stored fields are loaded before the reader is disposed below, because the
                // documents cannot be read afterwards.
                result.Records.Add(ConvertDocumentToPersonUser(s.Doc(hits.ScoreDocs[i].Doc)));
            }

            // Each search opens its own reader from the directory and releases it here, so every
            // search sees the index as last committed.
            s.IndexReader.Dispose();

            result.TotalRecords = hits.TotalHits;
            result.PageIndex = query.PageIndex;
            result.PageSize = query.PageSize;

            DateTime endTime = System.DateTime.Now;

            // Ticks are 100-nanosecond units, 10,000,000 per second, so SearchDuration is in
            // seconds. For example, 2,500,000 ticks gives 0.25.
            result.SearchDuration = (double)((endTime.Ticks - begintime.Ticks) / 10000000f);

            return result;
        }


        /// <summary>
        /// 添加索引
        /// </summary>
        /// <param name="users"></param>
        /// <returns></returns>
        public static bool Insert(IList<PersonUser> users)
        {
            //默认写入途径

            return Insert(users, SearchConfiguration.Instance().PersonUserIndexDirectory);

        }

        /// <summary>
        /// Lets the existence check choose the open mode: a missing or empty directory means a new
        /// index is created, and otherwise documents are appended.
        /// </summary>
        public static bool Insert(IList<PersonUser> users, string indexPath)
        {
            //默认写入途径

            return Insert(users, indexPath, !IndexFileIsExist(indexPath));

        }

        /// <summary>
        /// Adds one document per non-null user. Nothing already in the index is removed, so
        /// replacing existing users goes through Update, which deletes them first.
        /// </summary>
        public static bool Insert(IList<PersonUser> users, string indexPath, bool createIndexFile)
        {
            // Null or empty input returns false without opening the index.
            if (users == null || users.Count == 0)
                return false;

            FSDirectory directory;
            IndexWriter writer;

            if (createIndexFile)
            {
                //创建时使用
                directory = FSDirectory.Open(indexPath);
                // OpenMode.CREATE starts a new index in the directory, replacing any existing one;
                // the APPEND branch below adds to the existing index instead.
                writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new ThesaurusAnalyzer()) { OpenMode = OpenMode.CREATE, MergePolicy = new LogByteSizeMergePolicy() });
            }
            else
            {
                //更新时使用
                directory = FSDirectory.Open(indexPath);
                writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new ThesaurusAnalyzer()) { OpenMode = OpenMode.APPEND, MergePolicy = new LogByteSizeMergePolicy() });
            }

            ((LogMergePolicy)writer.Config.MergePolicy).MergeFactor = SearchConfiguration.Instance().MergeFactor;
            ((LogMergePolicy)writer.Config.MergePolicy).MaxMergeDocs = SearchConfiguration.Instance().MaxMergeDocs;
            // Merge and buffering settings come from SearchConfiguration and are applied to the
            // live writer config before any document is added.
            writer.Config.MaxBufferedDocs = SearchConfiguration.Instance().MinMergeDocs;

            bool success = false;

            try
            {
                foreach (PersonUser user in users)
                {
                    if (user == null)
                        continue;

                    // Document fields are produced by ConvertPersonUserToDocument, so every user
                    // indexed here carries the encodings that Search expects.
                    Document document = ConvertPersonUserToDocument(user);

                    if (document != null)
                        writer.AddDocument(document);
                }

                // All segments are merged into one after adding, which makes every insert cost a
                // full merge of the index.
                writer.ForceMerge(1);
                success = true;
            }
            finally
            {
                // Disposing the writer commits the added documents and releases the index lock. If
                // an exception occurs it still runs, the exception propagates, and success is
                // never returned as true.
                writer.Dispose();
            }

            return success;
        }

        /// <summary>
        /// 修改索引
        /// </summary>
        /// <param name="users"></param>
        /// <returns></returns>
        public static bool Update(IList<PersonUser> users)
        {

            // Null or empty input returns false, and nothing is deleted or inserted.
            if (users == null || users.Count == 0)
                return false;

            int[] uids = new int[users.Count];
            // Null entries leave 0 in the ID array, and Delete skips IDs that are not positive, so
            // nulls neither delete anything nor stop the update.
            for (int i = 0; i < users.Count; i++)
            {
                if (users[i] != null)
                    uids[i] = users[i].UserID;
            }

            // Old documents are removed without the extra merge, since the following Insert
            // already force-merges into a single segment. Insert runs only when Delete reports
            // success.
            bool deleted = Delete(uids, false);

            if (deleted)
                deleted = Insert(users);

            return deleted;
        }

        /// <summary>
        /// 删除索引
        /// </summary>
        /// <param name="uids"></param>
        /// <returns></returns>
        public static bool Delete(int[] uids)
        {
            // The single-argument overload always performs the merge after deleting.
            return Delete(uids, true);
        }

        public static bool Delete(int[] uids, bool needOptimize)
        {

            // Null or empty input returns false without opening the index, which is also the only
            // way this method returns false instead of true or an exception.
            if (uids == null || uids.Length == 0)
                return false;

            Lucene.Net.Store.Directory directory = FSDirectory.Open(SearchConfiguration.Instance().PersonUserIndexDirectory);
            // Despite its name, this is an IndexWriter in APPEND mode, so the configured index
            // directory must already hold an index.
            IndexWriter reader = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new ThesaurusAnalyzer()) { OpenMode = OpenMode.APPEND });
            bool success = false;
            try
            {
                for (int i = 0; i < uids.Length; i++)
                {
                    if (uids[i] > 0)
                    {
                        // UserID is indexed not-analyzed as the plain integer string, so this term
                        // matches exactly one user's documents, including duplicates from repeated
                        // inserts.
                        Term term = new Term(PersonUserIndexFields.UserID, uids[i].ToString());
                        reader.DeleteDocuments(term);
                    }
                }

                // Disposing the writer commits the deletions before the optional merge writer
                // below opens the same directory.
                reader.Dispose();

                if (needOptimize)
                {
                    // A second writer force-merges to one segment, which drops the deleted
                    // documents from disk instead of leaving them marked as deleted.
                    IndexWriter writer = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new ThesaurusAnalyzer()) { OpenMode = OpenMode.APPEND });
                    writer.ForceMerge(1);
                    writer.Dispose();
                }

                success = true;
            }
            finally
            {
                // The directory is released even if deleting or merging fails, and success stays
                // false in that case.
                directory.Dispose();
            }

            return success;
        }

        /// <summary>
        /// 把PersonUser转换成Document
        /// </summary>
        /// <param name="pu"></param>
        /// <returns></returns>
        private static Document ConvertPersonUserToDocument(PersonUser pu)
        {
            Document d = new Document();

            // UserID is stored and not analyzed, so Delete can find a user by its exact string and
            // ConvertDocumentToPersonUser can parse it back.
            Field field = new Field(PersonUserIndexFields.UserID, pu.UserID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // Each name is added twice under the same field name: once stored in its original case
            // for display but not indexed, and once lowercased and indexed but not stored. Search
            // matches the lowercase copy, and Get returns only the stored original. UserName,
            // CommonName and NickName must not be null, because ToLower is called on them.
            field = new Field(PersonUserIndexFields.UserName, pu.UserName, Field.Store.YES, Field.Index.NO);
            d.Add(field);
            field = new Field(PersonUserIndexFields.UserName, pu.UserName.ToLower(), Field.Store.NO, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.CommonName, pu.CommonName, Field.Store.YES, Field.Index.NO);
            d.Add(field);
            field = new Field(PersonUserIndexFields.CommonName, pu.CommonName.ToLower(), Field.Store.NO, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.NickName, pu.NickName, Field.Store.YES, Field.Index.NO);
            d.Add(field);
            field = new Field(PersonUserIndexFields.NickName, pu.NickName.ToLower(), Field.Store.NO, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // Gender is stored as its integer value, so the Gender TermQuery in Search and the
            // int.Parse on read-back both depend on this form.
            field = new Field(PersonUserIndexFields.Gender, ((int)pu.Gender).ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // Birthday is reduced to the day by DateTools, matching the Birthday term query; the
            // year is indexed separately below for the age filter.
            field = new Field(PersonUserIndexFields.Birthday, DateTools.DateToString(pu.Birthday, DateResolution.DAY), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.BirthdayYear, pu.Birthday.Year.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.NowAreaID, pu.NowAreaID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.HomeAreaID, pu.HomeAreaID.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Degree, pu.Degree.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // School, Interest, Expertise, Title and CompanyName are analyzed by the writer's
            // ThesaurusAnalyzer, so they can be found by individual words rather than only by the
            // whole value.
            field = new Field(PersonUserIndexFields.School, pu.School, Field.Store.YES, Field.Index.ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Interest, pu.Interest, Field.Store.YES, Field.Index.ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Expertise, pu.Expertise, Field.Store.YES, Field.Index.ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Title, pu.Title, Field.Store.YES, Field.Index.ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.TitleLevel, pu.TitleLevel.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.JobSort, pu.JobSort, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.CompanyName, pu.CompanyName, Field.Store.YES, Field.Index.ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.CompanyTrade, pu.CompanyTrade.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // IM, mobile and email values are indexed not-analyzed as single whole terms, so
            // Search finds them by a prefix of the full value.
            field = new Field(PersonUserIndexFields.MsnIM, pu.MsnIM, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.YahooIM, pu.YahooIM, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.QQIM, pu.QQIM, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.SkypeIM, pu.SkypeIM, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Mobile, pu.Mobile, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.PublicEmail, pu.PublicEmail, Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Stature, pu.Stature.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Weight, pu.Weight.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Shape, pu.Shape.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Blood, pu.Blood.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            field = new Field(PersonUserIndexFields.Marriage, pu.Marriage.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // HasAvatar is stored only, never indexed, so it is returned with hits but cannot be
            // searched.
            field = new Field(PersonUserIndexFields.HasAvatar, pu.HasAvatar.ToString().ToLower(), Field.Store.YES, Field.Index.NO);
            d.Add(field);

            // IndexedDate records the day the document was built, which is what the
            // UpdateDateScope range filter in Search compares against.
            field = new Field(PersonUserIndexFields.IndexedDate, DateTools.DateToString(System.DateTime.Now,
                    DateResolution.DAY), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // The lowercase "true"/"false" here is what the mandatory ProfileEnableSearch clause
            // in Search matches.
            field = new Field(PersonUserIndexFields.ProfileEnableSearch, pu.EnableDisplayInMemberList.ToString().ToLower(), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            // The integrity ratio becomes a zero-padded three-digit percentage, so text order
            // matches numeric order. For example, 0.75 becomes "075", 0.05 becomes "005" and 1.0
            // becomes "100".
            field = new Field(PersonUserIndexFields.ProfileIntegrity, ((int)(pu.ProfileIntegrity * 100)).ToString().PadLeft(3, '0'), Field.Store.YES, Field.Index.NOT_ANALYZED);
            d.Add(field);

            return d;
        }

        /// <summary>
        /// 把Document转换成PersonUser
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static PersonUser ConvertDocumentToPersonUser(Document doc)
        {
            // Rebuilds a PersonUser from stored fields only; BirthdayYear, IndexedDate,
            // ProfileEnableSearch and ProfileIntegrity are not read back.
            PersonUser user = new PersonUser();

            user.IsAnonymous = false;
            // The numeric fields use int.Parse, so each of them must be present in the stored
            // document, or parsing throws.
            user.UserID = int.Parse(doc.Get(PersonUserIndexFields.UserID));
            // For the name fields only the original-case value was stored, so Get returns the
            // display form rather than the lowercased search copy.
            user.UserName = doc.Get(PersonUserIndexFields.UserName);
            user.CommonName = doc.Get(PersonUserIndexFields.CommonName);
            user.NickName = doc.Get(PersonUserIndexFields.NickName);

            user.Gender = (Genders)int.Parse(doc.Get(PersonUserIndexFields.Gender));
            user.Birthday = DateTools.StringToDate(doc.Get(PersonUserIndexFields.Birthday));
            user.NowAreaID = int.Parse(doc.Get(PersonUserIndexFields.NowAreaID));
            user.HomeAreaID = int.Parse(doc.Get(PersonUserIndexFields.HomeAreaID));
            user.Degree = int.Parse(doc.Get(PersonUserIndexFields.Degree));
            user.School = doc.Get(PersonUserIndexFields.School);
            user.Interest = doc.Get(PersonUserIndexFields.Interest);
            user.Expertise = doc.Get(PersonUserIndexFields.Expertise);
            user.Title = doc.Get(PersonUserIndexFields.Title);
            // TitleLevel is the one numeric field read with a guard, and it is left at its default
            // when absent or empty.
            if (!string.IsNullOrEmpty(doc.Get(PersonUserIndexFields.TitleLevel)))
                user.TitleLevel = int.Parse(doc.Get(PersonUserIndexFields.TitleLevel));
            user.JobSort = doc.Get(PersonUserIndexFields.JobSort);
            user.CompanyName = doc.Get(PersonUserIndexFields.CompanyName);
            user.CompanyTrade = int.Parse(doc.Get(PersonUserIndexFields.CompanyTrade));
            user.MsnIM = doc.Get(PersonUserIndexFields.MsnIM);
            user.YahooIM = doc.Get(PersonUserIndexFields.YahooIM);
            user.QQIM = doc.Get(PersonUserIndexFields.QQIM);
            user.SkypeIM = doc.Get(PersonUserIndexFields.SkypeIM);
            user.Mobile = doc.Get(PersonUserIndexFields.Mobile);
            user.PublicEmail = doc.Get(PersonUserIndexFields.PublicEmail);
            user.Stature = int.Parse(doc.Get(PersonUserIndexFields.Stature));
            user.Weight = int.Parse(doc.Get(PersonUserIndexFields.Weight));
            user.Shape = int.Parse(doc.Get(PersonUserIndexFields.Shape));
            user.Blood = int.Parse(doc.Get(PersonUserIndexFields.Blood));
            user.Marriage = int.Parse(doc.Get(PersonUserIndexFields.Marriage));

            bool hasAvatar = false;
            // bool.TryParse ignores case, so the stored "true" is recognised, and a missing value
            // leaves hasAvatar false.
            bool.TryParse(doc.Get(PersonUserIndexFields.HasAvatar), out hasAvatar);

            // AvatarUrl is set to the literal "true" only when the stored flag is true, and
            // otherwise it is left untouched.
            if (hasAvatar)
                user.AvatarUrl = "true";

            return user;
        }

        /// <summary>
        /// Checks whether the given index directory already holds index files; creates the directory if it is missing.
        /// </summary>
        /// <param name="indexPath">Index File Directory</param>
        /// <returns></returns>
        private static bool IndexFileIsExist(string indexPath)
        {
            // A missing directory is created, with any failure swallowed, and false is returned,
            // which makes Insert open the writer in CREATE mode.
            if (!System.IO.Directory.Exists(indexPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(indexPath);
                }
                catch
                {
                    ;//do nothing
                }
                return false;
            }
            else
            {
                DirectoryInfo dir = new DirectoryInfo(indexPath);
                // An existing directory counts as holding an index when it has at least one
                // top-level file; an empty directory returns false and also leads to CREATE mode.
                return (dir.GetFiles().Length > 0);
            }
        }

    }
}
