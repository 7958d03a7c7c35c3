/*
 * Builds three members in memory, indexes them through PersonUserIndexServer and adds friend rows
 * with SQL. It then searches from alice's side by name, by age window and by friend distance. The
 * index directory is removed first, so only these members can match. The test ends by updating one
 * entry and deleting another to check that the index follows. Find sorts the IDs so the assertions
 * do not depend on result order.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.LuceneSearch;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>Member search (PersonUserIndexServer) with the friends circle (Friends, pribenix_Friends rows made with SQL).</summary>
    [Collection("Site")]
    public class PersonUserSearchTests
    {
        public PersonUserSearchTests(InstalledSite site)
        {
            InProcessSite.Enter();
        }

        [Fact]
        public void Members_AreFoundByName_Age_AndFriendsCircle_AfterInsertUpdateDelete()
        {
            // Starting from an empty index keeps members indexed by earlier runs out of the
            // results.
            if (System.IO.Directory.Exists(SearchConfiguration.Instance().PersonUserIndexDirectory))
                System.IO.Directory.Delete(SearchConfiguration.Instance().PersonUserIndexDirectory, true);
            PersonUser alice = Member(901, "alice", "张三", 1990), bob = Member(902, "Bob", "李四", 1960), carol = Member(903, "carol", "王五", 2000);
            Assert.True(PersonUserIndexServer.Insert(new[] { alice, bob, carol }));
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                // Old rows for 901 and 902 are removed first so a rerun does not duplicate them.
                // After the insert, 901 and 902 are friends both ways and 902 also lists 903.
                new SqlCommand("delete from pribenix_Friends where UserID in (901, 902); insert into pribenix_Friends (UserID, FriendUserID) values (901, 902), (902, 903), (902, 901)", connection).ExecuteNonQuery();
            }

            Assert.Equal(new[] { 901 }, Find(alice, new PersonUserFullTextQuery { NameKeyword = "张三" }));
            Assert.Equal(new[] { 901 }, Find(alice, new PersonUserFullTextQuery { NameKeyword = "ali" }));
            Assert.Equal(new[] { 902 }, Find(alice, new PersonUserFullTextQuery { NameKeyword = "Bob" }));
            // Alice is born in 1990, so her age falls in the ±5 window. Bob (1960) and carol
            // (2000) stay outside it in any year.
            int age = DateTime.Now.Year - 1990;
            Assert.Equal(new[] { 901 }, Find(alice, new PersonUserFullTextQuery { MinAge = age - 5, MaxAge = age + 5 }));
            // SearchRange 1 is expected to give alice's direct friends (902); SearchRange 2 adds
            // friends of friends (903).
            Assert.Equal(new[] { 902 }, Find(alice, new PersonUserFullTextQuery { SearchRange = 1 }));
            Assert.Equal(new[] { 902, 903 }, Find(alice, new PersonUserFullTextQuery { SearchRange = 2 }));

            alice.CommonName = "张三丰";
            Assert.True(PersonUserIndexServer.Update(new[] { alice }));
            Assert.Equal(new[] { 901 }, Find(alice, new PersonUserFullTextQuery { NameKeyword = "张三丰" }));
            // After 903 is deleted, the two-step search must return only 902.
            Assert.True(PersonUserIndexServer.Delete(new[] { 903 }));
            Assert.Equal(new[] { 902 }, Find(alice, new PersonUserFullTextQuery { SearchRange = 2 }));
        }

        private static int[] Find(PersonUser currentUser, PersonUserFullTextQuery query)
        {
            return PersonUserIndexServer.Search(currentUser, query).Records.Select(u => u.UserID).OrderBy(id => id).ToArray();
        }

        private static PersonUser Member(int userID, string userName, string commonName, int birthYear)
        {
            // Every writable string property is set to empty first so that none stays null; the
            // name fields are set afterwards.
            var user = new PersonUser { UserID = userID, Birthday = new DateTime(birthYear, 6, 1) };
            foreach (var property in typeof(PersonUser).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
                property.SetValue(user, string.Empty);
            user.UserName = userName;
            user.CommonName = commonName;
            return user;
        }
    }
}
