using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using CustomClass;
using Landfall.TABS;
using SLMAStandalone;
using UnityEngine;
using Xunit;

namespace UMT.Tests
{
    /// <summary>One test for each feature, through the mod's own load.</summary>
    public class FeatureTests
    {
        private static LandfallUnitDatabase Db => LandfallUnitDatabase.GetDatabase();

        [Fact]
        public void StartLoadsTheModThroughLoader()
        {
            Assert.Equal(new[] { "Mod by Insert your name", "Using Standalone SLMACore", "Loading Insert your mod name", "Successfully loaded Insert your mod name" },
                Mod.Log.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
            Assert.Null(Chainloader.ManagerObject.GetComponent<Main>());
            GameObject holder = Resources.FindObjectsOfTypeAll<GameObject>().Single(o => o.name == "Insert your mod name");
            Assert.NotNull(holder.GetComponent<Main>());
        }

        [Fact]
        public void StockAssetIndexFindsWhatInitNames()
        {
            Assert.Same(GLoader.GetInstance(), GLoader.GetInstance());
            string[] named = { "blueprints/UNIT_TRIBAL_CHIEFTAIN", "weapons/Sword_skeleton", "weapons/Bow_Fire", "projectiles/P_Explosive_Bullet", "bases/Humanoid", "clothes/Ancient_Scarf001",
                "moves/Shogun_Dodge", "effects/E_Ghostscream_Effect", "explosions/E_Explosion_Timeninja_Chesteye", "sprites/Enrage1", "materials/Glow_Neon_Green_203096", "materials/M_Western_black002" };
            foreach (string[] key in named.Select(n => n.Split('/')))
                Assert.Equal(key[1], GLoader.GDic[key[0]][key[1]].name);
            Assert.False(GLoader.GDic["weapons"].ContainsKey("Sword_missing"));
        }

        [Fact]
        public void CustomFactionIsHeldByTheDatabase()
        {
            Faction faction = Db.Factions.Values.Single(f => f.Entity.Name == "Faction Name");
            Assert.Equal(32f, faction.Entity.SpriteIcon.rect.width);
            Assert.Equal(20, faction.index);
            Assert.Equal(new Color(1f, 1f, 1f), faction.m_FactionColor);
            Assert.Contains(faction.Units, u => u.Entity.Name == "Unit Name");
        }

        [Fact]
        public void CustomUnitsGetTheirBlueprints()
        {
            UnitBlueprint unit = Db.Units.Values.Single(u => u.Entity.Name == "Unit Name");
            Assert.Equal(1500, unit.fixedCost);
            Assert.Equal(new[] { 1.1f, 1.1f, 1.1f, 800f }, new[] { unit.minSizeRandom, unit.maxSizeRandom, unit.sizeMultiplier, unit.health });
            Assert.Equal(new object[] { "Medieval Attack Vocals/TheKing", "Medieval Death Vocals/TheKing", "Footsteps/IceGiant", 1.5f }, new object[] { unit.vocalRef, unit.deathRef, unit.footRef, unit.voicePitch });
            Assert.True(unit.holdinigWithTwoHands);
            Assert.Same(Mod.Pooled("Custom Weapon Range"), unit.RightWeapon);
            Assert.Same(Mod.Pooled("Custom Unit Base"), unit.UnitBase);
            Assert.Equal(new[] { Mod.Pooled("Custom Clothing") }, unit.m_props);
            Assert.Equal(new[] { Mod.Pooled("Custom Ability") }, unit.objectsToSpawnAsChildren);
            Assert.Same(GLoader.GDic["sprites"]["Enrage1"], unit.Entity.SpriteIcon);

            UnitBlueprint chieftain = GLoader.GDic["blueprints"]["UNIT_TRIBAL_CHIEFTAIN"] as UnitBlueprint;
            UnitBlueprint copy = Db.Units.Values.Single(u => u.Entity.Name == "Unit Name 2");
            Assert.NotSame(chieftain, copy);
            Assert.Same(copy, GTool.GDic["Unit Name 2"]);
            Assert.DoesNotContain(Db.Factions.Values, f => f.Units.Contains(copy));
            Assert.Equal(new[] { Mod.Pooled("Custom Weapon Melee"), Mod.Pooled("Custom Weapon Melee") }, new[] { copy.LeftWeapon, copy.RightWeapon });
            Assert.Equal(800f, copy.health);
            Assert.Equal("UNIT_TRIBAL_CHIEFTAIN", chieftain.Entity.Name);
            Assert.Equal(1000f, chieftain.health);
            Assert.Same(Mod.Stock("weapons", "Sword_skeleton"), chieftain.RightWeapon);
        }

        [Fact]
        public void CustomMeleeWeaponSpawnsTheExplosionAtItsBlade()
        {
            MeleeWeapon stock = Mod.Stock("weapons", "Sword_skeleton").GetComponent<MeleeWeapon>();
            GameObject weapon = Mod.Pooled("Custom Weapon Melee");
            MeleeWeaponSpawn spawn = weapon.GetComponent<MeleeWeaponSpawn>();
            Assert.Same(Mod.Pooled("Custom Explosion"), spawn.objectToSpawn);
            Assert.Equal(MeleeWeaponSpawn.Pos.Blade, spawn.pos);
            Assert.Equal(Vector3.one * 2f, weapon.transform.localScale);
            Assert.Equal(1f, weapon.GetComponent<MeleeWeapon>().internalCooldown);
            Assert.Equal(stock.curveForce * 1.2f, weapon.GetComponent<MeleeWeapon>().curveForce);
            Assert.Null(stock.GetComponent<MeleeWeaponSpawn>());
            Assert.Equal(Vector3.one, stock.transform.localScale);
        }

        [Fact]
        public void CustomRangedWeaponShootsTheProjectile()
        {
            RangeWeapon range = Mod.Pooled("Custom Weapon Range").GetComponent<RangeWeapon>();
            Assert.Same(Mod.Pooled("Custom Projectile"), range.ObjectToSpawn);
            Assert.Same(GTool.GDic["Unit Name 2"], range.unitToSpawn);
            Assert.Equal(1.5f, range.internalCooldown);
        }

        [Fact]
        public void CustomProjectileHomesAndHitsSofter()
        {
            GameObject stock = Mod.Stock("projectiles", "P_Explosive_Bullet");
            GameObject proj = Mod.Pooled("Custom Projectile");
            Assert.Equal(new HomingProjectile().force * 2f, proj.GetComponent<HomingProjectile>().force);
            Assert.Same(Mod.Pooled("Custom Effect").GetComponent<UnitEffectBase>(), proj.GetComponent<ProjectileHitAddEffect>().EffectPrefab);
            Assert.Equal(Vector3.one * 1.6f, proj.transform.localScale);
            Assert.Equal(stock.GetComponent<ProjectileHit>().damage * 0.4f, proj.GetComponent<ProjectileHit>().damage);
            Assert.Equal(100f, stock.GetComponent<ProjectileHit>().damage);
            Assert.Null(stock.GetComponent<HomingProjectile>());
        }

        [Fact]
        public void CustomUnitBaseHasItsOwnGlowingEye()
        {
            GameObject eye = Mod.Pooled("Custom Eye");
            EyeSpawner spawner = Mod.Pooled("Custom Unit Base").GetComponent<EyeSpawner>();
            Assert.Same(eye, spawner.eyeObject);
            MeshRenderer[] renderers = eye.GetComponentsInChildren<MeshRenderer>();
            Assert.Same(GLoader.GDic["materials"]["Glow_Neon_Green_203096"], renderers[0].material);
            Assert.Equal(new[] { true, false }, renderers.Select(r => r.enabled));
            Assert.False(spawner.randomizeEyes);
            Assert.False(spawner.GetComponent<RigidbodyHolder>().randomizeRigidbodySizes);
            Assert.Equal(2f, spawner.GetComponent<Unit>().targetingPriorityMultiplier);
            GameObject stockEye = Mod.Stock("bases", "Humanoid").GetComponent<EyeSpawner>().eyeObject;
            Assert.NotSame(eye, stockEye);
            Assert.True(stockEye.GetComponentsInChildren<MeshRenderer>().All(r => r.enabled));
        }

        [Fact]
        public void CustomClothingIsDarkWithoutTeamColor()
        {
            GameObject cloth = Mod.Pooled("Custom Clothing");
            Assert.Empty(cloth.GetComponentsInChildren<TeamColor>());
            Material[][] slots = cloth.GetComponentsInChildren<Renderer>().Select(r => r.materials).ToArray();
            Material dark = slots[0][0];
            Assert.Equal(Mod.Stock("clothes", "Ancient_Scarf001").GetComponentsInChildren<Renderer>().Select(r => r.materials.Length), slots.Select(s => s.Length));
            Assert.All(slots.SelectMany(s => s), m => Assert.Same(dark, m));
            Assert.Equal(new Color(0.12f, 0.1f, 0.12f), dark.color);
            Assert.Equal("M_Western_black002", dark.name);
            Assert.NotSame(GLoader.GDic["materials"]["M_Western_black002"], dark);
            Assert.NotEmpty(Mod.Stock("clothes", "Ancient_Scarf001").GetComponentsInChildren<TeamColor>());
        }

        [Fact]
        public void CustomAbilityDodgesTheOtherWay()
        {
            float stock = Mod.Stock("moves", "Shogun_Dodge").GetComponent<DodgeMove>().forceMultiplier;
            Assert.Equal(-2f * stock, Mod.Pooled("Custom Ability").GetComponent<DodgeMove>().forceMultiplier);
        }

        [Fact]
        public void CustomEffectDodgesDown()
        {
            CombatMoveDataInstance move = Mod.Pooled("Custom Effect").GetComponent<DodgeMove>().moves[0];
            Assert.Equal(CombatMoveDataInstance.ForceDirection.Down, move.forceDirection);
            Assert.NotEqual(CombatMoveDataInstance.ForceDirection.Down, Mod.Stock("effects", "E_Ghostscream_Effect").GetComponent<DodgeMove>().moves[0].forceDirection);
            move.forceDirection = CombatMoveDataInstance.ForceDirection.Up;
            UManager.SetEffects(Mod.Stock("effects", "E_Ghostscream_Effect"));
            Assert.Equal(CombatMoveDataInstance.ForceDirection.Up, move.forceDirection);
            move.forceDirection = CombatMoveDataInstance.ForceDirection.Down;
        }

        [Fact]
        public void CustomExplosionIsSmaller()
        {
            float stock = Mod.Stock("explosions", "E_Explosion_Timeninja_Chesteye").GetComponent<Explosion>().radius;
            Assert.Equal(stock * 0.6f, Mod.Pooled("Custom Explosion").GetComponent<Explosion>().radius);
        }

        [Fact]
        public void PoolParksRenamedCopiesOnceInTheDatabase()
        {
            var pooledCopies = new[] { ("Weapons", "Custom Weapon Melee", "Sword_skeleton"), ("Weapons", "Custom Weapon Range", "Bow_Fire"), ("Projectiles", "Custom Projectile", "P_Explosive_Bullet"),
                ("UnitBases", "Custom Unit Base", "Humanoid"), ("CharacterProps", "Custom Clothing", "Ancient_Scarf001"), ("CombatMoves", "Custom Ability", "Shogun_Dodge") };
            foreach (var (kind, name, stockName) in pooledCopies)
            {
                GameObject pooled = Mod.Pooled(name);
                List<GameObject> list = Db.GetField(kind) as List<GameObject>;
                Assert.Single(list, pooled);
                DatabaseEntity entity = pooled.GetComponent<IDatabaseEntity>().Entity;
                DatabaseEntity stock = list.Find(o => o.name == stockName).GetComponent<IDatabaseEntity>().Entity;
                Assert.Equal((name, stockName), (entity.Name, stock.Name));
                Assert.NotEqual(stock.GUID, entity.GUID);
                Assert.Equal(HideFlags.HideAndDontSave, pooled.transform.parent.gameObject.hideFlags);
                Assert.False(pooled.transform.parent.gameObject.activeSelf);
                Assert.All(pooled.GetComponentsInChildren<Transform>(), t => Assert.Equal(HideFlags.DontSave, t.gameObject.hideFlags));
            }
        }
    }
}
