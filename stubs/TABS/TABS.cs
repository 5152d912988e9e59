// Stand-in for the game's own assembly (Landfall.TABS), which no registry serves: the types the mod
// names, with the members it reaches for, and the stock content it looks up, made once when the
// database is first got. No battle, AI or physics runs.
using System;
using System.Collections.Generic;
using Landfall.TABS.UnitEditor;
using UnityEngine;

namespace HoldingHandler
{
    public enum HandType { Right, Left }
}

namespace Landfall.TABS.UnitEditor
{
    public class CharacterItem : MonoBehaviour, IDatabaseEntity
    {
        private bool m_showInEditor;
        public DatabaseEntity Entity { get; private set; } = new DatabaseEntity();
    }
}

namespace Landfall.TABS
{
    public enum Team { Red, Blue }

    public interface IDatabaseEntity
    {
        DatabaseEntity Entity { get; }
    }

    public class DatabaseEntity
    {
        public string Name = "";
        public DatabaseID GUID;
        public Sprite SpriteIcon;
    }

    public struct DatabaseID
    {
        private static readonly System.Random random = new System.Random();
        private readonly int id;

        public DatabaseID(int id)
        {
            this.id = id;
        }

        public static DatabaseID NewID() => new DatabaseID(random.Next(1, int.MaxValue));
    }

    public class LandfallUnitDatabase : ScriptableObject
    {
        private static LandfallUnitDatabase database;
        private static GameObject assets;
        private readonly List<GameObject> UnitBases = new List<GameObject>();
        private readonly List<GameObject> Weapons = new List<GameObject>();
        private readonly List<GameObject> Projectiles = new List<GameObject>();
        private readonly List<GameObject> CombatMoves = new List<GameObject>();
        private readonly List<GameObject> CharacterProps = new List<GameObject>();
        public readonly Dictionary<DatabaseID, UnitBlueprint> Units = new Dictionary<DatabaseID, UnitBlueprint>();
        public readonly Dictionary<DatabaseID, Faction> Factions = new Dictionary<DatabaseID, Faction>();

        public static LandfallUnitDatabase GetDatabase()
        {
            if (database == null)
            {
                database = CreateInstance<LandfallUnitDatabase>();
                database.AddStockContent();
            }
            return database;
        }

        public void AddUnitWithID(UnitBlueprint unit) => Units[unit.Entity.GUID] = unit;
        public void AddFactionWithID(Faction faction) => Factions[faction.Entity.GUID] = faction;

