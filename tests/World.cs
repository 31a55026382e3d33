using System;
using System.Collections.Generic;
using System.Linq;
using GlobalEnums;
using Silk_SomeMOD;
using TeamCherry.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The plug-in's statics and the engine's clock are shared: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReBack.Tests
{
    // The game's side through the stand-ins: a game manager and a 1 by 1 hero with health 5 in
    // scene A, with the plug-in loaded once as the loader does.
    public abstract class World : IDisposable
    {
        protected static readonly Vector3 Bench = new Vector3(-50, 0, 0);

        private readonly List<GameObject> made = new List<GameObject>();
        protected readonly GameManager gm;
        protected readonly HeroController hero;

        static World() => new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        protected World()
        {
            gm = Make("GameManager").AddComponent<GameManager>();
            GameObject heroObject = Make("Hero");
            heroObject.AddComponent<BoxCollider2D>();
            hero = heroObject.AddComponent<HeroController>();
            hero.playerData.health = 5;
            SceneManager.LoadScene("A");
            PlayerDataManager.Instance.ClearSafePosition();
            // Past the cooldown of the last test's scene entry.
            RunFor(3.1f);
        }

        protected static string Scene => SceneManager.GetActiveScene().name;
        protected static bool Recorded => PlayerDataManager.Instance.GetLastSafePosition().valid;
        protected static Text[] Overlays => Resources.FindObjectsOfTypeAll<Text>();

        protected GameObject Make(string name)
        {
            var gameObject = new GameObject(name);
            made.Add(gameObject);
            return gameObject;
        }

        // A 1 by 1 block of terrain.
        protected void Block(Vector3 at)
        {
            GameObject block = Make("Block");
            block.layer = LayerMask.NameToLayer("Terrain");
            block.AddComponent<BoxCollider2D>();
            block.transform.position = at;
        }

        protected void Die(Vector3 at)
        {
            hero.transform.position = at;
            hero.TakeDamage(hero.gameObject, CollisionSide.other, hero.playerData.health, HazardType.LAVA);
        }

        // The game's respawn: the hero lives again at a bench and enters the scene.
        protected void RespawnIn(string scene)
        {
            hero.playerData.health = 5;
            hero.cState.dead = false;
            hero.transform.position = Bench;
            Enter(scene);
        }

        protected void Enter(string scene) => gm.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = scene });

        protected static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
                Engine.RunFrame();
        }

        public void Dispose()
        {
            made.ForEach(UnityEngine.Object.Destroy);
            FontManager.CurrentLanguage = LanguageCode.EN;
        }
    }
}
