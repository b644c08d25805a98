/*
 * Adds small LINQ-style helpers: running an action per item, finding a position, converting
 * between a Dictionary and a list of its pairs, sorting a dictionary, and building JSON-like debug
 * strings. Sort is built on ToList and ToDict. It copies the pairs out, sorts the list, and
 * rebuilds a dictionary whose insertion order is the sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TallaVio.AUSTIN.ExtensionMethod
{
    public static class CSLinq
    {
        /// <summary>
        /// For a List&lt;T&gt; receiver, C# picks List's own ForEach instance method over this one;
        /// other enumerables, such as a Dictionary, come here.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Returns the zero-based position of the first match, or -1 when none matches; for {5, 7,
        /// 9} with x &gt; 6 it returns 1.
        /// </summary>
        public static int FindIndex<T>(
            this IEnumerable<T> items,
            Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T item in items)
            {
                if (predicate(item)) return i;
                ++i;
            }
            return -1;
        }

        public static List<KeyValuePair<TKey, TValue>> ToList<TKey, TValue>(
            this Dictionary<TKey, TValue> items)
        {
            var list = new List<KeyValuePair<TKey, TValue>>();
            foreach (var item in items)
            {
                list.Add(item);
            }
            return list;
        }

        public static Dictionary<TKey, TValue> ToDict<TKey, TValue>(
            this List<KeyValuePair<TKey, TValue>> items)
        {
            var dict = new Dictionary<TKey, TValue>();
            foreach (var item in items)
            {
                // Dictionary.Add throws on a repeated key, so a list that holds duplicate keys
                // fails here.
                dict.Add(item.Key, item.Value);
            }
            return dict;
        }

        public static Dictionary<TKey, TValue> Sort<TKey, TValue>(
            this Dictionary<TKey, TValue> items,
            Func<KeyValuePair<TKey, TValue>, KeyValuePair<TKey, TValue>, int> predicate)
        {
            var beforeData = items.ToList<TKey, TValue>();
            // List.Sort is not stable, so pairs that the predicate calls equal may come out in any
            // order.
            beforeData.Sort((x, y) =>
            {
                return predicate(x, y);
            });
            return beforeData.ToDict<TKey, TValue>();
        }

        public static string ToStringDict<K, V>(
            this Dictionary<K, V> _base,
            V defaultValue,
            Func<V, string> toStringCallback = null)
        {
            if (toStringCallback == null)
            {
                toStringCallback = (v) =>
                {
                    return v.ToString();
                };
            }
            string buff = "{";
            foreach (var k in _base.Keys)
            {
                // Keys are quoted and values are not, and every entry keeps a trailing comma:
                // {a:1, b:null} with default 0 gives {"a":1,"b":0,}.
                buff += "\"" + k + "\":" + ((_base[k] != null) ? toStringCallback(_base[k]) : ("" + defaultValue)) + ",";
            }
            buff += "}";
            return buff;
        }

        public static string ToStringList<T>(
            this List<T> _base,
            T defaultValue,
            Func<T, string> toStringCallback = null)
        {
            if (toStringCallback == null)
            {
                toStringCallback = (v) =>
                {
                    return v.ToString();
                };
            }
            string buff = "[";
            foreach (T item in _base)
            {
                buff += ((item != null) ? toStringCallback(item) : ("" + defaultValue)) + ",";
            }
            buff += "]";
            return buff;
        }
    }
}
