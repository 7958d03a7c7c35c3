using System;
using System.Collections.Generic;
using System.Text;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Highlight;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Gallery;
using Lucene.Net.Index;
using DalroNia.LuceneSearch.Analysis;
using System.IO;
using DalroNia.Utils;
using DalroNia.Club;

namespace DalroNia.LuceneSearch
{
    public static class PhotoSearch
    {
        private static readonly int MaxNumFragmentsRequired = 2;
        private static readonly string FragmentSeparator = "...";
        public static SearchResultDataSet<Photo> Search(PhotoFullTextQuery query)
        {
            DateTime startDate = DateTime.Now;
            BooleanQuery booleanQuery = new BooleanQuery();
            Term applicationIDTerm = new Term(PostIndexFields.ApplicationID, ApplicationIDs.Instance().Gallery().ToString());
            Query applicationIDQuery = new TermQuery(applicationIDTerm);
            booleanQuery.Add(applicationIDQuery, BooleanClause.Occur.MUST);
            if (query.UserID > 0)
            {
                Term userIDTerm = new Term(PostIndexFields.UserID, query.UserID.ToString());
                Query userIDQuery = new TermQuery(userIDTerm);
                booleanQuery.Add(userIDQuery, BooleanClause.Occur.MUST);
            }
            if (query.SiteCategoryID > 0)
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    QueryParser siteCategoryIDQueryParser = new QueryParser(PostIndexFields.SiteCategoryID, new WhitespaceAnalyzer());
                    List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetAllChilds(query.SiteCategoryID);
                    StringBuilder siteCategoryIDQueryString = new StringBuilder();
                    siteCategoryIDQueryString.Append(query.SiteCategoryID.ToString());
                    if (siteCategories != null)
                    {
                        foreach (SiteCategory siteCategory in siteCategories)
                        {
                            siteCategoryIDQueryString.Append(" " + siteCategory.CategoryID);
                        }
                    }
                    Query siteCategoryIDsQuery = siteCategoryIDQueryParser.Parse(siteCategoryIDQueryString.ToString());
                    booleanQuery.Add(siteCategoryIDsQuery, BooleanClause.Occur.MUST);
                }
                else
                {
                    Term siteCategoryIDTerm = new Term(PostIndexFields.SiteCategoryID, query.SiteCategoryID.ToString());
                    Query siteCategoryIDQuery = new TermQuery(siteCategoryIDTerm);
                    booleanQuery.Add(siteCategoryIDQuery, BooleanClause.Occur.MUST);
                }
            }
            if (query.IsPublicFilter)
            {
                Term isPublicTerm = new Term(PostIndexFields.IsPublic, "true");
                Query isPublicQuery = new TermQuery(isPublicTerm);
                booleanQuery.Add(isPublicQuery, BooleanClause.Occur.MUST);
            }
            Query keywordQuery = null;
            
            if (!string.IsNullOrEmpty(query.Keyword))
            {

                query.Keyword = StringUtilsForLucene.LuceneKeywordsScrubber(query.Keyword);
                if (!string.IsNullOrEmpty(query.Keyword))
                {

                    MultiFieldQueryParser keywordQueryParser = new MultiFieldQueryParser(new string[] { PostIndexFields.Subject, PostIndexFields.Body, PostIndexFields.Tags, PostIndexFields.UserCategoryName, PostIndexFields.Author }, new ThesaurusAnalyzer());
                    keywordQueryParser.SetLowercaseExpandedTerms(true);
                    keywordQueryParser.SetDefaultOperator(QueryParser.OR_OPERATOR);
                    if (StringUtilsForLucene.StartsWithLetterOrDigit(query.Keyword))
                        keywordQuery = keywordQueryParser.Parse(query.Keyword.ToLower() + "*");
                    else
                        keywordQuery = keywordQueryParser.Parse(query.Keyword);
                    booleanQuery.Add(keywordQuery, BooleanClause.Occur.MUST);
                }
            }
            if (query.TagNames != null)
            {
                string tagNamesQuery = string.Join(" ", query.TagNames);
                tagNamesQuery = StringUtilsForLucene.LuceneKeywordsScrubber(tagNamesQuery);
                if (!string.IsNullOrEmpty(tagNamesQuery))
                {
                    QueryParser tagNamesParser = new QueryParser(PostIndexFields.TagKeywords, new ThesaurusAnalyzer());
                    booleanQuery.Add(tagNamesParser.Parse(tagNamesQuery), BooleanClause.Occur.MUST);
                }
            }
          

            if (!string.IsNullOrEmpty(query.Author))
            {
                query.Author = StringUtilsForLucene.LuceneKeywordsScrubber(query.Author);
                if (!string.IsNullOrEmpty(query.Author))
                {
                    QueryParser authorParser = new QueryParser(PostIndexFields.Author, new WhitespaceAnalyzer());
                    booleanQuery.Add(authorParser.Parse(query.Author), BooleanClause.Occur.MUST);
                }
            }
            IndexSearcher searcher = new IndexSearcher(SearchConfiguration.Instance().PostIndexDirectory);

