// Plain stand-in for the game's own classes, not the real game: only the members that the plug-in,
// the example and the tests call. Health, invulnerability, death, the active scene and the scene
// entry are kept as plain values; nothing else of the game is played.
using System.Runtime.CompilerServices;
using GlobalEnums;
using TeamCherry.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerData
{
    public int health;
}

public class HeroControllerStates
{
    public bool dead;
    public bool invulnerable;
    public bool transitioning;
}

public class HeroController : MonoBehaviour
{
    public static HeroController instance;

    public HeroControllerStates cState = new HeroControllerStates();
    public PlayerData playerData = new PlayerData();
    public bool isHeroInPosition;

    private void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(GameObject go, CollisionSide damageSide, int damageAmount, HazardType hazardType, DamagePropertyFlags damagePropertyFlags = DamagePropertyFlags.None)
    {
        if (cState.invulnerable)
            return;
        playerData.health -= damageAmount;
        if (playerData.health <= 0)
            cState.dead = true;
    }

    public void FinishedEnteringScene(bool _destroyParticles, bool _callOnTransitionComplete) => cState.transitioning = false;

    public void SendHeroInPosition(bool forceDirect) => isHeroInPosition = true;

    // The hero takes no input here, so there is no control to give back.
    public void RegainControl() { }
}

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public bool IsInSceneTransition;
    public bool HasFinishedEnteringScene;

    private void Awake() => instance = this;

    public void BeginSceneTransition(SceneLoadInfo info)
    {
        HasFinishedEnteringScene = false;
        SceneManager.LoadScene(info.SceneName);
        FinishedEnteringScene();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishedEnteringScene() => HasFinishedEnteringScene = true;

    // Nothing is drawn, so there is no screen to fade in.
    public void FadeSceneIn() { }

    public class SceneLoadInfo
    {
        public string SceneName;
        public GatePosition HeroLeaveDirection;
        public string EntryGateName;
        public float EntryDelay;
        public SceneLoadVisualizations Visualization;
        public bool AlwaysUnloadUnusedAssets;
    }

    public enum SceneLoadVisualizations { Default }
}

public class GameCameras : MonoBehaviour
{
    public static GameCameras instance;

    public CameraController cameraController;

    private void Awake() => instance = this;
}

public class CameraController : MonoBehaviour
{
    public void PositionToHero(bool forceDirect) => transform.position = HeroController.instance.transform.position;
}

public static class FontManager
{
    public static LanguageCode CurrentLanguage { get; set; }
}

namespace GlobalEnums
{
    public enum CollisionSide { other }

    public enum HazardType { LAVA }

    public enum DamagePropertyFlags { None = 0 }

    public enum GatePosition { unknown }
}

namespace TeamCherry.Localization
{
    public enum LanguageCode { EN, ZH }
}
