/*
 * When a hit leaves the hero's health at zero or below, the plugin records where it happened and
 * in which scene, and after a later scene entry returns the hero there. A Harmony prefix on the
 * hero's TakeDamage notes the position whenever the incoming damage is at least the current
 * health. The matching postfix passes that position to PlayerDataManager only if the hit really
 * was fatal. A postfix on GameManager.FinishedEnteringScene reads the record and starts one of two
 * coroutines. In another scene, one shows a countdown the player can cancel and then loads the
 * saved scene. In the saved scene, the other moves the hero, restores camera, fade and control,
 * and clears the record.
 */
using System;
using System.Collections;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TeamCherry.Localization;

namespace Silk_SomeMOD
{
    /// <summary>
    /// Binds the three settings, applies both patches and polls the emergency key every frame.
    /// </summary>
    [BepInPlugin("com.Norletia.ReBack", "ReBack", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Both patch classes log through this field, so Awake sets it before PatchAll can make
        /// them run.
        /// </summary>
        public static ManualLogSource logger;
        /// <summary>
        /// PatchAll on this instance applies each [HarmonyPatch] class in the assembly, here
        /// TakeDamagePatch and FinishedEnteringScenePatch.
        /// </summary>
        private Harmony harmony;
        
        // 配置项
        public static ConfigEntry<int> countdownTime;
        /// <summary>
        /// ShowCountdownUI reads this when each countdown starts, so a changed value applies to the
        /// next countdown. JoystickButton1 cancels as well, whatever this is set to.
        /// </summary>
        public static ConfigEntry<KeyCode> cancelKey;
        /// <summary>
        /// Update polls this every frame.
        /// </summary>
        public static ConfigEntry<KeyCode> suicideKey;

        /// <summary>
        /// Binds the settings under one section with defaults of 5 seconds, N and F5, then applies
        /// the patches.
        /// </summary>
        private void Awake()
        {
            logger = Logger;
            logger.LogInfo("重新返回MOD插件已加载！");
            
            // 配置倒计时时间
            countdownTime = Config.Bind("传送设置", "倒计时时间", 5, "传送前的倒计时时间（秒） / Countdown time before teleportation (seconds)");
            
            // 配置取消按键
            cancelKey = Config.Bind("传送设置", "取消按键", KeyCode.N, "取消传送的按键 / Key to cancel teleportation");
            
            // 配置自杀按键
            suicideKey = Config.Bind("传送设置", "自杀按键", KeyCode.F5, "紧急自杀按键，用于解决传送异常状态 / Emergency suicide key to resolve teleportation issues");
            
            // 应用Harmony补丁
            harmony = new Harmony("com.example.silk_somemod");
            
            try
            {
                harmony.PatchAll();
                logger.LogInfo("Harmony补丁应用成功！");
            }
            catch (Exception ex)
            {
                // If patching fails, the error is logged and the plugin stays loaded. The
                // emergency key still works, but no position is recorded or restored.
                logger.LogError($"应用Harmony补丁失败: {ex}");
            }
        }

        /// <summary>
        /// GetKeyDown is true only on the frame the key goes down, so holding the key triggers
        /// PerformSuicide once per press.
        /// </summary>
        private void Update()
        {
            // 检查自杀按键
            if (Input.GetKeyDown(suicideKey.Value))
            {
                PerformSuicide();
            }
        }
        
        /// <summary>
        /// Does nothing when there is no hero instance or cState.dead is already set. The call goes
        /// through the patched TakeDamage, so a fatal result here also records the current spot as
        /// a return point, like any other death.
        /// </summary>
        private void PerformSuicide()
        {
            try
            {
                HeroController hero = HeroController.instance;
                if (hero != null && !hero.cState.dead)
                {
                    // 造成最大伤害（50点）来确保死亡
                    hero.TakeDamage(hero.gameObject, GlobalEnums.CollisionSide.other, 50, GlobalEnums.HazardType.LAVA, GlobalEnums.DamagePropertyFlags.None);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown, so Update runs normally on the next frame.
                logger.LogError($"执行自杀时出错 / Error during suicide execution: {ex}");
            }
        }
    }

    // 在角色TakeDamage之前记下位置，伤害致命时在其后保存
    [HarmonyPatch(typeof(HeroController), "TakeDamage")]
    public class TakeDamagePatch
    {
        /// <summary>
        /// Harmony hands __state from this prefix to the postfix of the same call. A position is
        /// noted only when damageAmount is at least the current health. For example, health 3 and
        /// damage 5 records the hero's transform position and active scene name as they were before
        /// the hit; health 3 and damage 2 records nothing.
        /// </summary>
        static void Prefix(HeroController __instance, GameObject go, GlobalEnums.CollisionSide damageSide, int damageAmount, GlobalEnums.HazardType hazardType, out (Vector3 position, string scene)? __state, GlobalEnums.DamagePropertyFlags damagePropertyFlags = GlobalEnums.DamagePropertyFlags.None)
        {
            // An out parameter must be set on every path, including when the catch below runs, so
            // null is assigned first and means nothing to save.
            __state = null;
            try
            {
                // The patch only notes a position and never changes the damage. Exceptions are
                // caught so the game's own TakeDamage still runs.
                PlayerData playerData = __instance.playerData;
                // With no playerData, __state stays null and the postfix saves nothing.
                if (playerData != null)
                {
                    // 检查是否会致命伤害
                    if (playerData.health <= damageAmount)
                    {
                        // 获取当前位置并保存
                        string currentScene = SceneManager.GetActiveScene().name;
                        Vector3 currentPosition = __instance.transform.position;
                        // 伤害生效后再保存这个安全的位置信息
                        __state = (currentPosition, currentScene);
                    }
                }
            }
            catch (Exception ex)
            {
                Plugin.logger.LogError($"TakeDamage补丁错误: {ex}");
            }
        }

        // The game ignores a hit while the hero is invulnerable: the spot is saved only when the
        // hit took the health to zero.
        static void Postfix(HeroController __instance, (Vector3 position, string scene)? __state)
        {
            try
            {
                // Both checks are needed. With health 3 and damage 5, the prefix fills __state.
                // The position is saved only if the game's TakeDamage then leaves health at 0 or
                // below. If health stays at 3, the noted position is dropped.
                if (__state.HasValue && __instance.playerData.health <= 0)
                    PlayerDataManager.Instance.SaveSafePosition(__state.Value.position, __state.Value.scene);
            }
            catch (Exception ex)
            {
                // Errors are logged so they never escape the patched TakeDamage.
                Plugin.logger.LogError($"TakeDamage补丁错误: {ex}");
            }
        }
    }

    /// <summary>
    /// Runs after each FinishedEnteringScene call. The cooldown fields are static and shared by all
    /// calls.
    /// </summary>
    [HarmonyPatch(typeof(GameManager), "FinishedEnteringScene")]
    public class FinishedEnteringScenePatch
    {
        /// <summary>
        /// Holds the Time.time at which a return was last started. It starts at 0, so scene entries
        /// in the first three seconds of play are skipped as well.
        /// </summary>
        private static float lastTeleportTime = 0f;
        /// <summary>
        /// Example: a return started at 10.0; an entry at 12.0 gives 2 &lt; 3 and is skipped, while
        /// an entry at 13.5 passes.
        /// </summary>
        private static readonly float cooldownTime = 3f;

        static void Postfix(GameManager __instance)
        {
            try
            {
                // 检查是否有保存的安全位置
                PlayerDataManager playerDataManager = PlayerDataManager.Instance;
                // hasValidPosition false means no death position is stored, and nothing happens.
                var (savedPosition, savedScene, hasValidPosition) = playerDataManager.GetLastSafePosition();
                
                if (hasValidPosition)
                {
                    // 放宽场景检查，只要有玩家死亡记录就可以触发传送
                    string currentScene = SceneManager.GetActiveScene().name;
                    
                    // 防止频繁触发传送 - 检查是否在冷却期内
                    float currentTime = Time.time;
                    if (currentTime - lastTeleportTime < cooldownTime)
                    {
                        // Returns without clearing the record, so a later entry outside the window
                        // can still start the return.
                        return;
                    }
                    
                    // In the other-scene branch, the coroutine waits at least 2 s plus the
                    // countdown plus 3 s before loading the saved scene, which is 10 s with the
                    // default of 5. If that load ends in another FinishedEnteringScene call, it
                    // falls outside the 3-second window and can take the same-scene branch.
                    lastTeleportTime = currentTime;
                    
                    // 如果当前场景不同于安全位置记录的场景，需要先传送到正确场景
                    if (currentScene != savedScene)
                    {
                        // 延迟执行传送到死亡位置的逻辑
                        __instance.StartCoroutine(TeleportBackToDeathLocation(__instance));
                    }
                    else
                    {
                        // 在同一场景，直接设置位置
                        __instance.StartCoroutine(WaitForPlayerRespawnAndSetPosition(__instance));
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the record is kept, so a later scene entry can try again.
                Plugin.logger.LogError($"FinishedEnteringScene补丁错误: {ex}");
            }
        }
        
        // 协程：等待玩家生成后传送到死亡位置
        private static IEnumerator TeleportBackToDeathLocation(GameManager gm)
        {
            // 简单等待，避免GetFilters错误
            yield return new UnityEngine.WaitForSeconds(2f);
            
            // 先在原地显示倒计时UI（避免显示重生过渡）
            bool shouldCancel = false;
            // Yielding the nested coroutine pauses this one until the countdown ends. The lambda
            // writes the captured local shouldCancel, which is read on the next line.
            yield return gm.StartCoroutine(ShowCountdownUI((cancel) => shouldCancel = cancel));
            
            // 如果玩家按下了取消键，中止传送
            if (shouldCancel)
            {
                // Cancelling discards the record, so later scene entries don't offer the return
                // again.
                PlayerDataManager.Instance.ClearSafePosition();
                yield break;
            }
            
            // 等待场景过渡完全结束
            while (gm.IsInSceneTransition)
            {
                // Polled every 0.1 s with no upper limit.
                yield return new UnityEngine.WaitForSeconds(0.1f);
            }
            
            // 等待HeroController准备好
            HeroController heroController = HeroController.instance;
            int waitCount = 0;
            while (heroController == null && waitCount < 50) // 最多等待5秒
            {
                yield return new UnityEngine.WaitForSeconds(0.1f);
                heroController = HeroController.instance;
                waitCount++;
            }
            
            // 如果没有找到HeroController，直接清理并退出
            if (heroController == null)
            {
                // Without a hero, the record is dropped rather than kept for the next entry.
                PlayerDataManager.Instance.ClearSafePosition();
                yield break;
            }
            
            // 等待玩家完全生成，状态稳定
            waitCount = 0;
            // When the limit is reached, the coroutine continues even if the hero is still dead or
            // transitioning.
            while ((heroController.cState.dead || heroController.cState.transitioning) && waitCount < 100) // 最多等待20秒
            {
                yield return new UnityEngine.WaitForSeconds(0.2f);
                waitCount++;
            }
            
            // 额外等待确保完全加载
            yield return new UnityEngine.WaitForSeconds(3f);
            
            // 目前在正确的场景，设置位置
            try
            {
                if (heroController != null)
                {
                        // 获取保存的安全位置
                        var (lastPosition, lastScene, hasValidPosition) = PlayerDataManager.Instance.GetLastSafePosition();
                        
                        // The record is read again instead of reused from the postfix. It is not
                        // cleared on this path, so the same-scene coroutine can use it after the
                        // saved scene loads.
                        if (hasValidPosition)
                        {
                            // 做好场景转换：转换到死亡时的场景
                            gm.BeginSceneTransition(new GameManager.SceneLoadInfo
                            {
                                SceneName = lastScene,
                                HeroLeaveDirection = GlobalEnums.GatePosition.unknown,
                                EntryGateName = "",
                                EntryDelay = 0f,
                                Visualization = GameManager.SceneLoadVisualizations.Default,
                                AlwaysUnloadUnusedAssets = false
                            });
                        }
                        else
                        {
                            // 如果没有保存的场景正确数据，清理
                            PlayerDataManager.Instance.ClearSafePosition();
                        }
                }
                else
                {
                    // 如果没有锁定HeroController，直接清理
                    PlayerDataManager.Instance.ClearSafePosition();
                }
            }
            catch (Exception ex)
            {
                Plugin.logger.LogError($"传送过程中出错: {ex}");
                // Clearing after a failure stops the same broken return from being retried on
                // every scene entry.
                PlayerDataManager.Instance.ClearSafePosition();
            }
        }

        // 等待玩家生成并传送
        private static IEnumerator WaitForPlayerRespawnAndSetPosition(GameManager gm)
        {
            // 简单等待场景稳定
            yield return new UnityEngine.WaitForSeconds(2f);
            
            // 等待场景过渡完全结束
            while (gm.IsInSceneTransition || !gm.HasFinishedEnteringScene)
            {
                // Unlike the other path, this also waits for HasFinishedEnteringScene. There is no
                // time limit.
                yield return new UnityEngine.WaitForSeconds(0.1f);
            }
            
            // 等待玩家稳定生成
            HeroController heroController = null;
            int waitCount = 0;
            // The assignment inside the condition refreshes heroController before every check, so
            // after 50 failed checks it is still null.
            while ((heroController = HeroController.instance) == null && waitCount < 50) // 最多等待5秒
            {
                yield return new UnityEngine.WaitForSeconds(0.1f);
                waitCount++;
            }
            
            // 如果找不到HeroController，直接清理并退出
            if (heroController == null)
            {
                PlayerDataManager.Instance.ClearSafePosition();
                yield break;
            }
            
            // 额外等待以确保玩家完全加载
            yield return new UnityEngine.WaitForSeconds(2f);
            
            // 尝试调用FinishedEnteringScene来恢复英雄的状态
            if (heroController.cState.transitioning)
            {
                // Called only while cState.transitioning is set; otherwise the hero is left as it
                // is.
                try
                {
                    // 调用FinishedEnteringScene(bool _destroyParticles, bool _callOnTransitionComplete)来恢复英雄控制
                    heroController.FinishedEnteringScene(true, false);
                }
                catch (Exception ex)
                {
                    Plugin.logger.LogError($"调用FinishedEnteringScene时出错: {ex}");
                }
            }
            
            // Zero stands for "no teleport made". It stays zero when the record is invalid or
            // setting the position throws, and the final safety check is then skipped.
            Vector3 teleportPosition = Vector3.zero;
            
            // 执行传送
            try
            {
                // 获取保存的安全位置
                var (savedPosition, savedScene, hasValidPosition) = PlayerDataManager.Instance.GetLastSafePosition();
                
                // This path shows no countdown and moves the hero at once.
                if (hasValidPosition)
                {
                    // 直接设置位置，确保玩家正确生成在死亡位置
                    Vector3 targetPosition = savedPosition;
                    
                    // 确保目标位置是安全的
                    if (!PlayerDataManager.Instance.IsPositionSafe(savedPosition))
                    {
                        // 如果目标位置不安全，寻找安全位置
                        Vector3 safePosition = PlayerDataManager.Instance.FindSafePositionNearby(savedPosition);
                        // A zero from FindSafePositionNearby is treated as "nothing found", so the
                        // unsafe saved position is used unchanged.
                        if (safePosition != Vector3.zero)
                        {
                            targetPosition = safePosition;
                        }
                    }
                    
                    // 正确的场景，直接设置为传送位置
                    heroController.transform.position = targetPosition;
                    
                    // 保存传送位置以供后续安全检查
                    teleportPosition = targetPosition;
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged, and camera, fade and control are still restored below.
                Plugin.logger.LogError($"设置玩家位置时出错: {ex}");
            }
            
            // 传送完成后继续处理淡入淡出
            yield return new UnityEngine.WaitForSeconds(0.2f);
            
            // 获取玩家当前的位置和状态
            HeroController heroCtrl = HeroController.instance;
            // HeroController.instance is read again after the wait instead of reusing the earlier
            // reference.
            if (heroCtrl != null)
            {
                // 确保玩家可以移动/控制
                try
                {
                    // 强制重新设置英雄状态
                    heroCtrl.isHeroInPosition = false;
                }
                catch (Exception ex)
                {
                    Plugin.logger.LogError($"重置英雄位置状态时出错: {ex}");
                }
            }
            
            // 等待一小段时间让玩家位置稳定
            yield return new UnityEngine.WaitForEndOfFrame();
            
            // 手动设置相机状态来确保相机正确跟随玩家位置
            if (heroCtrl != null)
            {
                // isHeroInPosition was cleared one frame earlier. Then SendHeroInPosition is
                // called, and the camera is snapped to the hero's new position.
                try
                {
                    // 通知英雄已就位
                    heroCtrl.SendHeroInPosition(false);
                    
                    // 直接设置主相机位置（带错误保护）
                    var mainCamera = GameCameras.instance?.cameraController;
                    if (mainCamera != null)
                    {
                        mainCamera.PositionToHero(false);  // 直接设置相机位置，不重置状态
                    }
                }
                catch (Exception ex)
                {
                    // If SendHeroInPosition or the first camera call throws, only the camera
                    // positioning is tried again.
                    Plugin.logger.LogError($"相机定位时出错: {ex}");
                    
                    // 备选方案：只设置相机位置
                    var fallbackCamera = GameCameras.instance?.cameraController;
                    if (fallbackCamera != null)
                    {
                        fallbackCamera.PositionToHero(false);
                    }
                }
            }
            
            // 等待一帧后调用GameManager的方法恢复屏幕
            yield return null;
            
            // C# forbids yield return inside a try block that has a catch, so every wait in these
            // coroutines sits between the try blocks.
            try
            {
                // 恢复正常屏幕显示和游戏状态
                GameManager gmInstance = GameManager.instance;
                if (gmInstance != null)
                {
                    gmInstance.FadeSceneIn();
                }
                
                // 确保玩家控制恢复
                HeroController heroInstance = HeroController.instance;
                if (heroInstance != null)
                {
                    heroInstance.RegainControl();
                }
            }
            catch (Exception ex)
            {
                // If either call threw, the catch tries both FadeSceneIn and RegainControl again,
                // each behind its own null check.
                Plugin.logger.LogError($"屏幕恢复时出错: {ex}");
                
                // 备选方案
                GameManager gmInstance = GameManager.instance;
                if (gmInstance != null)
                {
                    gmInstance.FadeSceneIn();
                }
                
                HeroController heroInstance = HeroController.instance;
                if (heroInstance != null)
                {
                    heroInstance.RegainControl();
                }
            }
            
            // 等待确保玩家已经在位置上稳定，然后清除安全位置
            if (teleportPosition != Vector3.zero)
            {
                // 启动一个小协程来检查传送安全性
                yield return GameManager.instance.StartCoroutine(CheckTeleportSafetyAfterDelay(teleportPosition));
            }
            
            // 清除安全位置数据
            PlayerDataManager.Instance.ClearSafePosition();
        }
        
        // 检查传送后的安全性
        private static IEnumerator CheckTeleportSafetyAfterDelay(Vector3 originalPosition)
        {
            // After the wait, tests whether the hero's collider box overlaps anything on the
            // Terrain layer; if it does, moves the hero to
            // FindSafePositionNearby(originalPosition). Exits quietly when there is no hero or no
            // Collider2D.
            yield return new UnityEngine.WaitForSeconds(0.1f); // 等待100ms确保位置稳定
            
            try
            {
                // 如果存在，锁定英雄控制器
                HeroController heroController = HeroController.instance;
                if (heroController == null)
                {
                    yield break;
                }
                
                // 获取英雄的碰撞体
                Collider2D heroCollider = heroController.GetComponent<Collider2D>();
                if (heroCollider == null)
                {
                    yield break;
                }
                
                // 检查当前位置是否有碰撞体
                int groundLayerMask = LayerMask.GetMask("Terrain");
                // Uses the collider's world bounds, an angle of 0 and only the Terrain layer mask;
                // the result is one overlapping collider or null.
                Collider2D overlapping = Physics2D.OverlapBox(
                    heroCollider.bounds.center, 
                    heroCollider.bounds.size, 
                    0f, 
                    groundLayerMask
                );
                
                if (overlapping != null)
                {
                    // 如果检测到碰撞，寻找一个安全的附近位置作为备选
                    Vector3 safePosition = PlayerDataManager.Instance.FindSafePositionNearby(originalPosition);
                    if (safePosition != Vector3.zero)
                    {
                        // When the nearby search returns zero, the hero stays where it is.
                        heroController.transform.position = safePosition;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace.
                Plugin.logger.LogError("传送安全检查错误: " + ex.Message);
            }
        }

        // 显示倒计时UI
        private static IEnumerator ShowCountdownUI(Action<bool> onComplete)
        {
            // 获取配置值
            int countdown = Plugin.countdownTime.Value;
            // If countdown is below 1, the loop never runs: the canvas is created and destroyed in
            // the same frame, and the callback receives false.
            KeyCode cancelKeyCode = Plugin.cancelKey.Value;
            
            // 检查当前语言是否为中文
            bool isChineseLanguage = false;
            try
            {
                // Any exception while reading the language falls back to English text.
                isChineseLanguage = FontManager.CurrentLanguage == LanguageCode.ZH;
            }
            catch
            {
                isChineseLanguage = false;
            }
            
            // 获取字体 - 直接使用基于原版游戏字体的方法
            Font titleFont = null;
            try
            {
                // 尝试获取游戏中原有的字体
                Font[] allFonts = Resources.FindObjectsOfTypeAll<Font>();
                // Tries each substring in turn against font names, taking the first match, and
                // ends at Unity's built-in LegacyRuntime.ttf.
                titleFont = allFonts.FirstOrDefault(f => f.name.Contains("TrajanPro-Regular"))
                         ?? allFonts.FirstOrDefault(f => f.name.Contains("Trajan")) 
                         ?? allFonts.FirstOrDefault(f => f.name.Contains("Arial"))
                         ?? Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            }
            catch (Exception ex)
            {
                Plugin.logger.LogError($"字体加载失败: {ex.Message}");
                // The same built-in font is used when the search throws.
                titleFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            }
            
            // 创建Canvas用于显示倒计时文本
            GameObject canvasObj = new GameObject("CountdownCanvas");
            Canvas canvas = canvasObj.AddComponent<Canvas>();
            // An overlay canvas draws directly over the screen, whatever the camera is.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // short.MaxValue is the highest value sortingOrder accepts, so no other canvas can draw
            // above this one.
            canvas.sortingOrder = short.MaxValue; // 确保在最上面显示
            canvas.overrideSorting = true;
            
            // 添加CanvasScaler组件来确保在不同分辨率下正常显示
            CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Sizes scale from 1920x1080, so at 3840x2160 the 65-point text and its 1200x500 box
            // render twice as large.
            scaler.referenceResolution = new Vector2(1920, 1080);
            
            // 添加GraphicRaycaster以确保Canvas可以接收点击事件
            canvasObj.AddComponent<GraphicRaycaster>();
            
            // Keeps the canvas alive if a scene loads during the countdown; only the Destroy after
            // the loop removes it.
            UnityEngine.Object.DontDestroyOnLoad(canvasObj);
            
            // 创建背景
            GameObject background = new GameObject("Background");
            background.transform.SetParent(canvasObj.transform, false);
            Image bgImage = background.AddComponent<Image>();
            // Half-transparent black that dims the game behind the text.
            bgImage.color = new Color(0, 0, 0, 0.5f);
            RectTransform bgRect = background.GetComponent<RectTransform>();
            bgRect.anchorMin = Vector2.zero;
            bgRect.anchorMax = Vector2.one;
            bgRect.offsetMin = Vector2.zero;
            // Anchors at 0 and 1 with zero offsets stretch the background across the whole canvas.
            bgRect.offsetMax = Vector2.zero;
            
            // 创建文本
            GameObject textObj = new GameObject("CountdownText");
            textObj.transform.SetParent(canvasObj.transform, false);
            Text countdownText = textObj.AddComponent<Text>();
            countdownText.font = titleFont;
            countdownText.fontSize = 65; // 设置固定字体大小
            countdownText.color = Color.white;
            countdownText.alignment = TextAnchor.MiddleCenter;
            // Rich text is needed for the <color> and <b> tags used in the loop.
            countdownText.supportRichText = true;  // 启用富文本支持
            
            // 设置初始文本
            if (isChineseLanguage)
            {
                // The loop's first pass replaces this text before a frame is drawn, unless
                // countdown is below 1.
                countdownText.text = $"{countdown}秒后回到原地\n按{cancelKeyCode}或手柄B键取消";
            }
            else
            {
                countdownText.text = $"Teleporting back in {countdown} seconds\nPress {cancelKeyCode} or Gamepad B to cancel";
            }
            
            // 添加阴影使文本更清晰
            Shadow textShadow = textObj.AddComponent<Shadow>();
            textShadow.effectColor = Color.black;
            textShadow.effectDistance = new Vector2(2, -2);
            
            RectTransform textRect = textObj.GetComponent<RectTransform>();
            textRect.anchorMin = new Vector2(0.5f, 0.5f);
            textRect.anchorMax = new Vector2(0.5f, 0.5f);
            textRect.anchoredPosition = Vector2.zero;
            textRect.sizeDelta = new Vector2(1200, 500);
            
            // 倒计时循环
            bool shouldCancel = false;
            // A countdown of 5 shows 5, 4, 3, 2, 1, about one second each.
            for (int i = countdown; i >= 1; i--)
            {
                if (isChineseLanguage)
                {
                    countdownText.text = $"<color=red><b>{i}</b></color>秒后回到原地\n按{cancelKeyCode}或手柄B键取消";
                }
                else
                {
                    countdownText.text = $"Teleporting back in <color=red><b>{i}</b></color> seconds\nPress {cancelKeyCode} or Gamepad B to cancel";
                }
                
                // 在每秒内检查取消键（更灵敏的检测）
                for (float timer = 0; timer < 1f; )
                {
                    // 检查键盘或手柄的取消键
                    if (Input.GetKeyDown(cancelKeyCode) || Input.GetKeyDown(KeyCode.JoystickButton1))
                    {
                        shouldCancel = true;
                        // This break leaves only the inner loop; the check below then ends the
                        // countdown.
                        break;
                    }
                    
                    // Adds each frame's deltaTime, so every number stays up for about one second
                    // of game time, rounded up to whole frames.
                    timer += Time.deltaTime;
                    
                    // 等待一帧
                    yield return null;
                }
                
                if (shouldCancel)
                    break;
            }
            
            // 隐藏Canvas
            UnityEngine.Object.Destroy(canvasObj);
            
            // 通知回调
            onComplete?.Invoke(shouldCancel);
        }
    }
}
