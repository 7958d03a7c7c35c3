using System.Collections.Generic;

namespace DalroNia.LuceneSearch.Analysis.Thesaurus
{
    /// <summary>
    /// 词库树（WordTree）的节点：一个字符及其后续字符
    /// </summary>
    public class TreeNode
    {
        /// <summary>
        /// Keyed by character, so each character occurs at most once among a node's children.
        /// </summary>
        private readonly Dictionary<char, TreeNode> children = new Dictionary<char, TreeNode>();

        /// <summary>
        /// 节点的字符
        /// </summary>
        public char Character { get; set; }

        /// <summary>
        /// 是否为一个词的结尾
        /// </summary>
        public bool IsWordEnd { get; set; }

        /// <summary>
        /// 是否已有与该节点字符相同的子节点
        /// </summary>
        public bool ContainsChild(TreeNode node)
        {
            return children.ContainsKey(node.Character);
        }

        /// <summary>
        /// 加入子节点
        /// </summary>
        public void AppendChild(TreeNode node)
        {
            // Overwrites any existing child with the same character and drops its subtree, so
            // callers check ContainsChild first.
            children[node.Character] = node;
        }

        /// <summary>
        /// 取得字符为 character 的子节点，没有时返回 null
        /// </summary>
        public TreeNode GetChildren(char character)
        {
            TreeNode node;
            return children.TryGetValue(character, out node) ? node : null;
        }
    }
}
