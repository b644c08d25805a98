/*
 * Normalizes and compares asset path strings, and offers small string helpers. ToDiscrimination
 * makes the shared key: backslashes become slashes, ".prefab" is removed, the text is lowercased
 * and trailing slashes are trimmed. The isSameDiscrimination overloads compare through that key,
 * and combineToDiscrimination builds one from two parts.
 */
using UnityEngine;
using System.IO;

using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.ExtensionMethod
{
    public static class CSString
    {
        public static string ToDiscrimination(this string name)
        {
            // The extension is removed before lowercasing, so "UI/Btn.prefab/" becomes "ui/btn"
            // while "Btn.PREFAB" becomes "btn.prefab".
            return name.Replace("\\", "/").Replace(".prefab", string.Empty).ToLower().TrimEnd(new[] { '/' });
        }
        public static bool isSameDiscrimination(this string a, string b)
        {
            return a.ToDiscrimination() == b.ToDiscrimination();
        }
        public static bool isSameDiscrimination(this string a, UnityEngine.Object b)
        {
            // Unity's overloaded == also treats a destroyed object as null here.
            if (b == null)
            {
                cDebug.LogWarning(a + ".IsSameDiscrimination( null ) : UnityEngine.Object is Null!");
                return false;
            }
            return a.ToDiscrimination() == b.name.ToDiscrimination();
        }

        public static string combineToDiscrimination(this string a, string b)
        {
            return Path.Combine(a, b).ToDiscrimination();
        }

        public static string replaceFirst(this string text, string search, string replace)
        {
            // IndexOf(string) compares culture-sensitively; replaceFirst("a.b.c", ".", "/") gives
            // "a/b.c".
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
        public static bool isNumChar(
            this string dataname,
            int index)
        {
            if (string.IsNullOrEmpty(dataname))
            {
                return false;
            }
            if (index < 0 || dataname.Length <= index)
            {
                return false;
            }
            if (dataname[index] >= '0' && dataname[index] <= '9')
            {
                return true;
            }
            return false;
        }

        public static string replaceYen(this string str)
        {
            // Two backslashes in a row are turned into one slash first, then every remaining
            // single backslash also becomes a slash.
            return str.Replace("\\\\", "/").Replace('\\', '/');
        }

        public static string withoutExtensionPath(this string path)
        {
            return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)).replaceYen();
        }
    }
}
