/*
 * Turns an object array into text: a bracketed list after the array's type name, a comma-joined
 * line, or an array of per-element strings. The first two call ToString on each element and end
 * every element with a comma, while ToArrayString goes through Convert.ToString.
 */
using UnityEngine;

namespace TallaVio.AUSTIN.ExtensionMethod
{
    public static class CSObject
    {
        public static string ToStringArray(this object[] _base)
        {
            string str = _base.ToString().Replace("[]", string.Empty) + "[";
            foreach( object item in _base )
            {
                str += item.ToString() + ",";
            }
            return str + "]";
        }
        public static string ToStringCsv(
            this object[] _base)
        {
            string str = string.Empty;
            foreach( object item in _base )
            {
                str += item.ToString() + ",";
            }
            return str + string.Empty;
        }
        public static string[] ToArrayString(this object[] _base)
        {
            var result = new string[_base.Length];
            for (int index = 0; index < _base.Length; index++)
            {
                result[index] = System.Convert.ToString(_base[index]);
            }
            return result;
        }
    }
}
