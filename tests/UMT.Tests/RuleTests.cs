/*
 * These tests pin down the mod's helper behaviour: homing, the object pool, reflection helpers,
 * fuzzy dictionary lookup and sprite loading. Touching Mod.Pooled runs Mod's static constructor,
 * which loads the plugin first. Most tests build bare GameObjects, check results through asserts,
 * and destroy what they created.
 */
using System;
using System.Collections.Generic;
using CustomClass;
using Landfall.TABS;
using SLMAStandalone;
using UnityEngine;
using Xunit;

namespace UMT.Tests
{
    /// <summary>The rules that the features rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds the least a homing target needs here: a GameObject with a Unit of the given team,
        /// placed at the given position.
        /// </summary>
        private static GameObject UnitAt(Team team, Vector3 position)
        {
            GameObject unit = new GameObject("Test Unit");
            unit.AddComponent<Unit>().Team = team;
            unit.transform.position = position;
            return unit;
        }

        [Fact]
        public void HomingPullsTowardTheNearestEnemyOnly()
        {
            GameObject projectile = new GameObject("Test Projectile");
            projectile.AddComponent<TeamHolder>().team = Team.Red;
            Rigidbody body = projectile.AddComponent<Rigidbody>();
            HomingProjectile homing = projectile.AddComponent<HomingProjectile>();
            GameObject friend = UnitAt(Team.Red, new Vector3(0f, 1f, 0f));
            // The friend sits 1 unit away, closer than any enemy, yet the velocity stays zero, so
            // teammates are never pulled toward.
            homing.FixedUpdate();
            Assert.Equal(default(Vector3), body.velocity);

            GameObject enemy = UnitAt(Team.Blue, new Vector3(10f, 0f, 0f));
            homing.FixedUpdate();
            // With the enemy at (10,0,0) from the origin, one step adds force times fixedDeltaTime
            // along x only (checked to 5 decimals), and y stays 0.
            Assert.Equal(homing.force * Time.fixedDeltaTime, body.velocity.x, 5);
            Assert.Equal(0f, body.velocity.y);
            foreach (GameObject o in new[] { projectile, friend, enemy })
                UnityEngine.Object.Destroy(o);
        }

        [Fact]
        public void PoolRules()
        {
            UPool pool = UPool.MyPool;
            // The mod's object is named "UMT:Custom Weapon Melee", while objects added from this
            // assembly get a "UMT.Tests:" prefix, so looking up the bare name from here returns
            // null.
            Assert.NotSame(Mod.Pooled("Custom Weapon Melee").transform.parent, pool.Pooler.transform);
            Assert.Null(pool.GetObject("Custom Weapon Melee"));

            Assert.Null(pool.AddObject("Nothing", null));
            Assert.Null(pool.GetObject("Nothing"));

            GameObject bullet = new GameObject("Bullet");
            bullet.AddComponent<ProjectileEntity>();
            // With copy set to true the pool stores a renamed copy and stamps 7 as its entity
            // GUID; the copy joins the database's Projectiles list until RemoveObject takes it
            // out.
            GameObject kept = pool.AddObject("Kept", bullet, true, HideFlags.DontSave, null, 7);
            Assert.Equal("UMT.Tests:Kept", kept.name);
            Assert.Equal(new DatabaseID(7), kept.GetComponent<ProjectileEntity>().Entity.GUID);
            Assert.Throws<ArgumentException>(() => pool.AddObject("Kept", bullet));
            List<GameObject> projectiles = LandfallUnitDatabase.GetDatabase().GetField("Projectiles") as List<GameObject>;
            Assert.Contains(kept, projectiles);
            pool.RemoveObject("Kept");
            Assert.DoesNotContain(kept, projectiles);

            GameObject moved = new GameObject("Moved");
            // With copy set to false the very object is kept and reparented under the Pooler.
            Assert.Same(moved, pool.AddObject("Moved", moved, false));
            Assert.Same(pool.Pooler.transform, moved.transform.parent);

            pool.RemoveObject("Moved");
            Assert.Null(pool.GetObject("Moved"));
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(moved == null);
        }

        [Fact]
        public void ReflectionExtensionsRules()
        {
            UnitBlueprint from = ScriptableObject.CreateInstance<UnitBlueprint>();
            from.health = 5f;
            from.sizeMultiplier = 3f;
            UnitBlueprint to = ScriptableObject.CreateInstance<UnitBlueprint>();
            Assert.Equal(5f, from.GetField("health"));
            // Casting to ScriptableObject hides health from the lookup, so it returns null.
            Assert.Null(((ScriptableObject)from).GetField("health"));
            Assert.Null(from.GetField("nothing"));
            Assert.Same(to, to.SetField("nothing", 1f).SetField("fixedCost", 9));
            Assert.Equal(9, to.fixedCost);

            // After this call the test expects health copied as 5 but sizeMultiplier still 1; the
            // single-name overload below copies it as 3.
            to.CopyField(new[] { "health", "nothing", "sizeMultiplier" }, from);
            Assert.Equal(new[] { 5f, 1f }, new[] { to.health, to.sizeMultiplier });
            to.CopyField("sizeMultiplier", from);
            Assert.Equal(3f, to.sizeMultiplier);

            Assert.Equal(9, ScriptableObject.CreateInstance<UnitBlueprint>().DeepCopyOf(to).fixedCost);
            GameObject holder = new GameObject("Holder");
            Explosion explosion = holder.AddComponent<Explosion>();
            explosion.radius = 4f;
            GameObject copy = new GameObject("Copy");
            Assert.Same(copy, copy.AddCopiedComponent(explosion));
            Assert.Equal(4f, copy.GetComponent<Explosion>().radius);

            var dic = new Dictionary<string, string> { ["ab"] = "1", ["xab"] = "2", ["abx"] = "3" };
            Assert.Equal("1", dic.GetVal("ab"));
            // With no exact key, "b" is expected to resolve to "abx"; a name matching nothing
            // gives null.
            Assert.Equal("3", dic.GetVal("b"));
            Assert.Null(dic.GetVal("z"));
            UnityEngine.Object.Destroy(holder);
            UnityEngine.Object.Destroy(copy);
        }

        [Fact]
        public void Image2SpriteFailsOnAResourceThatIsNotEmbedded()
        {
            Assert.ThrowsAny<Exception>(() => UManager.CustomSprite.Image2Sprite("missing.png"));
        }
    }
}
