/*
 * Checks the rules beneath the jobs: the order in which the eight neighbours are searched and the
 * zero it gives when all are blocked, that the saved spot is kept when everything around it is
 * terrain, the Chinese overlay text, and that the kill key does nothing to a dead hero.
 */
using GlobalEnums;
using Silk_SomeMOD;
using TeamCherry.Localization;
using UnityEngine;
using Xunit;

namespace ReBack.Tests
{
    // The rules that the jobs rest on.
    public class RuleTests : World
    {
        [Fact]
        public void Safe_search_tries_up_down_left_right_then_the_diagonals_and_gives_zero_when_all_are_blocked()
        {
            var spot = new Vector3(20, 10, 0);
            Vector3[] order =
            {
                new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0),
                new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(-1, -1, 0), new Vector3(1, -1, 0),
            };
            foreach (Vector3 offset in order)
            {
                // Each offset must be the answer until it is blocked, and then the next offset
                // takes its place.
                Assert.Equal(spot + offset, PlayerDataManager.Instance.FindSafePositionNearby(spot));
                Block(spot + offset);
            }
            Assert.Equal(Vector3.zero, PlayerDataManager.Instance.FindSafePositionNearby(spot));
        }

        [Fact]
        public void Return_keeps_the_saved_spot_when_it_and_every_neighbour_are_terrain()
        {
            var spot = new Vector3(24, 12, 0);
            // Nine blocks, covering the spot itself and all eight neighbours.
            for (int x = -1; x <= 1; x++)
                for (int y = -1; y <= 1; y++)
                    Block(spot + new Vector3(x, y, 0));
            Die(spot);
            RespawnIn("A");
            RunFor(5);

            Assert.Equal(spot, hero.transform.position);
            Assert.False(Recorded);
        }

        [Fact]
        public void Overlay_speaks_Chinese_when_the_game_language_is_ZH()
        {
            FontManager.CurrentLanguage = LanguageCode.ZH;
            Die(new Vector3(10, 5, 0));
            RespawnIn("B");
            RunFor(2.1f);

            Assert.Equal("<color=red><b>5</b></color>秒后回到原地\n按N或手柄B键取消", Assert.Single(Overlays).text);
            // The countdown is cancelled before the test ends.
            Engine.PressKey(KeyCode.N);
            RunFor(1);
        }

        [Fact]
        public void Kill_key_does_nothing_when_the_hero_is_already_dead()
        {
            // Damage 5 against health 5 leaves 0 and the hero dead, so health must stay 0 after
            // the key press.
            hero.TakeDamage(hero.gameObject, CollisionSide.other, 5, HazardType.LAVA);
            Engine.PressKey(KeyCode.F5);
            Engine.RunFrame();

            Assert.Equal(0, hero.playerData.health);
        }
    }
}
