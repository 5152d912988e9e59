/*
 * Plugin entry point that builds a mod's custom faction, units and pooled item copies, then
 * adjusts them once the game's assets are loaded. Loader.Awake creates a persistent holder object
 * and adds Main to it. Main.Awake fetches the database, starts GLoader and calls UManager.Init,
 * which creates the faction and units and clones prefabs from GLoader.GDic into the pool under
 * fixed names. Main then walks every loaded GameObject and UnitBlueprint and passes each to
 * UManager's setters, which pick out pooled objects by reference, or blueprints and unit bases by
 * entity name, and change only those. The pool must be filled before that walk, so Init runs
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using UnityEngine;
using BepInEx;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using HoldingHandler;
using SLMAStandalone;
using UMT;

namespace UMT
{
    [BepInPlugin("org.bepinex.plugins.YourModName", "YourModName", "1.0.0")]
    internal class Loader : BaseUnityPlugin
    {
        private void Awake()
        {
            Debug.Log("Mod by " + UManager.mod_author);
            Debug.Log("Using Standalone SLMACore");
            
            // DontDestroyOnLoad keeps the holder, and the Main component on it, alive across scene
            // changes; adding Main runs Main.Awake right away.
            GameObject holder = new GameObject(UManager.mod_name);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            holder.AddComponent<Main>();
        }
    }

    [BepInPlugin("org.bepinex.plugins.YourModName", "YourModName", "1.0.0")]
    public class Main : BaseUnityPlugin
    {
        public LandfallUnitDatabase db;

        public void Awake()
        {
            Debug.Log("Loading " + UManager.mod_name);
            LandfallUnitDatabase database = LandfallUnitDatabase.GetDatabase();
            // GLoader is started before Init because Init reads prefabs, materials and blueprints
            // out of GLoader.GDic.
            GLoader.GetInstance();
            UManager.Init(database);

            // FindObjectsOfTypeAll also returns inactive objects and assets, which is how the scan
            // reaches the pooled copies under the inactive pool root. An object goes to every
            // setter whose component it carries, so one object can pass through several of them.
            GameObject[] objects = Resources.FindObjectsOfTypeAll<GameObject>();
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].GetComponent<Explosion>()) UManager.SetExplosion(objects[i]);
                if (objects[i].GetComponent<WeaponItem>()) UManager.SetWeapon(objects[i], objects[i].GetComponent<HandType>(), objects[i].GetComponent<Team>(), objects[i].GetComponent<Unit>(), objects[i].GetComponent<MeleeWeapon>(), objects[i].GetComponent<RangeWeapon>(), database);
                if (objects[i].GetComponent<ProjectileHit>()) UManager.SetProjectile(objects[i], objects[i].GetComponent<ProjectileHit>(), database);
                if (objects[i].GetComponent<PlaySoundEffect>()) UManager.SetEffects(objects[i]);
                if (objects[i].GetComponent<Unit>()) UManager.SetUnits(objects[i].GetComponent<Unit>(), database);
                if (objects[i].GetComponent<SpecialAbility>()) UManager.SetCombatMove(objects[i], objects[i].GetComponent<DodgeMove>(), objects[i].GetComponent<BlockMove>(), objects[i].GetComponentInChildren<SpawnObject>(), objects[i].GetComponent<Cost>(), objects[i].GetComponent<Wings>(), objects[i].GetComponent<ReaperWings>(), database);
                if (objects[i].GetComponent<PropItem>()) UManager.SetClothes(objects[i], objects[i].GetComponent<CharacterItem>(), objects[i].GetComponent<Renderer>(), objects[i].GetComponent<MeshRenderer>(), objects[i].GetComponent<SkinnedMeshRenderer>(), database);
                UManager.SetAllGameObject(objects[i], database);
            }

            // Blueprints are handled after the GameObject pass, and SetBlueprint matches each one
            // by entity name.
            foreach (UnitBlueprint unitBlueprint in Resources.FindObjectsOfTypeAll<UnitBlueprint>())
            {
                UManager.SetBlueprint(unitBlueprint, database);
            }

            Debug.Log("Successfully loaded " + UManager.mod_name);
        }
    }

    public static class UManager
    {
        /// <summary>
        /// Assigned as a running note before each section; it has no effect on the setup in this
        /// file.
        /// </summary>
        public static string comment;
        public static string mod_name = "Insert your mod name";

        public static string mod_author = "Insert your name";
        public static void Init(LandfallUnitDatabase db)
        {
            comment = "Use comments to comment things out!";

            // The faction icon comes from an embedded resource through Image2Sprite, so that
            // resource has to be compiled into this assembly; the faction's colour is then set to
            // white.
            Faction newFaction = GTool.CreateFaction("Faction Name", null, CustomSprite.Image2Sprite("customsprite.png"), 20);
            newFaction.m_FactionColor = new Color(1f, 1f, 1f);

            // The first unit passes null for the blueprint argument, and the second passes the
            // blueprint keyed UNIT_TRIBAL_CHIEFTAIN. SetBlueprint tunes both later, matching them
            // by these exact names.
            GTool.CreateUnit("Unit Name", null, newFaction, null);
            GTool.CreateUnit("Unit Name 2", GLoader.GDic["blueprints"]["UNIT_TRIBAL_CHIEFTAIN"] as UnitBlueprint, null, null);

            comment = "Custom Weapons";
            // Each AddObject clones a prefab from GLoader.GDic under the pool root and leaves the
            // game's original untouched. The string given here is the key every later GetObject
            // and setter comparison uses, so the two must match exactly.
            SLMAStandalone.UPool.MyPool.AddObject("Custom Weapon Melee", GLoader.GDic["weapons"]["Sword_skeleton"] as GameObject, true, HideFlags.DontSave);
            SLMAStandalone.UPool.MyPool.AddObject("Custom Weapon Range", GLoader.GDic["weapons"]["Bow_Fire"] as GameObject, true, HideFlags.DontSave);

            comment = "Custom Projectiles";
            SLMAStandalone.UPool.MyPool.AddObject("Custom Projectile", GLoader.GDic["projectiles"]["P_Explosive_Bullet"] as GameObject, true, HideFlags.DontSave);

            comment = "Custom Unit Bases";
            SLMAStandalone.UPool.MyPool.AddObject("Custom Unit Base", GLoader.GDic["bases"]["Humanoid"] as GameObject, true, HideFlags.DontSave);

            comment = "Custom Clothings";
            SLMAStandalone.UPool.MyPool.AddObject("Custom Clothing", GLoader.GDic["clothes"]["Ancient_Scarf001"] as GameObject, true, HideFlags.DontSave);

            comment = "Custom Abilities";
            SLMAStandalone.UPool.MyPool.AddObject("Custom Ability", GLoader.GDic["moves"]["Shogun_Dodge"] as GameObject, true, HideFlags.DontSave);

            comment = "Custom Effects";
            // The extra arguments mean no icon, id 0 for a freshly drawn DatabaseID, and
            // showInEditor true, which AddObject applies only when the entity is a CharacterItem.
            SLMAStandalone.UPool.MyPool.AddObject("Custom Effect", GLoader.GDic["effects"]["E_Ghostscream_Effect"] as GameObject, true, HideFlags.DontSave, null, 0, true);

            comment = "Custom Explosions";
            SLMAStandalone.UPool.MyPool.AddObject("Custom Explosion", GLoader.GDic["explosions"]["E_Explosion_Timeninja_Chesteye"] as GameObject, true, HideFlags.DontSave, null, 0, true);
        }

        /// <summary>
        /// Blueprints are matched by entity name, so any blueprint with the same name is changed as
        /// well. Setting the min and max random size to the same 1.1 leaves no spread between them.
        /// </summary>
        public static void SetBlueprint(UnitBlueprint unit, LandfallUnitDatabase db)
        {
            if (unit.Entity.Name == "Unit Name")
            {
                GTool.UnitCost(unit, 1500);

                unit.minSizeRandom = 1.1f;
                unit.maxSizeRandom = 1.1f;
                unit.sizeMultiplier = 1.1f;
                unit.health = 800f;

                // These sound and pitch members are set by name through reflection; if
                // UnitBlueprint has no field of that name, the call does nothing.
                unit.SetField("vocalRef", "Medieval Attack Vocals/TheKing");
                unit.SetField("deathRef", "Medieval Death Vocals/TheKing");
                unit.SetField("footRef", "Footsteps/IceGiant");
                unit.SetField("voicePitch", 1.5f);

                unit.holdinigWithTwoHands = true;
                // The pooled objects already exist because Init ran before this scan; GetObject
                // returns null for any name that was never added.
                unit.RightWeapon = SLMAStandalone.UPool.MyPool.GetObject("Custom Weapon Range");
                unit.UnitBase = SLMAStandalone.UPool.MyPool.GetObject("Custom Unit Base");
                unit.m_props = new GameObject[]{ SLMAStandalone.UPool.MyPool.GetObject("Custom Clothing") };
                unit.objectsToSpawnAsChildren = new GameObject[] { SLMAStandalone.UPool.MyPool.GetObject("Custom Ability") };
                unit.Entity.SpriteIcon = GLoader.GDic["sprites"]["Enrage1"] as Sprite;
            }

            if (unit.Entity.Name == "Unit Name 2")
            {
                unit.minSizeRandom = 1.1f;
                unit.maxSizeRandom = 1.1f;
                unit.sizeMultiplier = 1.1f;
                unit.health = 800f;

                unit.SetField("vocalRef", "Medieval Attack Vocals/TheKing");
                unit.SetField("deathRef", "Medieval Death Vocals/TheKing");
                unit.SetField("footRef", "Footsteps/IceGiant");
                unit.SetField("voicePitch", 1.5f);

                // Unlike the first unit, this one holds the same pooled melee weapon in both
                // hands.
                unit.holdinigWithTwoHands = false;
                unit.LeftWeapon = SLMAStandalone.UPool.MyPool.GetObject("Custom Weapon Melee");
                unit.RightWeapon = SLMAStandalone.UPool.MyPool.GetObject("Custom Weapon Melee");
                unit.UnitBase = SLMAStandalone.UPool.MyPool.GetObject("Custom Unit Base");
                unit.m_props = new GameObject[] { SLMAStandalone.UPool.MyPool.GetObject("Custom Clothing") };
            }
        }

        public static void SetEffects(GameObject effect)
        {
            // Compared by reference with the pooled copy, so only that copy changes; its children
            // must hold a DodgeMove with at least one move.
            if (effect == SLMAStandalone.UPool.MyPool.GetObject("Custom Effect")) effect.GetComponentInChildren<DodgeMove>().moves[0].forceDirection = CombatMoveDataInstance.ForceDirection.Down;
        }

        public static void SetExplosion(GameObject explosion)
        {
            // Shrinks the pooled explosion's radius to 60%, so 5 becomes 3; the scan visits each
            // object once, so the scaling happens once per load.
            if (explosion == SLMAStandalone.UPool.MyPool.GetObject("Custom Explosion")) explosion.GetComponentInChildren<Explosion>().radius *= 0.6f;
        }

        public static void SetUnits(Unit unit, LandfallUnitDatabase db)
        {
            // Matched by entity name, which AddObject set to the bare pool name. The eye is cloned
            // into the pool from the base's current eye object, so a second unit with this name
            // would repeat the name "Custom Eye" and the pool's Add would throw.
            if (unit.Entity.Name == "Custom Unit Base")
            {
                GameObject eye = SLMAStandalone.UPool.MyPool.AddObject("Custom Eye", unit.GetComponentInChildren<EyeSpawner>().eyeObject, true, HideFlags.DontSave);
                // The eye needs at least two MeshRenderers in its children: the first gets the
                // glow material and the second is hidden.
                eye.GetComponentsInChildren<MeshRenderer>()[0].material = GLoader.GDic["materials"]["Glow_Neon_Green_203096"] as Material;
                eye.GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
                unit.GetComponentInChildren<EyeSpawner>().randomizeEyes = false;
                unit.GetComponentInChildren<EyeSpawner>().eyeObject = eye;
                unit.GetComponentInChildren<RigidbodyHolder>().randomizeRigidbodySizes = false;
                unit.targetingPriorityMultiplier = 2f;
            }
        }

        public static void SetWeapon(GameObject weapon, HandType hand, Team team, Unit unit, MeleeWeapon melee, RangeWeapon range, LandfallUnitDatabase db)
        {
            // Weapons are matched by reference. melee and range come from GetComponent on the
            // weapon root, so each must sit on that root object or it is null here.
            if (weapon == SLMAStandalone.UPool.MyPool.GetObject("Custom Weapon Melee"))
            {
                MeleeWeaponSpawn spawn = weapon.AddComponent<MeleeWeaponSpawn>();
                spawn.objectToSpawn = SLMAStandalone.UPool.MyPool.GetObject("Custom Explosion");
                spawn.pos = MeleeWeaponSpawn.Pos.Blade;
                // Doubles the weapon's scale and sets the internal cooldown to 1; curve force
                // grows by a fifth, so 10 becomes 12.
                weapon.transform.localScale *= 2f;
                melee.internalCooldown = 1f;
                melee.curveForce *= 1.2f;
            }

            if (weapon == SLMAStandalone.UPool.MyPool.GetObject("Custom Weapon Range"))
            {
                range.ObjectToSpawn = SLMAStandalone.UPool.MyPool.GetObject("Custom Projectile");
                // This needs GTool.GDic to hold a blueprint under the second unit's name by the
                // time the scan reaches this weapon.
                range.unitToSpawn = GTool.GDic["Unit Name 2"] as UnitBlueprint;
                range.internalCooldown = 1.5f;
            }
        }

        public static void SetProjectile(GameObject proj, ProjectileHit projhit, LandfallUnitDatabase db)
        {
            if (proj == SLMAStandalone.UPool.MyPool.GetObject("Custom Projectile"))
            {
                // On hit the projectile adds the pooled effect's UnitEffectBase. HomingProjectile
                // is added fresh and its starting force doubled, and damage drops to 40%, so 100
                // becomes 40.
                proj.AddComponent<ProjectileHitAddEffect>().EffectPrefab = SLMAStandalone.UPool.MyPool.GetObject("Custom Effect").GetComponentInChildren<UnitEffectBase>();
                proj.AddComponent<CustomClass.HomingProjectile>().force *= 2f;
                proj.transform.localScale *= 1.6f;
                projhit.damage *= 0.4f;
            }
        }
        
        public static void SetCombatMove(GameObject move, DodgeMove dodge, BlockMove block, SpawnObject spawn, Cost cost, Wings wings, ReaperWings reaper, LandfallUnitDatabase db)
        {
            // Multiplying by -2 flips the sign of the dodge force and doubles its size, so 1
            // becomes -2.
            if (move == SLMAStandalone.UPool.MyPool.GetObject("Custom Ability")) move.GetComponentInChildren<DodgeMove>().forceMultiplier *= -2f;
        }

        public static void SetClothes(GameObject cloth, CharacterItem ci, Renderer render, MeshRenderer mesh, SkinnedMeshRenderer skinnedMesh, LandfallUnitDatabase db)
        {
            if (cloth == SLMAStandalone.UPool.MyPool.GetObject("Custom Clothing"))
            {
                // Destroy takes effect at the end of the frame, so these TeamColor components are
                // still there for the rest of this call.
                foreach(TeamColor t in cloth.GetComponentsInChildren<TeamColor>())
                {
                    UnityEngine.Object.Destroy(t);
                }

                // A single new material, copied from the base one and darkened, is shared by every
                // slot below.
                Material clothMaterial = new Material(GLoader.GDic["materials"]["M_Western_black002"] as Material);
                clothMaterial.color = new Color(0.12f, 0.1f, 0.12f);
                foreach (Renderer r in cloth.GetComponentsInChildren<Renderer>())
                {
                    List<Material> mlist = new List<Material>();
                    // One entry per existing slot keeps each renderer's material count the same
                    // while every slot gets the same material.
                    foreach (Material m in r.materials)
                    {
                        mlist.Add(clothMaterial);
                    }
                    r.materials = mlist.ToArray();
                }
            }
        }

        /// <summary>
        /// Called for every scanned GameObject, but it only sets the note string, so it is the
        /// place for changes that should apply to all objects.
        /// </summary>
        public static void SetAllGameObject(GameObject all, LandfallUnitDatabase db)
        {
            comment = "This section is to change all game objects";
        }

        public class CustomSprite : MonoBehaviour
        {
            public static Sprite Image2Sprite(string name)
            {
                // Reads an image embedded in this assembly by its exact manifest resource name; if
                // no resource matches, the stream is null and reading its length throws.
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    // The 4×4 size is only a starting point, since LoadImage resizes the texture
                    // to the decoded image. The sprite covers the whole texture with a centred
                    // pivot.
                    Texture2D t = new Texture2D(4, 4);
                    byte[] buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    t.LoadImage(buf);
                    return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }
}
