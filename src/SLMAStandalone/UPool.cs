/*
 * Keeps one pool of named GameObject copies for each calling assembly and registers each object in
 * the unit database so it can be used like a built-in item. Each pool owns one hidden, inactive
 * root object, and pooled objects are parented under it. They stay inactive and out of the scene
 * but remain usable as prefabs. AddObject stores an object and files it in the database list that
 * matches its entity type. GetObject fetches it by the same name, and RemoveObject undoes both
 * steps and destroys it.
 */
using BepInEx;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SLMAStandalone
{
    public class UPool
    {
        private UnityEngine.GameObject pooler;

        /// <summary>
        /// GetCallingAssembly is the assembly whose code read this property, so each mod assembly
        /// gets its own pool and its names can't clash with another's. A pool is created on first
        /// access, or again if the stored entry is null.
        /// </summary>
        public static UPool MyPool
        {
            get
            {
                Assembly assembly = Assembly.GetCallingAssembly();
                if (!instances.ContainsKey(assembly))
                    instances.Add(assembly, new UPool());
                else if (instances[assembly] == null)
                    instances[assembly] = new UPool();
                return instances[assembly];
            }
        }

        public GameObject Pooler
        {
            get
            {
                return pooler;
            }
        }

        private Dictionary<string, UnityEngine.GameObject> dic = new Dictionary<string, UnityEngine.GameObject>();
        /// <summary>
        /// Static, so one map of pools keyed by the requesting assembly is shared by every UPool.
        /// </summary>
        private static Dictionary<Assembly, UPool> instances = new Dictionary<Assembly, UPool>();

        private UPool()
        {
            // HideAndDontSave keeps the root out of the hierarchy view and out of saved scenes.
            // Deactivating it leaves every child inactive in the hierarchy, so pooled prefabs
            // don't run their behaviours.
            pooler = new UnityEngine.GameObject();
            pooler.hideFlags = HideFlags.HideAndDontSave;
            pooler.SetActive(false);
        }

        public void RemoveObject(string name)
        {
            if (dic.ContainsKey(name))
            {
                // Takes the object out of all five database lists by reflection before destroying
                // it, so the database doesn't keep a destroyed reference; List.Remove does nothing
                // on a list that never held it.
                foreach (string list in new[] { "CombatMoves", "CharacterProps", "UnitBases", "Weapons", "Projectiles" })
                    (LandfallUnitDatabase.GetDatabase().GetField<LandfallUnitDatabase>(list) as List<GameObject>).Remove(dic[name]);
                UnityEngine.Object.Destroy(dic[name]);
                dic.Remove(name);
            }
        }

        public UnityEngine.GameObject GetObject(string name)
        {
            UnityEngine.GameObject gameObject = null;
            if (dic.ContainsKey(name))
                gameObject = dic[name];
            return gameObject;
        }

        public UnityEngine.GameObject AddObject(string name, UnityEngine.GameObject obj, bool makeCopy = true, HideFlags hideFlags = HideFlags.DontSave, UnityEngine.Sprite icon = null, int id = 0, bool showInEditor = false)
        {
            LandfallUnitDatabase db = LandfallUnitDatabase.GetDatabase();
            // Unity's bool conversion treats a destroyed object as missing, just like null.
            if (!obj)
                return null;
            GameObject gameObject = obj;
            if (obj != null)
            {
                // With makeCopy the original stays untouched and a clone is built under the pool
                // root; without it the given object itself is moved under the root and becomes
                // inactive with it.
                if (makeCopy)
                    gameObject = UnityEngine.Object.Instantiate<GameObject>(obj, pooler.transform);
                else
                    gameObject.transform.SetParent(pooler.transform);
                IDatabaseEntity component = gameObject.GetComponentInChildren<IDatabaseEntity>();
                gameObject.transform.SetHideFlagsChildren(hideFlags);
                // The GameObject name gets the calling assembly's name as a prefix, but
                // Entity.Name below keeps the bare name; the loader's unit-base check matches on
                // that bare name.
                gameObject.name = Assembly.GetCallingAssembly().GetName().Name + ":" + name;
                if (component != null)
                {
                    CharacterItem characterItem = component as CharacterItem;
                    // A nonzero id gives a fixed DatabaseID, while zero draws a new one on each
                    // call.
                    component.Entity.GUID = id != 0 ? new DatabaseID(id) : DatabaseID.NewID();
                    component.Entity.Name = name;
                    if (icon != null)
                        component.Entity.SpriteIcon = icon;
                    if (characterItem != null)
                        characterItem.SetField<CharacterItem>("m_showInEditor", showInEditor);
                    // Only the first type that matches in this chain picks the list, and the
                    // Contains check keeps an object from being listed twice.
                    if (component is SpecialAbility)
                    {
                        if (!(db.GetField<LandfallUnitDatabase>("CombatMoves") as List<GameObject>).Contains(gameObject))
                            (db.GetField<LandfallUnitDatabase>("CombatMoves") as List<GameObject>).Add(gameObject);
                    }
                    else if (component is PropItem)
                    {
                        if (!(db.GetField<LandfallUnitDatabase>("CharacterProps") as List<GameObject>).Contains(gameObject))
                            (db.GetField<LandfallUnitDatabase>("CharacterProps") as List<GameObject>).Add(gameObject);
                    }
                    else if (component is Unit)
                    {
                        if (!(db.GetField<LandfallUnitDatabase>("UnitBases") as List<GameObject>).Contains(gameObject))
                            (db.GetField<LandfallUnitDatabase>("UnitBases") as List<GameObject>).Add(gameObject);
                    }
                    else if (component is WeaponItem)
                    {
                        if (!(db.GetField<LandfallUnitDatabase>("Weapons") as List<GameObject>).Contains(gameObject))
                            (db.GetField<LandfallUnitDatabase>("Weapons") as List<GameObject>).Add(gameObject);
                    }
                    else if (component is ProjectileEntity)
                    {
                        if (!(db.GetField<LandfallUnitDatabase>("Projectiles") as List<GameObject>).Contains(gameObject))
                            (db.GetField<LandfallUnitDatabase>("Projectiles") as List<GameObject>).Add(gameObject);
                    }
                }
                // Dictionary.Add throws on a name already in this pool, so each name can be added
                // only once until RemoveObject frees it; by that point the object has already been
                // parented and registered in the database.
                dic.Add(name, gameObject);
            }
            return gameObject;
        }
    }
}
