/*
 * Keeps a single persistent component that remembers the player's last safe position and scene,
 * and tests positions against terrain. The Instance getter finds or creates the component. Awake
 * keeps only the first copy and creates the logger, and OnDestroy releases the static reference.
 * SaveSafePosition, GetLastSafePosition and ClearSafePosition share the three public fields.
 * IsPositionSafe and FindSafePositionNearby both test a box the size of the hero's collider bounds
 * against the Terrain layer.
 */
using System;
using UnityEngine;
using BepInEx.Logging;
using Logger = BepInEx.Logging.Logger;

namespace Silk_SomeMOD
{
    public class PlayerDataManager : MonoBehaviour
    {
        [Header("传送位置信息")]
        public Vector3 lastSafePosition = Vector3.zero;
        public string lastSafeScene = "";
        /// <summary>
        /// Only SaveSafePosition sets this to true; while it is false, the position and scene hold
        /// their zero and empty defaults.
        /// </summary>
        public bool hasValidPosition = false;
        
        // 单例模式
        private static PlayerDataManager _instance;
        public static PlayerDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // An existing component in the loaded scenes is reused before a new GameObject
                    // is created.
                    _instance = FindFirstObjectByType<PlayerDataManager>();
                    if (_instance == null)
                    {
                        GameObject obj = new GameObject("PlayerDataManager");
                        // AddComponent runs Awake at once, so Awake sets the static reference and
                        // creates the logger before this assignment.
                        _instance = obj.AddComponent<PlayerDataManager>();
                        DontDestroyOnLoad(obj);
                    }
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Assigned only in Awake, and every method that logs uses it.
        /// </summary>
        private ManualLogSource logger;

        void Awake()
        {
            // A second copy destroys its own GameObject, so the first instance is the one that
            // survives scene loads.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            
            _instance = this;
            DontDestroyOnLoad(gameObject);
            logger = Logger.CreateLogSource("PlayerDataManager");
            logger.LogInfo("PlayerDataManager initialized");
        }

        // 保存最后的安全位置
        public void SaveSafePosition(Vector3 position, string sceneName)
        {
            lastSafePosition = position;
            lastSafeScene = sceneName;
            hasValidPosition = true;
            logger.LogInfo($"Saved safe position: {position} in scene: {sceneName}");
        }

        // 获取最后的安全位置
        public (Vector3 position, string sceneName, bool valid) GetLastSafePosition()
        {
            // Callers should check valid before using the position, because a cleared state
            // returns zero and an empty scene name.
            return (lastSafePosition, lastSafeScene, hasValidPosition);
        }
        
        // 清除保存的位置数据
        public void ClearSafePosition()
        {
            lastSafePosition = Vector3.zero;
            lastSafeScene = "";
            hasValidPosition = false;
            logger.LogInfo("Cleared safe position data");
        }
        
        // 检查位置是否安全（没有地形碰撞）
        public bool IsPositionSafe(Vector3 position)
        {
            try
            {
                // 检查玩家碰撞器
                HeroController hero = HeroController.instance;
                // With no hero, no collider, or an exception, the check returns true instead of
                // blocking the caller.
                if (hero == null)
                    return true; // 如果没有玩家控制器，认为安全
                
                Collider2D playerCollider = hero.GetComponent<Collider2D>();
                if (playerCollider == null)
                    return true; // 如果没有碰撞器，认为安全
                
                // 检查地形碰撞
                int terrainLayerMask = LayerMask.GetMask("Terrain");
                // The box is centred on the position with angle 0. For example, a collider of size
                // (1,2) tested at (5,3) covers x 4.5 to 5.5 and y 2 to 4. Any Terrain collider
                // inside that box makes the position unsafe.
                Collider2D terrainCollider = Physics2D.OverlapBox(
                    position, 
                    playerCollider.bounds.size, 
                    0, 
                    terrainLayerMask
                );
                
                bool isSafe = terrainCollider == null;
                logger.LogInfo($"位置安全检查: {position} -> {(isSafe ? "安全" : "不安全")}");
                return isSafe;
            }
            catch (Exception e)
            {
                logger.LogInfo($"检查位置安全性时发生错误: {e.Message}");
                return true; // 出错时认为安全
            }
        }
        
        // 寻找安全的传送位置（避开地形）
        public Vector3 FindSafePositionNearby(Vector3 originalPosition)
        {
            try
            {
                HeroController hero = HeroController.instance;
                // Without a hero or collider, the input comes back unchanged, whereas a failed
                // search returns zero.
                if (hero == null)
                    return originalPosition;
                
                Collider2D playerCollider = hero.GetComponent<Collider2D>();
                if (playerCollider == null)
                    return originalPosition;
                
                int terrainLayerMask = LayerMask.GetMask("Terrain");
                
                // 搜索周围的安全位置
                Vector3[] searchOffsets = {
                    new Vector3(0, 1, 0),    // 上
                    new Vector3(0, -1, 0),   // 下
                    new Vector3(-1, 0, 0),   // 左
                    new Vector3(1, 0, 0),    // 右
                    new Vector3(-1, 1, 0),   // 左上
                    new Vector3(1, 1, 0),    // 右上
                    new Vector3(-1, -1, 0),  // 左下
                    new Vector3(1, -1, 0)    // 右下
                };
                
                // Offsets are tried in this fixed order and the first clear one wins; the original
                // position itself is never tested. For example, from (10,4,0) with the tile above
                // blocked and the one below clear, the result is (10,3,0).
                foreach (Vector3 offset in searchOffsets)
                {
                    Vector3 testPosition = originalPosition + offset;
                    Collider2D terrainCollider = Physics2D.OverlapBox(
                        testPosition,
                        playerCollider.bounds.size,
                        0,
                        terrainLayerMask
                    );
                    
                    if (terrainCollider == null)
                    {
                        logger.LogInfo($"找到安全位置: {originalPosition} -> {testPosition}");
                        return testPosition;
                    }
                }
                
                // 如果找不到安全位置，返回零向量
                logger.LogInfo($"在位置 {originalPosition} 附近未找到安全位置");
                // Zero is returned when all eight neighbours overlap terrain, and also when an
                // exception occurs.
                return Vector3.zero;
            }
            catch (Exception e)
            {
                logger.LogInfo($"寻找安全位置时发生错误: {e.Message}");
                return Vector3.zero; // 出错时返回零向量
            }
        }
        
        // 重置玩家数据
        public void OnGameReset()
        {
            // 清除保存的位置
            ClearSafePosition();
            logger.LogInfo("Player data reset for new game/save");
        }
        
        // 清除单例实例
        private void OnDestroy()
        {
            // Only the registered instance clears the reference, so a duplicate destroyed in Awake
            // leaves the live one in place.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
