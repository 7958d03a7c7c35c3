/*
 * Builds cache key strings from a prefix and name/value pairs. The list overload expands every
 * combination of the given values and formats each one through the dictionary overload.
 */
using System.Collections.Generic;
using System.Text;

namespace DalroNia.Caching
{
    /// <summary>
    /// 缓存键生成器：由前缀和参数名/值组成缓存键
    /// </summary>
    public static class CacheKeyGenerator
    {
        /// <summary>
        /// 生成一个缓存键：前缀::名1:值1-名2:值2...
        /// </summary>
        public static string Generate(string prefix, Dictionary<string, string> parameters)
        {
            // For example, prefix "p" with A=1 and B=x gives "p::A:1-B:x". Parts follow the
            // dictionary's enumeration order, and an empty dictionary gives "p::".
            StringBuilder key = new StringBuilder(prefix).Append("::");
            bool first = true;
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                if (!first)
                    key.Append("-");
                key.Append(pair.Key).Append(":").Append(pair.Value);
                first = false;
            }
            return key.ToString();
        }

        /// <summary>
        /// 生成各参数所有取值组合的缓存键
        /// </summary>
        public static List<string> Generate(string prefix, params KeyValuePair<string, List<string>>[] parameters)
        {
            // Seeding with one empty combination lets the first parameter multiply from one.
            // A:[1,2] with B:[x] yields "p::A:1-B:x" and "p::A:2-B:x". Any parameter with an empty
            // value list leaves no combinations and so no keys. Passing no parameters yields the
            // single key "p::".
            List<Dictionary<string, string>> combinations = new List<Dictionary<string, string>> { new Dictionary<string, string>() };
            foreach (KeyValuePair<string, List<string>> parameter in parameters)
            {
                List<Dictionary<string, string>> next = new List<Dictionary<string, string>>();
                foreach (Dictionary<string, string> combination in combinations)
                {
                    foreach (string value in parameter.Value)
                    {
                        Dictionary<string, string> item = new Dictionary<string, string>(combination);
                        item[parameter.Key] = value;
                        next.Add(item);
                    }
                }
                combinations = next;
            }

            List<string> keys = new List<string>();
            foreach (Dictionary<string, string> combination in combinations)
                keys.Add(Generate(prefix, combination));
            return keys;
        }
    }
}
