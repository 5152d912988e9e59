// Stand-in for the BepInEx plug-in loader, which no registry serves: the plug-in base class, its
// attribute, and the chainloader's part of loading a plug-in assembly into the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }

        public string GUID { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>The kept object that every loaded plug-in is added to.</summary>
        public static GameObject ManagerObject { get; private set; }

        /// <summary>
        /// Adds the assembly's plug-in classes to the manager object, one for each GUID: the first
        /// class found with a GUID is the one loaded.
        /// </summary>
        public static void LoadPlugins(Assembly assembly)
        {
            if (ManagerObject == null)
            {
                ManagerObject = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
            }
            HashSet<string> loaded = new HashSet<string>();
            foreach (Type type in assembly.GetTypes())
            {
                BepInPlugin plugin = type.GetCustomAttribute<BepInPlugin>();
                if (plugin != null && typeof(BaseUnityPlugin).IsAssignableFrom(type) && loaded.Add(plugin.GUID))
                    ManagerObject.AddComponent(type);
            }
        }
    }
}
