/*
 * Stores words as a character trie and answers exact-word membership queries. Add walks down from
 * the root one character at a time, reusing existing children and creating missing ones, then
 * marks the final node as a word end. Contains walks the same path and succeeds only if it reaches
 * a marked node. A separate table records each added word's first character, so ContainsKey can
 * answer quickly without walking the tree. Instances are created only through CreateWordTree.
 */
using System.Collections;

namespace DalroNia.LuceneSearch.Analysis.Thesaurus
{
    public class WordTree
    {
        private TreeNode root = null;
        /// <summary>
        /// Keys are first characters of added words and every value is true; only ContainsKey reads
        /// it.
        /// </summary>
        Hashtable map = new Hashtable();
        private WordTree() 
        {
            root = new TreeNode();          
        }
       
        internal static WordTree CreateWordTree()
        {
            return new WordTree();
        }

        public TreeNode Root
        {
            get
            {
                return root;
            }
        }

        public bool ContainsKey(char character)
        {
            return map.ContainsKey(character);
        }

        public void Add(string word)
        {
            TreeNode current = root;
            char[] chs = word.ToCharArray();
            if (chs.Length > 0)
                map[chs[0]] = true;
            for (int i = 0; i < chs.Length; i++)
            {
                TreeNode node = new TreeNode();
                node.Character = chs[i];
                // Reusing an existing child lets words share prefixes: after "cat", adding "car"
                // reuses the c and a nodes and only appends r.
                if (!current.ContainsChild(node))
                {                    
                    current.AppendChild(node);
                    current = node;
                }
                else
                {
                    current = current.GetChildren(chs[i]);
                }

            }
            current.IsWordEnd = true;
        }

        public bool Contains(string word)
        {
            TreeNode current = root;
            char[] chs = word.ToCharArray();
            for (int i = 0; i < chs.Length; i++)
            {
                TreeNode node = new TreeNode();
                node.Character = chs[i];
                if (!current.ContainsChild(node))
                    return false;
                current = current.GetChildren(chs[i]);

            }
            // A prefix that was never added itself fails here, e.g. "ca" after adding only "cat".
            return current.IsWordEnd;
        }
    }
}
