/*
 * Calls the applications' support managers in process against the installed site's database. The
 * managers cover the site category tree, club commends, points for a recommended club, guestbook
 * posts with their notices, and photo ratings. Rows are set up and checked with raw SQL through
 * ClubDomainTests.Sql. Events are observed by handlers added to singleton event managers and
 * removed in finally blocks, so that a failing step leaves no handler behind for later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalroNia.Application;
using DalroNia.Club;
using DalroNia.Common;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// Rules the applications' screens rest on: the site category tree (move, merge raising BeforeSiteCategoryMerge,
    /// delete with the subtree), recommending an item to clubs and listing it back, and a rating summed and raising Rate.
    /// </summary>
    [Collection("Site")]
    public class ApplicationSupportRuleTests
    {
        public ApplicationSupportRuleTests(InstalledSite site)
        {
            // xUnit builds a new instance for each test, so this runs before every test here; the
            // managers below are then called directly rather than over HTTP.
            InProcessSite.Enter();
        }

        [Fact]
        public void SiteCategories_MoveAndMerge_KeepTheTreeAndDepths_MergeRaisesTheEvent_DeleteTakesTheSubtree()
        {
            // Clears application 9001's categories first, so the tree holds only what this test
            // creates.
            ClubDomainTests.Sql("delete from pribenix_SiteCategories where ApplicationID = 9001");
            SiteCategories tree = SiteCategories.Instance(9001);
            // The tree starts as A > A1 > A1x, with B as a second root. Depth counts from 0 at a
            // root.
            SiteCategory a = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A" });
            SiteCategory a1 = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A1", ParentID = a.CategoryID });
            SiteCategory a1x = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A1x", ParentID = a1.CategoryID });
            SiteCategory b = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "B" });

            // Moving A1 under B carries its subtree along. A1x's depth becomes 2 (B 0, A1 1, A1x
            // 2), GetAllChilds(B) lists A1 then A1x, and A is left with no descendants.
            tree.Move(a1.CategoryID, b.CategoryID);
            Assert.Equal(b.CategoryID, tree.Get(a1.CategoryID).ParentID);
            Assert.Equal(2, tree.Get(a1x.CategoryID).Depth);
            Assert.Equal(new[] { "A1", "A1x" }, tree.GetAllChilds(b.CategoryID).Select(c => c.CategoryName));
            Assert.Empty(tree.GetAllChilds(a.CategoryID));

            // Moving to parent 0 makes A1 a root, so A1 has depth 0 and A1x has depth 1.
            tree.Move(a1.CategoryID, 0);
            Assert.Equal(0, tree.Get(a1.CategoryID).Depth);
            Assert.Equal(1, tree.Get(a1x.CategoryID).Depth);

            var merged = new List<string>();
            // Records each merge as "from>to" by category name.
            SiteCategoryMoveOrMergeEventHandler handler = (from, to) => merged.Add(from.CategoryName + ">" + to.CategoryName);
            ServiceEventManager.Instance().BeforeSiteCategoryMerge += handler;
            try
            {
                // Merging A1 into B raises the event once with A1 and B. It deletes A1 and
                // re-parents A1x to B at depth 1, leaving only A and B as roots.
                tree.Merge(a1.CategoryID, b.CategoryID);
            }
            finally
            {
                ServiceEventManager.Instance().BeforeSiteCategoryMerge -= handler;
            }
            Assert.Equal(new[] { "A1>B" }, merged);
            Assert.Null(tree.Get(a1.CategoryID));
            Assert.Equal(b.CategoryID, tree.Get(a1x.CategoryID).ParentID);
            Assert.Equal(1, tree.Get(a1x.CategoryID).Depth);
            Assert.Equal(new[] { "A", "B" }, tree.GetRoots().Select(c => c.CategoryName).OrderBy(n => n));

            // The rename goes straight to the table. Get with false still returns the old name
            // "A", while Get with true reads the changed row.
            ClubDomainTests.Sql("update pribenix_SiteCategories set CategoryName = 'A renamed' where CategoryID = " + a.CategoryID);
            Assert.Equal("A", tree.Get(a.CategoryID, false).CategoryName);
            Assert.Equal("A renamed", tree.Get(a.CategoryID, true).CategoryName);

            // Deleting B removes A1x with it, so only the renamed A remains.
            tree.Delete(b.CategoryID);
            Assert.Equal(new[] { "A renamed" }, tree.GetAll().Select(c => c.CategoryName));
        }

        [Fact]
        public void ClubCommend_ItemRecommendedToClubs_IsListedBackInEachClub_AndRaisesTheEvent()
        {
            ClubDomainTests.Sql("insert ignore into pribenix_Clubs (ClubName, DomainName) values ('Commend Club', 'commendclub'), ('Other Club', 'otherclub')");
            // Club IDs are looked up by DomainName rather than assumed.
            int clubID = (int)ClubDomainTests.Sql("select ClubID from pribenix_Clubs where DomainName = 'commendclub'");
            int otherClubID = (int)ClubDomainTests.Sql("select ClubID from pribenix_Clubs where DomainName = 'otherclub'");
            ClubDomainTests.Sql("insert into pribenix_Photos (OwnerUserID, Subject) values (1, 'recommended photo')");
            // max(ThreadID) picks the newest photo with this subject, in case other rows share it.
            int photoID = (int)ClubDomainTests.Sql("select max(ThreadID) from pribenix_Photos where Subject = 'recommended photo'");
            var states = new List<int>();
            // Records the state carried by each commend event.
            ClubApplicationCommendEventHandler handler = (commend, e) => states.Add((int)e.State);
            ClubEventManager.Instance().AfterApplicationCommend += handler;
            try
            {
                DalroNia.Gallery.PhotoClubCommendManager manager = DalroNia.Gallery.PhotoClubCommendManager.Instance();
                Assert.Empty(manager.GetCommendedThreads(new ClubApplicationCommendQuery { ClubID = clubID }, true).Records);

                // The same photo is commended to both clubs with Create. Each call raises
                // AfterApplicationCommend once, which gives the two Create states asserted at the
                // end.
                foreach (int club in new[] { clubID, otherClubID })
                    manager.OperateThreadToClub(new ClubApplicationCommend { ClubID = club, ThreadID = photoID, CommenderUserID = 1, Commender = "admin", Subject = "recommended photo" }, DataProviderAction.Create);
                // Each club lists the commended item back: this club by subject, the other club by
                // thread ID.
                Assert.Equal(new[] { "recommended photo" }, manager.GetCommendedThreads(new ClubApplicationCommendQuery { ClubID = clubID }, true).Records.Select(c => c.Subject));

                Assert.Equal(new[] { photoID }, manager.GetCommendedThreads(new ClubApplicationCommendQuery { ClubID = otherClubID }, true).Records.Select(c => c.ThreadID));
            }
            finally
            {
                ClubEventManager.Instance().AfterApplicationCommend -= handler;
            }
            Assert.Equal(new[] { (int)ObjectState.Create, (int)ObjectState.Create }, states);
        }

        [Fact]
        public void RecommendedClub_EarnsItsAuthorThePoints()
        {
            ClubDomainTests.Sql("insert ignore into pribenix_Users (UserName, DisplayName) values ('clubauthor', 'Club Author')");
            int authorID = (int)ClubDomainTests.Sql("select UserID from pribenix_Users where UserName = 'clubauthor'");
            GlobalEventManager manager = GlobalEventManager.Instance();
            SiteSettings settings = SiteSettingsManager.GetSiteSettingsForAdmin();
            // Points are switched on in the saved site settings only for this test, and switched
            // off again in finally.
            settings.EnablePoints = true;
            SiteSettingsManager.Save(settings);
            try
            {
                // Init registers the module's handler on the GlobalEventManager singleton. The
                // test then reads the private Events list and the static
                // EventKey_RecommendedItemChange key by reflection. It calls the registered
                // delegate directly with a club item authored by authorID and a Create state.
                new DalroNia.Club.Modules.DisposePointForReCommendedClub().Init(manager, null);
                var events = (System.ComponentModel.EventHandlerList)typeof(GlobalEventManager).GetField("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                object key = typeof(GlobalEventManager).GetField("EventKey_RecommendedItemChange", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ((RecommendedItemEventHandler)events[key])(new RecommendedItem { ItemName = "推荐的群组", AuthorUserID = authorID },
                    new GlobalEventArgs(ObjectState.Create, DalroNia.Configuration.ApplicationIDs.Instance().Club()));
            }
            finally
            {
                settings.EnablePoints = false;
                SiteSettingsManager.Save(settings);
            }
            // Only checks that at least one points record exists for the author, not how many
            // points were given.
            Assert.NotEqual(0L, System.Convert.ToInt64(ClubDomainTests.Sql("select count(*) from pribenix_UserPointRecords where UserID = " + authorID)));
        }

        [Fact]
        public void GuestbookPosts_AreListedWithTheirReplies_AndNotifyTheOwnerAndTheRepliedAuthor()
        {
            ClubDomainTests.Sql("insert ignore into pribenix_Users (UserName, DisplayName) values ('gbvisitor', 'GB Visitor')");
            int visitorID = (int)ClubDomainTests.Sql("select UserID from pribenix_Users where UserName = 'gbvisitor'");
            // The owner is the admin user, whose user ID also serves as the guestbook ID.
            int ownerID = (int)ClubDomainTests.Sql("select UserID from pribenix_Users where UserName = 'admin'");
            UserGuestbookManager manager = UserGuestbookManager.Instance();
            Assert.Empty(manager.GetGuestbookPosts(new GuestbookPostQuery { GuestBookID = ownerID }).Records);

            var post = new GuestbookPost { GuestbookID = ownerID, UserID = visitorID, Author = "GB Visitor", Subject = "hello", Body = "hello owner" };
            manager.Create(post);
            // The reply's ParentID comes from post.PostID, which manager.Create must have filled
            // in on the first post.
            manager.Create(new GuestbookPost { GuestbookID = ownerID, UserID = ownerID, Author = "admin", ParentID = post.PostID, Subject = "re", Body = "hello visitor" });

            // In ascending order, the post comes before its reply.
            IList<GuestbookPost> posts = manager.GetGuestbookPosts(new GuestbookPostQuery { GuestBookID = ownerID, SortOrder = SortOrder.Ascending }).Records;
            Assert.Equal(new[] { "hello owner", "hello visitor" }, posts.Select(p => p.Body));
            Assert.Equal(1, posts[1].Depth);
            // The reply's ParentIDList is a comma followed by the parent ID padded to ten digits.
            // For example, parent 42 gives ",0000000042".
            Assert.Equal("," + post.PostID.ToString().PadLeft(10, '0'), posts[1].ParentIDList);
            Assert.Equal(2, manager.GetGuestbook(ownerID, false).PostCount);
            // Exactly one notice each: the owner's for the visitor's post and the visitor's for
            // the owner's reply. The owner's own reply adds no second notice for the owner.
            Assert.Equal(1, (int)ClubDomainTests.Sql("select count(*) from pribenix_NoticeRecords where NoticeItemKey = 'NewGuestBookPost' and UserID = " + ownerID));
            Assert.Equal(1, (int)ClubDomainTests.Sql("select count(*) from pribenix_NoticeRecords where NoticeItemKey = 'NewGuestBookPost' and UserID = " + visitorID));
        }

        [Fact]
        public void Rating_IsSummedOncePerUser_AndRaisesRateForItsApplication()
        {
            ClubDomainTests.Sql("insert into pribenix_Photos (OwnerUserID, Subject) values (1, 'rated photo')");
            int photoID = (int)ClubDomainTests.Sql("select max(ThreadID) from pribenix_Photos where Subject = 'rated photo'");
            var received = new List<string>();
            // Records each event as itemID:rate:applicationID.
            RateEventHandler handler = (rating, e) => received.Add(rating.ItemID + ":" + rating.Rate + ":" + e.ApplicationID);
            ServiceEventManager.Instance().Rate += handler;
            try
            {
                // User 1 rates 4, then user 2 rates 2 and afterwards 5.
                DalroNia.Gallery.Photos.Rate(new Rating { UserID = 1, Author = "admin", ItemID = photoID, Rate = 4 });
                DalroNia.Gallery.Photos.Rate(new Rating { UserID = 2, Author = "carol", ItemID = photoID, Rate = 2 });
                DalroNia.Gallery.Photos.Rate(new Rating { UserID = 2, Author = "carol", ItemID = photoID, Rate = 5 });
            }
            finally
            {
                ServiceEventManager.Instance().Rate -= handler;
            }
            // RatingSum is 6 (4 + 2) and TotalRatings is 2, so user 2's later rating of 5 is not
            // added.
            Assert.Equal(6, (int)ClubDomainTests.Sql("select RatingSum from pribenix_Photos where ThreadID = " + photoID));
            Assert.Equal(2, (int)ClubDomainTests.Sql("select TotalRatings from pribenix_Photos where ThreadID = " + photoID));
            int gallery = DalroNia.Gallery.ApplicationIDsExtensions.Gallery(DalroNia.Configuration.ApplicationIDs.Instance());
            // Both counted ratings raise Rate with the Gallery application ID. Only the first two
            // events are compared, so whether the repeated rating also raises Rate is not
            // asserted.
            Assert.Equal(new[] { photoID + ":4:" + gallery, photoID + ":2:" + gallery }, received.Take(2));
        }
    }
}
