/*
 * Reads and writes public instance properties by name through reflection. setProperty supports
 * only int, string and float properties. getPropertyFloat, getPropertyInt and getPropertyString
 * share getProperty, which converts the raw value through a callback. A failure, including a
 * missing property, is caught and logged through cDebug instead of thrown; reads then return 0, 0
 * or an empty string.
 */
using System;
using System.Reflection;

using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.ExtensionMethod.Reflection
{
    public static class CSObject
    {
        public static void setProperty(this Object obj, string prop_name, object value)
        {
            try
            {
                // GetProperty returns null for an unknown or non-public name, so the PropertyType
                // access below throws and the catch logs it.
                PropertyInfo info_prop = obj.GetType().GetProperty(prop_name, BindingFlags.Instance | BindingFlags.Public);
                if (info_prop.PropertyType == typeof(int))
                {
                    // Unboxing needs the exact boxed type: a boxed long or double passed for an
                    // int property throws InvalidCastException, which is caught.
                    info_prop.SetValue(obj, (int)value, null);
                }
                else if (info_prop.PropertyType == typeof(string))
                {
                    info_prop.SetValue(obj, (string)value, null);
                }
                else if (info_prop.PropertyType == typeof(float))
                {
                    info_prop.SetValue(obj, (float)value, null);
                }
                else
                {
                    throw new NotImplementedException("value type is not supported! type=" + info_prop.PropertyType);
                }
            }
            catch (Exception e)
            {
                cDebug.LogError("cBattleActor.SetProperty(\"" + prop_name + "\"," + value + ") is failed! ... " + e.Message);
            }
        }

        static T getProperty<T>(Object obj, string prop_name, Func<object, T> convertCallback, T defaultValue)
        {
            try
            {
                PropertyInfo info_prop = obj.GetType().GetProperty(prop_name, BindingFlags.Instance | BindingFlags.Public);
                object v = info_prop.GetValue(obj, null);
                return convertCallback(v);
            }
            catch (Exception e)
            {
                cDebug.LogError("GetProperty(\"" + prop_name + "\") is failed! ... " + e.Message);
            }
            return defaultValue;
        }

        public static float getPropertyFloat(this Object obj, string prop_name)
        {
            return getProperty<float>(obj, prop_name, (v) =>
            {
                return (float)Convert.ToDouble(v);
            }, 0.0f);
        }
        public static int getPropertyInt(this Object obj, string prop_name)
        {
            // Convert.ToInt32 rounds a double to the nearest integer with ties to even, so 2.5
            // becomes 2 and 3.5 becomes 4.
            return getProperty<int>(obj, prop_name, Convert.ToInt32, 0);
        }
        public static string getPropertyString(this Object obj, string prop_name)
        {
            return getProperty<string>(obj, prop_name, Convert.ToString, string.Empty);
        }
    }
}