            Hits hits;
            if (query.SortBy != FullTextQueryPhotosSortBy.Empty)
            {
                Lucene.Net.Search.Sort sort = new Lucene.Net.Search.Sort(PostIndexFields.LastUpdatedDate, true);
                if (query.SortBy == FullTextQueryPhotosSortBy.NewestFirst)
                    sort = new Lucene.Net.Search.Sort(PostIndexFields.LastUpdatedDate, true);
                hits = searcher.Search(booleanQuery, sort);
            }
            else
                hits = searcher.Search(booleanQuery);
            SearchResultDataSet<Photo> results = new SearchResultDataSet<Photo>();
            int start = (query.PageIndex - 1) * query.PageSize;
            int end = start + query.PageSize;
            if (end > hits.Length())
                end = hits.Length();
            Highlighter highlighter = null;
            StandardAnalyzer analyzer = new StandardAnalyzer();
            if (!string.IsNullOrEmpty(query.Keyword))
            {
                MultiFieldQueryParser siteTagQueryParser = new MultiFieldQueryParser(new string[] { PostIndexFields.Subject, PostIndexFields.Body }, analyzer);
                Query q = siteTagQueryParser.Parse(query.Keyword);
                QueryParser queryParser = new QueryParser(PostIndexFields.Body, new ThesaurusAnalyzer());
                highlighter = new Highlighter(new SimpleHTMLFormatter("<font color=\"#c60a00\">", "</font>"),
                    new QueryScorer(q));
                highlighter.SetTextFragmenter(new SimpleFragmenter(50));
            }
            for (int i = start; i < end; i++)
            {
                Photo post = ConvertDocumentToPhoto(hits.Doc(i));
                if (!string.IsNullOrEmpty(query.Keyword))
                {
                    string text = post.Body;
                    TokenStream tokenStream = analyzer.TokenStream(PostIndexFields.Body, new StringReader(text));
                    //result is were we save the text with the highlight made
                    string result = highlighter.GetBestFragments(tokenStream, text, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(result))
                        post.Body = result;
                    else
                        post.Body = HtmlUtils.TrimHtml(post.Body, 100);
                    text = post.Subject;
                    tokenStream = analyzer.TokenStream(PostIndexFields.Subject, new StringReader(text));
                    //result is were we save the text with the highlight made
                    result = highlighter.GetBestFragments(tokenStream, text, MaxNumFragmentsRequired, FragmentSeparator);
                    if (!string.IsNullOrEmpty(result))
                        post.Subject = result;
                }
                results.Records.Add(post);
            }
            searcher.Close();
            results.TotalRecords = hits.Length();
            DateTime endDate = DateTime.Now;
            results.SearchDuration = (double)(endDate.Ticks - startDate.Ticks) / 10000000;
            results.PageIndex = query.PageIndex;
            results.PageSize = query.PageSize;
            return results;
        }

        private static Photo ConvertDocumentToPhoto(Document doc)
        {
            Photo post = new Photo();
            int userID = 0;
            int.TryParse(doc.Get(PostIndexFields.UserID), out userID);
            post.OwnerUserID = userID;
            post.Author = doc.Get(PostIndexFields.Author);
            int threadID;
            int.TryParse(doc.Get(PostIndexFields.ThreadID), out threadID);
            post.ThreadID = threadID;
            post.Subject = doc.Get(PostIndexFields.Subject);
            post.Body = doc.Get(PostIndexFields.Body);
            int photoCategoryID;
            int.TryParse(doc.Get(PostIndexFields.UserCategoryID), out photoCategoryID);
            post.UserCategoryID = photoCategoryID;
            int siteCategoryID;
            int.TryParse(doc.Get(PostIndexFields.SiteCategoryID), out siteCategoryID);
            post.SiteCategoryID = siteCategoryID;

            string[] tagNames = doc.GetValues(PostIndexFields.Tags);
          
            post.UserTags = new List<UserTag>();
            if (tagNames != null && tagNames.Length > 0)
            {
                foreach (string tagName in tagNames)
                {
                    UserTag tag = new UserTag();
                    tag.TagName = tagName;
                    post.UserTags.Add(tag);
                }
            }

            bool isPublic;
            bool.TryParse(doc.Get(PostIndexFields.IsPublic), out isPublic);
            post.IsPublic = isPublic;
            int auditingStatus = (int)AuditingStatuses.Approved;
            int.TryParse(doc.Get(PostIndexFields.AuditingStatus), out auditingStatus);
            post.AuditingStatus = (AuditingStatuses)auditingStatus;
            bool isEssention;
            bool.TryParse(doc.Get(PostIndexFields.IsEssential), out isEssention);
            post.IsEssential = isEssention;
            try
            {
                post.PostDate = DateTools.StringToDate(doc.Get(PostIndexFields.PostDate));
            }
            catch
            {
            }
            try
            {
                post.LastRepliedDate = DateTools.StringToDate(doc.Get(PostIndexFields.LastUpdatedDate));
            }
            catch
            {
            }
            return post;
        }
    }
}
