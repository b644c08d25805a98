/*
 * Converts values from a parsed JSON tree, where arrays are List<object> and objects are
 * Dictionary<string, object>. It produces typed arrays and string dictionaries, and escapes commas
 * inside string values. castJsonToStringArrayFromList is the shared core of the string, byte and
 * bool array readers. The dictionary readers skip keys that begin with "//", and
 * castJsonToDictArrayValue reuses the string array reader for its values. toEscapeJSON and
 * toUnEscapeJSON apply the same pattern in opposite directions.
 */
using UnityEngine;
using System.Collections.Generic;

using TallaVio.AUSTIN.Network;

namespace TallaVio.AUSTIN.ExtensionMethod.MiniJSON
{
    public static class CSObject
    {
        public static T[] castJsonToStringArrayFromList<T>(
            this object _base,
            System.Func<object, T> convertCallback,
            System.Func<T, bool> checkCallback)
        {
            // _base must be a List<object>; any other type leaves list null, and the ForEach call
            // below throws.
            var list = _base as List<object>;
            var result = new List<T>();
            int index = 0;
            list.ForEach(x =>
            {
                var insertValue = convertCallback(x);
                // checkCallback returning true drops the converted item, so it acts as a filter
                // for entries to skip.
                if (checkCallback(insertValue) == false)
                {
                    result.Add(insertValue);
                    ++index;
                }
            });
            return result.ToArray();
        }

        public static string[] castJsonToStringArrayFromListString(
            this object _base)
        {
            return _base.castJsonToStringArrayFromList<string>(
                System.Convert.ToString,
                (st) =>
                {
                    return st.StartsWith("//");
                });
        }

        public static byte[] castJsonToStringArrayFromListByte(
            this object _base)
        {
            // Convert.ToByte throws for numbers outside 0 to 255 and for non-numeric text, which
            // ends the whole conversion.
            return _base.castJsonToStringArrayFromList<byte>(
                System.Convert.ToByte,
                (st) =>
                {
                    return false;
                });
        }

        public static bool[] castJsonToStringArrayFromListBool(
            this object _base)
        {
            return _base.castJsonToStringArrayFromList<bool>(
                System.Convert.ToBoolean,
                (st) =>
                {
                    return false;
                });
        }
        
        public static Dictionary<string, string> castJsonToDict(
            this object _base,
            System.Action<string, object> noStringCallback = null)
        {
            var jsonObj = _base as Dictionary<string, object>;
            var result = new Dictionary<string, string>();
            int index = 0;
            // Dictionary has no ForEach method, so this calls CSLinq.ForEach from the enclosing
            // namespace.
            jsonObj.ForEach(kp =>
            {
                if (!kp.Key.StartsWith("//"))
                {
                    // A null value fails this test and goes to noStringCallback, as numbers, lists
                    // and nested objects do; without a callback those entries are dropped.
                    if (kp.Value is string)
                    {
                        var val = System.Convert.ToString(kp.Value);
                        if (!val.StartsWith("//"))
                        {
                            result.Add(kp.Key, val);
                            ++index;
                        }
                    }
                    else if (noStringCallback != null)
                    {
                        noStringCallback(kp.Key, kp.Value);
                    }
                }
            });
            return result;
        }

        public static Dictionary<string, string[]> castJsonToDictArrayValue(
            this object _base)
        {
            var jsonObj = _base as Dictionary<string, object>;
            var result = new Dictionary<string, string[]>();
            int index = 0;
            jsonObj.ForEach(kp =>
            {
                if (!kp.Key.StartsWith("//"))
                {
                    // A parsed JSON array is a List<object>, read as the string arrays above are
                    // (entries beginning with "//" skipped); a string[] is taken as it is.
                    var stArray = kp.Value as string[] ?? kp.Value.castJsonToStringArrayFromListString();
                    result.Add(kp.Key, stArray);
                    ++index;
                }
            });
            return result;
        }

        public static string toEscapeJSON(this string path)
        {
            // Matches a colon, an opening quote and text up to a comma, followed by more text and
            // a closing quote. The greedy first group means only the last comma of each value is
            // replaced, so :"x,y,z" becomes :"x,y&#44;z".
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"(:\""[^""]*),([^""]*\"")");

            if (rgx.IsMatch(path))
            {
                return rgx.Replace(path, "$1&#44;$2");
            }

            return path;
        }

        public static string toUnEscapeJSON(this string path)
        {
            // Mirrors toEscapeJSON, turning one &#44; per value back into a comma.
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"(:\""[^""]*)&#44;([^""]*\"")");

            if (rgx.IsMatch(path))
            {
                return rgx.Replace(path, "$1,$2");
            }

            return path;
        }
    }
}
