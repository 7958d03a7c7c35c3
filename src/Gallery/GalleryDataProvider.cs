/*
 * Defines the abstract data-access contract for the photo gallery: sections, photos, comments,
 * ratings, image metadata and hit counters. It also holds one shared provider built in the static
 * constructor from the configured provider entry. Concrete providers implement the abstract
 * members and can reuse the static Populate helpers, which copy IDataReader columns onto entity
 * objects. Image metadata is written as an XML string of entries by ConvertMetadataToXML. It is
 * read back one row at a time by PopulateMetadataFromIDataReader, which rebuilds typed values
 * through ReadMetadataValue. Callers reach the shared provider through Instance().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Application;
using DalroNia.Utils;

using MiroVel.ImageMetadata;

namespace DalroNia.Gallery
{
    public abstract class GalleryDataProvider
    {
        /// <summary>
        /// Key used to look up this provider's entry in the configuration's Providers collection.
        /// </summary>
        public static
            readonly string GalleryDataProviderName =
            "GalleryDataProvider";
        /// <summary>
        /// Assigned once by the static constructor; because of the "as" cast it stays null if the
        /// configured type is not a GalleryDataProvider.
        /// </summary>
        private static GalleryDataProvider _defaultInstance = null;

        /// <summary>
        /// 创建或更新用户图片集
        /// </summary>
        public abstract PhotoSection
            CreateUpdateSection(PhotoSection photoSection, DataProviderAction action);

        public abstract void DeleteSection(int ownerUserID);

        public abstract PhotoSection
            GetSection(int ownerUserID);

        public abstract PagingDataSet<PhotoSection> GetSections(PhotoSectionQuery query);

        public abstract void
            CreatePhoto(Photo photo);

        public abstract void
            UpdatePhoto(Photo photo);

        public abstract void
            DeletePhoto(int threadID);

        public abstract void UpdateThreadAuditingStatus(System.Collections.Generic.List<int> threadIDs, AuditingStatuses auditingStatus);

        public abstract void UpdatePhotosSiteCategory(System.Collections.Generic.List<int> threadIDs, int siteCategoryID);

        public abstract Photo
            GetPhoto(int threadID, bool isPublicFilter, bool includeTags);

        public abstract int GetPreviousThreadCount(
            PhotoQuery query, int threadID);

        public abstract PagingDataSet<Photo>
            GetPhotos(PhotoQuery query);

        public abstract int GetPhotoOrder(int threadID, PhotoQuery query);

        public abstract List<int> GetThreadIDs(int ownerUserID);

        public abstract void SetSticky(System.Collections.Generic.List<int> threadIDs, int specialOrder);

        public abstract void SetEssential(System.Collections.Generic.List<int> threadIDs, bool isEssential);

        public abstract void CreateComment(PhotoComment comment);
        public abstract void DeleteComment(int postID);
        public abstract void ApproveComment(int postID, bool isApproved);
        public abstract void UpdateCommentAuditingStatus(System.Collections.Generic.List<int> postIDs, AuditingStatuses auditingStatus);
        public abstract PhotoComment GetComment(int postID, bool isApprovedFilter);
        public abstract PagingDataSet<PhotoComment>
            GetComments(PhotoCommentQuery query);

        public abstract void UpdatePhotoSiteCategories(int fromSiteCategoryID, int toSiteCategoryID);

        public abstract void UpdatePhotoMetadata(int threadID, Metadata metadata);

        public abstract Metadata GetPhotoMetadata(int threadID);

        public abstract void Rate(Rating rating);

        public abstract System.Collections.Generic.List<Rating> GetRatings(int itemID);

        public abstract void DeleteUserAndReassignContent(int userID, string reassignUserName);

        public abstract void ExecuteStatistics();

        public abstract void SavePhotoCounterQueue(Dictionary<int, CountObject> countObjects);
        public abstract void SavePhotoSectionCounterQueue(Dictionary<int, CountObject> countObjects);

        /// <summary>
        /// Runs before any static member is first used, so Instance() always sees the result of
        /// CreateDefaultCommonProvider.
        /// </summary>
        static GalleryDataProvider()
        {
            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// Hands out the same object on every call; there is no lazy creation here, so a null from
        /// configuration stays null.
        /// </summary>
        public static GalleryDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig settings = PRIBENIXConfig.Instance();
            Provider p = settings.Providers[GalleryDataProviderName];
            _defaultInstance =
                DataProviders.CreateInstance(p) as GalleryDataProvider;
        }

        public static PhotoSection
            PopulatePhotoSectionFromIDataReader(IDataReader dr)
        {
            PhotoSection photoSection = new PhotoSection();
            photoSection.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            photoSection.SectionName = Convert.ToString(dr["SectionName"]);
            photoSection.Description = Convert.ToString(dr["Description"]);
            photoSection.IsActive = Convert.ToBoolean(dr["IsActive"]);
            photoSection.EnableSearch = Convert.ToBoolean(dr["EnableSearch"]);
            photoSection.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            // MostRecentPostDate may be DBNull in the row; Convert.ToDateTime would throw on
            // DBNull, so the property keeps its default in that case.
            if (dr["MostRecentPostDate"] != DBNull.Value)
                photoSection.MostRecentPostDate = Convert.ToDateTime(dr["MostRecentPostDate"]);
            photoSection.PhotoCount = Convert.ToInt32(dr["PhotoCount"]);
            photoSection.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            photoSection.Points = Convert.ToInt32(dr["Points"]);
            photoSection.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            photoSection.WeekHitTimes = Convert.ToInt32(dr["WeekHitTimes"]);
            // Extra properties stored in the row's serializer columns are unpacked onto the
            // section.
            photoSection.SetSerializerData(
                CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return photoSection;

        }

        /// <summary>
        /// Unlike the section mapper, LastRepliedDate and StickyDate are converted without a DBNull
        /// check, so the query must return non-null values for them.
        /// </summary>
        public static Photo
            PopulatePhotoFromIDataReader(IDataReader dr)
        {
            Photo photo = new Photo();

            photo.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            photo.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            photo.UserCategoryID = Convert.ToInt32(dr["UserCategoryID"]);
            photo.SiteCategoryID = Convert.ToInt32(dr["SiteCategoryID"]);
            photo.Author = Convert.ToString(dr["Author"]);
            photo.PostDate = Convert.ToDateTime(dr["PostDate"]);
            photo.LastRepliedDate = Convert.ToDateTime(dr["LastRepliedDate"]);
            photo.IsPublic = Convert.ToBoolean(dr["IsPublic"]);
            photo.Password = Convert.ToString(dr["Password"]);
            // The integer column is cast straight to the enum, with no check that the value is a
            // defined member.
            photo.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            photo.IsLocked = Convert.ToBoolean(dr["IsLocked"]);
            photo.IsEssential = Convert.ToBoolean(dr["IsEssential"]);
            photo.SpecialOrder = Convert.ToInt32(dr["SpecialOrder"]);
            photo.StickyDate = Convert.ToDateTime(dr["StickyDate"]);
            photo.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            photo.CommentCount = Convert.ToInt32(dr["CommentCount"]);
            photo.RssViewTimes = Convert.ToInt32(dr["RssViewTimes"]);
            photo.RatingSum = Convert.ToInt32(dr["RatingSum"]);
            photo.TotalRatings = Convert.ToInt32(dr["TotalRatings"]);

            photo.Subject = Convert.ToString(dr["Subject"]);
            photo.Body = Convert.ToString(dr["Body"]);
            photo.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);

            // Attachment details come from the same row as the photo, not from a separate query.
            photo.Attachment = new Attachment();
            photo.Attachment.FileName = Convert.ToString(dr["FileName"]);
            photo.Attachment.ContentType = Convert.ToString(dr["ContentType"]);
            photo.Attachment.ContentSize = Convert.ToInt64(dr["ContentSize"]);
            photo.Attachment.Height = Convert.ToInt32(dr["Height"]);
            photo.Attachment.Width = Convert.ToInt32(dr["Width"]);

            //EnsureAttachmentHasDirectory
            GalleryAttachmentManager.Instance().EnsureAttachmentHasDirectory(photo.Attachment);

            //serializer
            photo.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));

            return photo;
        }

        public static PhotoComment
            PopulatePhotoCommentFromIDataReader(IDataReader reader)
        {
            PhotoComment comment = new PhotoComment();
            comment.PostID = Convert.ToInt32(reader["PostID"]);
            comment.ParentID = Convert.ToInt32(reader["ParentID"]);
            comment.ThreadID = Convert.ToInt32(reader["ThreadID"]);
            comment.OwnerUserID = Convert.ToInt32(reader["OwnerUserID"]);
            comment.UserID = Convert.ToInt32(reader["UserID"]);
            comment.Author = Convert.ToString(reader["Author"]);
            comment.Body = Convert.ToString(reader["Body"]);
            comment.IsApproved = Convert.ToBoolean(reader["IsApproved"]);
            comment.AuditingStatus = (AuditingStatuses)Convert.ToInt32(reader["AuditingStatus"]);
            comment.UserHostAddress = Convert.ToString(reader["UserHostAddress"]);
            comment.PostDate = Convert.ToDateTime(reader["PostDate"]);

            //serializer
            comment.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(reader));
            return comment;
        }

        public static Rating
            PopulateRatingFromIDataReader(IDataReader dr)
        {
            Rating rating = new Rating();
            rating.UserID = Convert.ToInt32(dr["UserID"]);
            // The row's ThreadID column becomes the rating's ItemID.
            rating.ItemID = Convert.ToInt32(dr["ThreadID"]);
            rating.Rate = Convert.ToInt32(dr["Rate"]);
            rating.Author = Convert.ToString(dr["Author"]);
            return rating;
        }

        /// <summary>
        /// MetaKey has the form "DirectoryTypeName:tagNumber", split at the first colon; for
        /// example "A.B:12" gives type "A.B" and tag 12. Rows without a colon are ignored. The
        /// empty catch means a bad tag number, an unresolvable type or a failed conversion skips
        /// that row and does not stop the caller's loop.
        /// </summary>
        public static void PopulateMetadataFromIDataReader(IDataRecord dr, Metadata metadata)
        {
            try
            {
                string metaKey = (string)dr["MetaKey"];
                if (metaKey.IndexOf(":") == -1)
                    return;

                string type = metaKey.Substring(0, metaKey.IndexOf(":"));
                int key = int.Parse(metaKey.Substring(metaKey.IndexOf(":") + 1));

                // The directory type is resolved inside the MiroVel.ImageMetadata assembly;
                // Type.GetType returns null when the name is not found there.
                Type t = Type.GetType(type + ", MiroVel.ImageMetadata");
                Directory dir = metadata.GetDirectory(t);

                // A null value, for example from an empty MetaValue, leaves the tag unset in the
                // directory.
                object val = ReadMetadataValue((string)dr["MetaType"], (string)dr["MetaValue"]);
                if (val != null)
                    dir.SetObject(key, val);
            }
            catch { }
        }

        /// <summary>
        /// Turns a stored type name and text value back into an object. For array types a trailing
        /// comma is trimmed, the text is split, and an array of that length is built. Each element
        /// is converted recursively using the element type name. For example, "System.Int32[]" with
        /// "1,2,3," yields an int[3] holding 1, 2 and 3. Elements that convert to null keep the
        /// array's default.
        /// </summary>
        private static object ReadMetadataValue(string type, string val)
        {
            object obj;

            // Type names containing "JpegComp" return null before any other check, so callers skip
            // those tags.
            if (type.IndexOf("JpegComp") != -1)
                return null;
            if (string.IsNullOrEmpty(val))
                return null;
            if (type.EndsWith("[]"))
            {
                string etype = type.Replace("[]", "");
                if (val.EndsWith(","))
                    val = val.Substring(0, val.Length - 1);
                string[] values = val.Split(',');

                // Type.GetType without an assembly name searches only the calling assembly and
                // mscorlib, so Rational arrays need the library's assembly name appended.
                if (type.EndsWith("Rational[]"))
                    type += ", MiroVel.ImageMetadata";

                Type t = Type.GetType(type);
                // An array type's first constructor takes the length, which is passed as the only
                // argument.
                var arc = t.GetConstructors();
                obj = arc[0].Invoke(new object[] { values.Length });
                for (int i = 0; i < values.Length; i++)
                {
                    object v = ReadMetadataValue(etype, values[i]);
                    if (v != null)
                        ((Array)obj).SetValue(v, i);
                }
            }
            else
            {
                // Rational is rebuilt from its text form through its string constructor.
                if (type.EndsWith("Rational"))
                    obj = new MiroVel.ImageMetadata.Lang.Rational(val);
                else if (type.EndsWith("JpegComponent"))
                {
                    string[] values = val.Split(',');
                    // Expects three comma-separated integers; fewer parts raise an exception,
                    // which the caller's catch absorbs.
                    obj = new MiroVel.ImageMetadata.Jpeg.JpegComponent(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));
                }
                else
                    obj = Convert.ChangeType(val, Type.GetType(type));
            }

            return obj;
        }

        /// <summary>
        /// Returns DBNull.Value when there is nothing to store, so the result can be used directly
        /// as a parameter value; otherwise it returns an XML string. Tags whose names contain
        /// "Unknown" and byte[] values are left out. Each entry's key is written as
        /// "DirectoryFullName:tagNumber", which is the same form PopulateMetadataFromIDataReader
        /// splits.
        /// </summary>
        public static object ConvertMetadataToXML(Metadata metadata)
        {
            if (metadata == null || metadata.GetDirectoryCount() == 0)
                return DBNull.Value;

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xml = new System.Xml.XmlTextWriter(sw);

            xml.WriteStartElement("entries");

            foreach (Directory dir in metadata.DirectoryList)
            {
                System.Collections.IEnumerator tags = dir.GetTagIterator();
                while (tags.MoveNext())
                {
                    Tag tag = (Tag)tags.Current;
                    if (tag.GetTagName().IndexOf("Unknown") >= 0)
                        continue;
                    int type = tag.GetTagType();
                    // The tag's type number serves both to fetch its value and as the number after
                    // the colon in the key.
                    object val = dir.GetObject(type);

                    if (val is byte[])
                        continue;

                    xml.WriteStartElement("entry");
                    xml.WriteAttributeString("key", dir.GetType().FullName + ":" + type);
                    // The value's full runtime type name is stored so ReadMetadataValue can pick
                    // the matching conversion later.
                    xml.WriteAttributeString("type", val.GetType().FullName);
                    xml.WriteAttributeString("value", ConvertMetadataValue(val));
                    xml.WriteEndElement();
                }
            }

            xml.Close();
            string str = sw.ToString();
            // Removes every character reference such as "&#x1;" from the finished text, then
            // strips characters that are not valid in XML.
            str = System.Text.RegularExpressions.Regex.Replace(str, "&#[\\w]+;", string.Empty);
            str = StringUtils.CleanInvalidCharsForXML(str);

            return str;
        }

        /// <summary>
        /// Dates use a fixed "yyyy-MM-dd HH:mm:ss" pattern. Arrays are comma-joined without a
        /// trailing comma, so {1,2,3} gives "1,2,3" and an empty array gives "". Every other value
        /// goes through Convert.ToString.
        /// </summary>
        private static string ConvertMetadataValue(object obj)
        {
            if (obj is DateTime)
                return ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss");
            if (obj is Array)
            {
                Array arr = (Array)obj;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < arr.Length - 1; i++)
                    sb.AppendFormat("{0},", arr.GetValue(i));
                if (arr.Length > 0)
                    sb.Append(arr.GetValue(arr.Length - 1));
                return sb.ToString();
            }
            return Convert.ToString(obj);
        }
    }
}
