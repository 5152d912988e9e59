using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

// The engine stand-in holds static state, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UMT.Tests
{
    /// <summary>
    /// Loads the mod once per run through the chainloader, as the start does, and keeps what it
    /// logged; the pool refuses a second load of the same names.
    /// </summary>
    internal static class Mod
    {
        public static readonly string Log;

        static Mod()
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Chainloader.LoadPlugins(typeof(Main).Assembly);
            }
            finally
            {
                Console.SetOut(console);
            }
            Log = log.ToString();
        }

        public static GameObject Pooled(string name) => Resources.FindObjectsOfTypeAll<GameObject>().Single(o => o.name == "UMT:" + name);
        public static GameObject Stock(string category, string name) => GLoader.GDic[category][name] as GameObject;
    }
}
