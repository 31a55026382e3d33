// Does the host's part through the stand-ins in stubs/: loads the plug-in as the mod loader does,
// then plays the game's side of one death, respawn and return, at 60 frames a second.
using System;
using System.Linq;
using Silk_SomeMOD;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The loader adds the plug-in to a GameObject; its Awake binds the settings and applies the patches.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();

GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
new GameObject("GameCameras").AddComponent<GameCameras>().cameraController = new GameObject("CameraParent").AddComponent<CameraController>();
SceneManager.LoadScene("Tunnel");

GameObject heroObject = new GameObject("Hero");
heroObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
heroObject.transform.position = new Vector3(5, 3, 0);
HeroController hero = heroObject.AddComponent<HeroController>();
hero.playerData.health = 5;

// A ledge on the Terrain layer that overlaps the spot where the hero stands.
GameObject ledge = new GameObject("Ledge") { layer = LayerMask.NameToLayer("Terrain") };
ledge.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
ledge.transform.position = new Vector3(5, 3.5f, 0);

// The plug-in ignores scene entries within 3 s of its last one, counted from time 0.
while (Time.time < 3.5f)
    Engine.RunFrame();
Engine.PressKey(KeyCode.F5);
Engine.RunFrame();

// The game's respawn: the hero comes back to life at a bench in another scene.
hero.playerData.health = 5;
hero.cState.dead = false;
hero.transform.position = new Vector3(40, 0, 0);
gm.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = "Town" });

string shown = null;
while (PlayerDataManager.Instance.GetLastSafePosition().valid && Time.time < 60)
{
    Engine.RunFrame();
    string text = Resources.FindObjectsOfTypeAll<Text>().FirstOrDefault()?.text;
    if (text != null && text != shown)
        Console.WriteLine($"Overlay: {text}");
    shown = text;
}
Console.WriteLine($"Scene: {SceneManager.GetActiveScene().name}, hero at {hero.transform.position}");
