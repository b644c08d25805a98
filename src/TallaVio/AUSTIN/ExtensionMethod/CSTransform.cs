/*
 * Extension helpers for Transform and GameObject. They set one axis of the local position, fetch
 * components with logging or a fallback lookup, return the parent object, and change active state
 * only when it differs. A missing component is reported through cDebug rather than thrown.
 */
using UnityEngine;

using TallaVio.AUSTIN.Development;

namespace TallaVio.AUSTIN.ExtensionMethod
{
    public static class CSTransform
    {
        public static void setLocalX(this Transform transform, float x)
        {
            // Vector3 is a struct and localPosition returns a copy, so the copy is changed and
            // assigned back; assigning localPosition.x directly does not compile.
            Vector3 v = transform.localPosition;
            v.x = x;
            transform.localPosition = v;
        }

        public static void setLocalY(this Transform transform, float y)
        {
            Vector3 v = transform.localPosition;
            v.y = y;
            transform.localPosition = v;
        }

        public static void setLocalZ(this Transform transform, float z)
        {
            Vector3 v = transform.localPosition;
            v.z = z;
            transform.localPosition = v;
        }

        public static T getSafeComponent<T>(this GameObject obj) where T : MonoBehaviour
        {
            var c = obj.GetComponent<T>();
            if (c == null)
            {
                // Passing obj as the context ties the log entry to that object; the null result is
                // still returned to the caller.
                cDebug.LogError("Expected to find component of type " + typeof(T) + " but found none", obj);
            }
            return c;
        }

        public static Component getComponentRecursive(this GameObject obj, string type)
        {
            if (obj == null)
            {
                return null;
            }
            Component comp = obj.GetComponent(type);
            if (comp == null)
            {
                // When no component has the given name, the lookup is retried with the name of the
                // base type of obj's runtime type.
                System.Type objType = obj.GetType().BaseType;
                comp = obj.GetComponent("" + objType);
            }
            return comp;
        }

        public static GameObject getParent(this GameObject obj)
        {
            Transform trans = obj.transform;
            if (trans.parent != null)
            {
                return trans.parent.gameObject;
            }
            return null;
        }

        public static bool setSafeActive(this GameObject obj, bool active)
        {
            // Compares activeSelf, the object's own flag, not whether its parents are active; the
            // result tells whether SetActive was called.
            if (obj.activeSelf != active)
            {
                obj.SetActive(active);
                return true;
            }
            return false;
        }
    }
}
