using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landfall.TABS;

namespace UMT
{
    public static class GTool
    {
        /// <summary>
        /// The units made by CreateUnit, by name.
        /// </summary>
        public static Dictionary<string, UnityEngine.Object> GDic = new Dictionary<string, UnityEngine.Object>();

        public static Faction CreateFaction(string name, UnitBlueprint[] units, Sprite icon, int index)
        {
            Faction faction = ScriptableObject.CreateInstance<Faction>();
            faction.name = name;
            faction.Entity.Name = name;
            faction.Entity.GUID = DatabaseID.NewID();
            faction.Entity.SpriteIcon = icon;
            faction.Units = units ?? new UnitBlueprint[0];
            // The index is the faction's place in the faction order.
            faction.index = index;
            LandfallUnitDatabase.GetDatabase().AddFactionWithID(faction);
            return faction;
        }

        /// <summary>
        /// A unit made from another is a copy, so the blueprint it comes from stays as it was.
        /// </summary>
        public static UnitBlueprint CreateUnit(string name, UnitBlueprint from, Faction faction, Sprite icon)
        {
            UnitBlueprint unit = from != null ? UnityEngine.Object.Instantiate(from) : ScriptableObject.CreateInstance<UnitBlueprint>();
            unit.name = name;
            unit.Entity.Name = name;
            unit.Entity.GUID = DatabaseID.NewID();
            if (icon != null)
                unit.Entity.SpriteIcon = icon;
            if (faction != null)
                faction.Units = faction.Units.Concat(new UnitBlueprint[] { unit }).ToArray();
            LandfallUnitDatabase.GetDatabase().AddUnitWithID(unit);
            GDic[name] = unit;
            return unit;
        }

        public static void UnitCost(UnitBlueprint unit, int cost)
        {
            unit.fixedCost = cost;
        }
    }
}
