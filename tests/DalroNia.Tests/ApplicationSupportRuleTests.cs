using System.Collections.Generic;
using System.Linq;
using DalroNia.Application;
using DalroNia.Club;
using DalroNia.Common;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// Rules the applications' screens rest on: the site category tree (move, merge raising BeforeSiteCategoryMerge,
    /// delete with the subtree), recommending an item to a club and listing it back, and a rating raising Rate.
    /// </summary>
    [Collection("Site")]
    public class ApplicationSupportRuleTests
    {
        public ApplicationSupportRuleTests(InstalledSite site)
        {
            InProcessSite.Enter();
        }

        [Fact]
        public void SiteCategories_MoveAndMerge_KeepTheTreeAndDepths_MergeRaisesTheEvent_DeleteTakesTheSubtree()
        {
            ClubDomainTests.Sql("delete from pribenix_SiteCategories where ApplicationID = 9001");
            SiteCategories tree = SiteCategories.Instance(9001);
            SiteCategory a = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A" });
            SiteCategory a1 = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A1", ParentID = a.CategoryID });
            SiteCategory a1x = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "A1x", ParentID = a1.CategoryID });
            SiteCategory b = tree.Create(new SiteCategory { ApplicationID = 9001, CategoryName = "B" });

            tree.Move(a1.CategoryID, b.CategoryID);
            Assert.Equal(b.CategoryID, tree.Get(a1.CategoryID).ParentID);
            Assert.Equal(2, tree.Get(a1x.CategoryID).Depth);
            Assert.Equal(new[] { "A1", "A1x" }, tree.GetAllChilds(b.CategoryID).Select(c => c.CategoryName));
            Assert.Empty(tree.GetAllChilds(a.CategoryID));

            tree.Move(a1.CategoryID, 0);
            Assert.Equal(0, tree.Get(a1.CategoryID).Depth);
            Assert.Equal(1, tree.Get(a1x.CategoryID).Depth);

            var merged = new List<string>();
            SiteCategoryMoveOrMergeEventHandler handler = (from, to) => merged.Add(from.CategoryName + ">" + to.CategoryName);
            ServiceEventManager.Instance().BeforeSiteCategoryMerge += handler;
            try
            {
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

            tree.Delete(b.CategoryID);
            Assert.Equal(new[] { "A" }, tree.GetAll().Select(c => c.CategoryName));
        }

        [Fact]
        public void ClubCommend_ItemRecommendedToAClub_IsListedBack_AndGoesWithItsItem()
        {
            var states = new List<ObjectState>();
            ClubApplicationCommendEventHandler handler = (commend, e) => states.Add(e.State);
            ClubEventManager.Instance().AfterApplicationCommend += handler;
            try
            {
                var manager = new TestCommendManager();
                var query = new ClubApplicationCommendQuery { ClubID = 3 };
                Assert.Empty(manager.GetCommendedThreads(query, true).Records);

                manager.OperateThreadToClub(new ClubApplicationCommend { ClubID = 3, ThreadID = 50, CommenderUserID = 7, Subject = "item 50" }, DataProviderAction.Create);
                manager.OperateThreadToClub(new ClubApplicationCommend { ClubID = 4, ThreadID = 50, CommenderUserID = 7, Subject = "item 50" }, DataProviderAction.Create);
                Assert.Equal(new[] { "item 50" }, manager.GetCommendedThreads(new ClubApplicationCommendQuery { ClubID = 3 }, true).Records.Select(c => c.Subject));

                manager.DeleteCommendItemsByItemID(50, 7);
                Assert.Empty(manager.GetCommendedThreads(new ClubApplicationCommendQuery { ClubID = 3 }, true).Records);
                Assert.Equal(new[] { (int)ObjectState.Create, (int)ObjectState.Create, (int)ObjectState.Delete, (int)ObjectState.Delete }, states.Select(st => (int)st));
            }
            finally
            {
                ClubEventManager.Instance().AfterApplicationCommend -= handler;
            }
        }

        [Fact]
        public void Rate_ReachesTheServiceModules_WithTheApplication()
        {
            var received = new List<string>();
            RateEventHandler handler = (rating, e) => received.Add(rating.ItemID + ":" + rating.Rate + ":" + e.ApplicationID + ":" + e.State);
            ServiceEventManager.Instance().Rate += handler;
            try
            {
                ApplicationSupportEvents.Rate(new Rating { UserID = 1, ItemID = 12, Rate = 4 }, 9003);
            }
            finally
            {
                ServiceEventManager.Instance().Rate -= handler;
            }
            Assert.Equal(new[] { "12:4:9003:Update" }, received);
        }

        /// <summary>A club recommendation manager of a test application, keeping its recommendations in memory.</summary>
        private class TestCommendManager : ClubApplicationCommendManager
        {
            private readonly MemoryCommendDataProvider provider = new MemoryCommendDataProvider();

            public override ClubCommendDataProvider DataProvider { get { return provider; } }

            public override int ApplicationID { get { return 9002; } }

            public override string CacheKeyPrefix { get { return "TestCommends"; } }
        }

        private class MemoryCommendDataProvider : ClubCommendDataProvider
        {
            private readonly List<ClubApplicationCommend> commends = new List<ClubApplicationCommend>();

            public override void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
            {
                if (action == DataProviderAction.Create)
                {
                    entity.CommendID = commends.Count + 1;
                    commends.Add(entity);
                }
                else if (action == DataProviderAction.Delete)
                    DeleteApplicationThreadToClub(entity.CommendID);
            }

            public override void DeleteApplicationThreadToClub(int commendID)
            {
                commends.RemoveAll(c => c.CommendID == commendID);
            }

            public override ClubApplicationCommend GetApplicationCommend(int commendID)
            {
                return commends.FirstOrDefault(c => c.CommendID == commendID);
            }

            public override PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query)
            {
                return new PagingDataSet<ClubApplicationCommend>(commends.Where(c => (query.ClubID <= 0 || c.ClubID == query.ClubID)
                    && (query.ThreadID <= 0 || c.ThreadID == query.ThreadID) && (query.CommenderUserID <= 0 || c.CommenderUserID == query.CommenderUserID)));
            }
        }
    }
}
