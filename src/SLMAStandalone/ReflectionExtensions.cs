/*
 * Extension helpers for Unity objects, built on reflection: they read, write and copy members by
 * name, copy every member of one object onto another, set hide flags down a transform tree, and
 * look up dictionary values by a key fragment. Each member lookup uses typeof(T), the static type
 * at the call site, with every BindingFlags bit set, so public, non-public, instance and static
 * members of that type all match. Copy failures are written to the Unity log and skipped instead
 * of thrown, so callers get the same object back whether or not each copy worked.
 */
using Landfall.TABS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using BepInEx;
using Landfall.TABS.UnitEditor;

namespace SLMAStandalone
{
	public static class ReflectionExtensions
	{
		/// <summary>
		/// Returns null both when T has no field of that name and when the field holds null, so
		/// callers can't tell those two cases apart.
		/// </summary>
		public static object GetField<T>(this T self, string name) where T : class
		{
			FieldInfo fieldInfo = typeof(T).GetField(name, (BindingFlags)(-1));
			if (fieldInfo != null)
				return fieldInfo.GetValue(self);
			else
				return null;
		}


		/// <summary>
		/// Does nothing when the field is missing; it returns self either way so calls can be
		/// chained.
		/// </summary>
		public static T SetField<T>(this T self, string name, object value) where T : class
		{
			FieldInfo fieldInfo = typeof(T).GetField(name, (BindingFlags)(-1));
			if (fieldInfo != null)
				fieldInfo.SetValue(self, value);
			return self;
		}

		/// <summary>
		/// Walks depth-first: it sets the flags on this transform's GameObject, then recurses into
		/// each child, so every descendant ends up with the same flags.
		/// </summary>
		public static Transform SetHideFlagsChildren(this Transform tf, HideFlags flags = HideFlags.DontSave)
		{
			if (tf.gameObject != null)
				tf.gameObject.SetHideFlags<GameObject>(flags);
			if (tf.childCount > 0)
			{
				for (int index = 0; index < tf.childCount; ++index)
					tf.GetChild(index).SetHideFlagsChildren(flags);
			}
			return tf;
		}

        /// <summary>
        /// Adds a fresh T to obj, copies every field and read-write property of componentToCopy
        /// onto it through DeepCopyOf, and returns obj, not the new component.
        /// </summary>
        public static GameObject AddCopiedComponent<T>(this GameObject obj, T componentToCopy) where T : Component
        {
            return obj.AddComponent<T>().DeepCopyOf<T>(componentToCopy).gameObject;
        }

        public static T SetHideFlags<T>(this T obj, HideFlags flags = HideFlags.DontSave) where T : UnityEngine.Object
        {
            obj.hideFlags = flags;
            return obj;
        }

        /// <summary>
        /// Values are copied member by member, so reference-typed members end up pointing at the
        /// same objects as in from; nothing beneath them is cloned. Properties are copied only when
        /// they have both a getter and a setter, and any member whose get or set throws is logged
        /// and left as it was.
        /// </summary>
        public static T DeepCopyOf<T>(this T self, T from) where T : class
        {
            foreach (var item in typeof(T).GetFields((BindingFlags)(-1)))
            {
                try
                {
                    item.SetValue(self, item.GetValue(from));
                }
                catch
                {
                    Debug.Log("[UModLoader] Couldn't DeepCopy a field... :(");
                }
            }
            foreach (var item in typeof(T).GetProperties((BindingFlags)(-1)))
            {
                if (item.CanWrite && item.CanRead)
                {
                    try
                    {
                        item.SetValue(self, item.GetValue(from));
                    }
                    catch
                    {
                        Debug.Log("[UModLoader] Couldn't DeepCopy a property... :(");
                    }
                }
            }
            return self;
        }

        // Passing a field's NAME as string, and setting the new value for THIS through the value of the same field on from
        public static T CopyField<T>(this T self, string name, T from) where T : class
        {
            FieldInfo fieldInfo = typeof(T).GetField(name, (BindingFlags)(-1));
            if (fieldInfo != null)
            {
                try
                {
                    fieldInfo.SetValue(self, fieldInfo.GetValue(from));
                    return self;
                }
                catch
                {
                    Debug.Log("[UModLoader] Couldn't CopyField a field... :(");
                    return self;
                }
            }
            else
            {
                Debug.Log("[UModLoader] Couldn't CopyField : a field named '"+name+"' wasn't found");
                return self;
            }
        }

        /// <summary>
        /// Copies the named fields in order, but the first missing name logs and returns at once:
        /// names before it are copied and names after it are not. A failed set on a field that
        /// exists is logged and the loop goes on.
        /// </summary>
        public static T CopyField<T>(this T self, string[] names, T from) where T : class
        {
            foreach (string name in names)
            {
                FieldInfo fieldInfo = typeof(T).GetField(name, (BindingFlags)(-1));
                if (fieldInfo == null)
                {
                    Debug.Log("[UModLoader] Couldn't CopyField : a field named '"+name+"' wasn't found");
                    return self;
                }
                try
                {
                    fieldInfo.SetValue(self, fieldInfo.GetValue(from));
                }
                catch
                {
                    Debug.Log("[UModLoader] Couldn't CopyField a field... :(");
                }
            }
            return self;
        }

        /// <summary>
        /// An exact key wins first. Otherwise every key containing the text is checked and the last
        /// match in enumeration order is returned; for keys "Bow_A" and "Bow_B" and the text "Bow",
        /// two matches are logged and the later one is returned. With no match the result is
        /// default(T), boxed.
        /// </summary>
        public static object GetVal<T>(this Dictionary<string, T> dic, string containsString)
        {
            if (dic.ContainsKey(containsString))
                return dic[containsString];
            int matches = 0;
            T val = default;
            foreach (KeyValuePair<string, T> keyValuePair in dic)
                if(keyValuePair.Key.Contains(containsString))
                {
                    val = keyValuePair.Value;
                    matches++;
                }
            if (matches > 1)
                Debug.Log("[UModLoader] Found more than one result in Dictionary.GetVal() : returning the last found.");
            if (matches == 0)
                Debug.Log("[UModLoader] Didn't find any key in Dictionary.GetVal() containing : " + containsString);
            return val;
        }
    }
}