        /// <summary>
        /// The game's stock assets, parked under an inactive holder as prefabs are kept out of the
        /// scene.
        /// </summary>
        private void AddStockContent()
        {
            assets = new GameObject("Stock Assets");
            assets.SetActive(false);
            GameObject sword = Prefab("Sword_skeleton", Weapons, typeof(WeaponItem), typeof(MeleeWeapon));
            sword.GetComponent<MeleeWeapon>().curveForce = 5f;
            GameObject bullet = Prefab("P_Explosive_Bullet", Projectiles, typeof(ProjectileEntity), typeof(ProjectileHit), typeof(Rigidbody), typeof(TeamHolder));
            bullet.GetComponent<ProjectileHit>().damage = 100f;
            Prefab("Bow_Fire", Weapons, typeof(WeaponItem), typeof(RangeWeapon)).GetComponent<RangeWeapon>().ObjectToSpawn = bullet;

            GameObject eye = Prefab("Eye", null);
            Prefab("Pupil", null, typeof(MeshRenderer)).transform.SetParent(eye.transform);
            Prefab("Eye White", null, typeof(MeshRenderer)).transform.SetParent(eye.transform);
            Prefab("Humanoid", UnitBases, typeof(Unit), typeof(EyeSpawner), typeof(RigidbodyHolder)).GetComponent<EyeSpawner>().eyeObject = eye;

            Material black = new Material(null) { name = "M_Western_black002" };
            GameObject scarf = Prefab("Ancient_Scarf001", CharacterProps, typeof(PropItem), typeof(TeamColor), typeof(MeshRenderer));
            scarf.GetComponent<Renderer>().materials = new[] { black, black };
            GameObject cloth = Prefab("Cloth", null, typeof(TeamColor), typeof(SkinnedMeshRenderer));
            cloth.GetComponent<Renderer>().materials = new[] { black, black, black };
            cloth.transform.SetParent(scarf.transform);

            Prefab("Shogun_Dodge", CombatMoves, typeof(SpecialAbility), typeof(DodgeMove));
            GameObject effect = Prefab("E_Ghostscream_Effect", null, typeof(UnitEffectBase), typeof(DodgeMove), typeof(PlaySoundEffect));
            effect.GetComponent<DodgeMove>().moves = new[] { new CombatMoveDataInstance() };
            Prefab("E_Explosion_Timeninja_Chesteye", null, typeof(Explosion));

            new Material(null) { name = "Glow_Neon_Green_203096" };
            Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)).name = "Enrage1";
            UnitBlueprint chieftain = CreateInstance<UnitBlueprint>();
            chieftain.name = chieftain.Entity.Name = "UNIT_TRIBAL_CHIEFTAIN";
            chieftain.RightWeapon = sword;
            AddUnitWithID(chieftain);
        }

        private static GameObject Prefab(string name, List<GameObject> list, params Type[] components)
        {
            GameObject prefab = new GameObject(name);
            prefab.transform.SetParent(assets.transform);
            foreach (Type type in components)
                prefab.AddComponent(type);
            IDatabaseEntity entity = prefab.GetComponent<IDatabaseEntity>();
            if (entity != null)
            {
                entity.Entity.Name = name;
                entity.Entity.GUID = DatabaseID.NewID();
            }
            list?.Add(prefab);
            return prefab;
        }
    }

    public class UnitBlueprint : ScriptableObject
    {
        public DatabaseEntity Entity = new DatabaseEntity();
        public int fixedCost;
        public float minSizeRandom = 1f, maxSizeRandom = 1f, sizeMultiplier = 1f, health = 1000f;
        public string vocalRef = "", deathRef = "", footRef = "";
        public float voicePitch = 1f;
        public bool holdinigWithTwoHands;
        public GameObject RightWeapon, LeftWeapon, UnitBase;
        public GameObject[] m_props = new GameObject[0];
        public GameObject[] objectsToSpawnAsChildren = new GameObject[0];
    }

    public class Faction : ScriptableObject
    {
        public DatabaseEntity Entity = new DatabaseEntity();
        public UnitBlueprint[] Units = new UnitBlueprint[0];
        public int index;
        public Color m_FactionColor;
    }

    public class Unit : MonoBehaviour, IDatabaseEntity
    {
        public DatabaseEntity Entity { get; private set; } = new DatabaseEntity();
        public Team Team;
        public float targetingPriorityMultiplier = 1f;
    }

    public class TeamHolder : MonoBehaviour
    {
        public Team team;
    }

    public class ProjectileEntity : MonoBehaviour, IDatabaseEntity
    {
        public DatabaseEntity Entity { get; private set; } = new DatabaseEntity();
    }

    public class WeaponItem : CharacterItem
    {
    }

    public class PropItem : CharacterItem
    {
    }

    public class SpecialAbility : CharacterItem
    {
    }

    public class MeleeWeapon : MonoBehaviour
    {
        public float internalCooldown = 0.5f, curveForce;
    }

    public class RangeWeapon : MonoBehaviour
    {
        public float internalCooldown = 3f;
        public GameObject ObjectToSpawn;
        public UnitBlueprint unitToSpawn;
    }

    public class MeleeWeaponSpawn : MonoBehaviour
    {
        public enum Pos { Handle, Blade }

        public GameObject objectToSpawn;
        public Pos pos;
    }

    public class ProjectileHit : MonoBehaviour
    {
        public float damage;
    }

    public class ProjectileHitAddEffect : MonoBehaviour
    {
        public UnitEffectBase EffectPrefab;
    }

    public class Explosion : MonoBehaviour
    {
        public float radius = 10f;
    }

    public class CombatMoveDataInstance
    {
        public enum ForceDirection { Up, Down }

        public ForceDirection forceDirection;
    }

    public class DodgeMove : MonoBehaviour
    {
        public float forceMultiplier = 1f;
        public CombatMoveDataInstance[] moves = new CombatMoveDataInstance[0];
    }

    public class EyeSpawner : MonoBehaviour
    {
        public GameObject eyeObject;
        public bool randomizeEyes = true;
    }

    public class RigidbodyHolder : MonoBehaviour
    {
        public bool randomizeRigidbodySizes = true;
    }

    public class UnitEffectBase : MonoBehaviour
    {
    }

    public class PlaySoundEffect : MonoBehaviour
    {
    }

    public class BlockMove : MonoBehaviour
    {
    }

    public class SpawnObject : MonoBehaviour
    {
    }

    public class Cost : MonoBehaviour
    {
    }

    public class Wings : MonoBehaviour
    {
    }

    public class ReaperWings : MonoBehaviour
    {
    }

    public class TeamColor : MonoBehaviour
    {
    }
}
