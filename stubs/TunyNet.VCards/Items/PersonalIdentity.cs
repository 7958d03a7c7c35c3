// Stand-in for TunyNet.VCards (not served): see Contact.cs.
using System;
using System.Collections.Generic;

namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 个人标识：显示名称、昵称、生日
    /// </summary>
    public class PersonalIdentity
    {
        private readonly List<string> nicknames = new List<string>();

        public string FormattedName { get; set; }

        public DateTime BirthDate { get; set; }

        public int NicknameCount
        {
            get { return nicknames.Count; }
        }

        public string GetNickname(int index)
        {
            return nicknames[index];
        }

        public void AddNickname(string nickname)
        {
            nicknames.Add(nickname);
        }

        public void RemoveAllNicknames()
        {
            nicknames.Clear();
        }
    }
}
