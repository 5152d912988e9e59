using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landfall.TABS;
using SLMAStandalone;

namespace UMT
{
    public class GLoader
    {
        /// <summary>
        /// The game's stock assets as they stood when the loader was made: category, then object
        /// name. Where two objects share a name, the later one is kept.
        /// </summary>
        public static Dictionary<string, Dictionary<string, UnityEngine.Object>> GDic = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

        private static GLoader instance;

        /// <summary>
        /// Makes the one loader on the first call; later calls return it without reading the game
        /// again.
        /// </summary>
        public static GLoader GetInstance()
        {
            if (instance == null)
                instance = new GLoader();
            return instance;
        }

        private GLoader()
        {
            LandfallUnitDatabase db = LandfallUnitDatabase.GetDatabase();
            Add("blueprints", Resources.FindObjectsOfTypeAll<UnitBlueprint>());
            // The database keeps its prefab lists private, so they are read by name as UPool does.
            Add("bases", db.GetField("UnitBases") as List<GameObject>);
            Add("weapons", db.GetField("Weapons") as List<GameObject>);
            Add("projectiles", db.GetField("Projectiles") as List<GameObject>);
            Add("moves", db.GetField("CombatMoves") as List<GameObject>);
            Add("clothes", db.GetField("CharacterProps") as List<GameObject>);
            Add("effects", Resources.FindObjectsOfTypeAll<UnitEffectBase>().Select(e => e.gameObject));
            Add("explosions", Resources.FindObjectsOfTypeAll<Explosion>().Select(e => e.gameObject));
            Add("sprites", Resources.FindObjectsOfTypeAll<Sprite>());
            Add("materials", Resources.FindObjectsOfTypeAll<Material>());
        }

        private static void Add(string category, IEnumerable<UnityEngine.Object> objects)
        {
            Dictionary<string, UnityEngine.Object> dic = new Dictionary<string, UnityEngine.Object>();
            foreach (UnityEngine.Object obj in objects)
                dic[obj.name] = obj;
            GDic[category] = dic;
        }
    }
}
