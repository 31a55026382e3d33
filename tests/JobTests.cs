/*
 * Most tests here drive the plug-in through World's helpers: they put the hero at a spot in scene
 * A, kill it with TakeDamage, bring it back at the bench through a scene transition, run frames,
 * and then check the active scene, the hero's position, whether a safe position is still recorded,
 * and the overlay texts. Statics are shared between tests, so each one depends on World's
 * constructor clearing the record and waiting out the 3 s cooldown on scene entries.
 */
using System.Linq;
using HarmonyLib;
using Silk_SomeMOD;
using UnityEngine;
using Xunit;

namespace ReBack.Tests
{
    // One test for each of the plug-in's jobs.
    public class JobTests : World
    {
        [Fact]
        public void Load_patches_both_game_methods_and_binds_the_default_settings()
        {
            // The patches are present because World's static constructor already loaded the
            // plug-in, which applies them in Awake.
            var takeDamage = Harmony.GetPatchInfo(AccessTools.Method(typeof(HeroController), "TakeDamage"));
            var entered = Harmony.GetPatchInfo(AccessTools.Method(typeof(GameManager), "FinishedEnteringScene"));
            Assert.Contains(takeDamage.Prefixes, p => p.PatchMethod.DeclaringType == typeof(TakeDamagePatch));
            Assert.Contains(entered.Postfixes, p => p.PatchMethod.DeclaringType == typeof(FinishedEnteringScenePatch));
            // These are the defaults only while the config file is absent or leaves these keys
            // unset.
            Assert.Equal(5, Plugin.countdownTime.Value);
            Assert.Equal(KeyCode.N, Plugin.cancelKey.Value);
            Assert.Equal(KeyCode.F5, Plugin.suicideKey.Value);
        }

        [Fact]
        public void Kill_key_leaves_the_living_hero_dead()
        {
            // The key counts as down only during the next frame, and RunFrame is where Update
            // reads it.
            Engine.PressKey(KeyCode.F5);
            Engine.RunFrame();

            Assert.True(hero.cState.dead);
        }

        [Fact]
        public void A_lethal_hit_records_the_scene_and_spot_and_a_lesser_one_nothing()
        {
            // Health 5 minus 4 leaves 1, so the hero lives and nothing may be recorded.
            hero.transform.position = new Vector3(3, 4, 0);
            hero.TakeDamage(hero.gameObject, GlobalEnums.CollisionSide.other, 4, GlobalEnums.HazardType.LAVA);
            Assert.False(Recorded);

            // The game ignores a hit while the hero is invulnerable, so nothing is recorded.
            hero.cState.invulnerable = true;
            // In the stub, TakeDamage returns early, so health stays at 1.
            hero.TakeDamage(hero.gameObject, GlobalEnums.CollisionSide.other, 1, GlobalEnums.HazardType.LAVA);
            Assert.False(Recorded);

            hero.cState.invulnerable = false;
            // Health 1 minus 1 is 0, so the hero is dead, and the record must hold the spot, scene
            // A from World, and true.
            hero.TakeDamage(hero.gameObject, GlobalEnums.CollisionSide.other, 1, GlobalEnums.HazardType.LAVA);
            Assert.Equal((new Vector3(3, 4, 0), "A", true), PlayerDataManager.Instance.GetLastSafePosition());
        }

        [Fact]
        public void Entering_another_scene_counts_down_then_returns_the_hero_to_its_death_spot()
        {
            Die(new Vector3(10, 5, 0));
            RespawnIn("B");
            RunFor(2.1f);
            Assert.Equal("Teleporting back in <color=red><b>5</b></color> seconds\nPress N or Gamepad B to cancel", Overlays.Single().text);

            // Fifteen seconds reaches well past the 5 s countdown.
            RunFor(15);
            Assert.Equal("A", Scene);
            Assert.Equal(new Vector3(10, 5, 0), hero.transform.position);
            Assert.False(Recorded);
            Assert.Empty(Overlays);
        }

        [Fact]
        public void Cancel_key_during_the_countdown_clears_the_record_and_stays()
        {
            Die(new Vector3(10, 5, 0));
            RespawnIn("B");
            RunFor(3);
            // The press comes 3 s after entering B, while the countdown is still running.
            Engine.PressKey(KeyCode.N);
            RunFor(15);

            Assert.Equal("B", Scene);
            Assert.Equal(Bench, hero.transform.position);
            Assert.False(Recorded);
            Assert.Empty(Overlays);
        }

        [Fact]
        public void Respawning_in_the_death_scene_puts_the_hero_back_without_a_countdown()
        {
            Die(new Vector3(12, 6, 0));
            // Scene A is the death scene, so no overlay is expected and 5 s is enough for the
            // return.
            RespawnIn("A");
            RunFor(5);

            Assert.Equal("A", Scene);
            Assert.Equal(new Vector3(12, 6, 0), hero.transform.position);
            Assert.False(Recorded);
        }

        [Fact]
        public void A_death_spot_inside_terrain_lands_on_the_first_free_neighbour()
        {
            // The first neighbour tried is the one above, as RuleTests checks, so (14, 7) gives
            // (14, 8).
            Block(new Vector3(14, 7, 0));
            Die(new Vector3(14, 7, 0));
            RespawnIn("A");
            RunFor(5);

            Assert.Equal(new Vector3(14, 8, 0), hero.transform.position);
        }

        [Fact]
        public void A_scene_entry_within_3_s_of_an_accepted_one_starts_no_second_return()
        {
            Die(new Vector3(10, 5, 0));
            RespawnIn("B");
            RunFor(1);
            // Scene C is entered 1 s after B, which falls inside the 3 s window, so only the
            // return started in B should continue.
            Enter("C");
            RunFor(2.5f);
            Assert.Single(Overlays);

            RunFor(15);
            Assert.Equal(new Vector3(10, 5, 0), hero.transform.position);
        }
    }
}
