/*
 * Shows a pause panel by scaling it horizontally out from zero with DOTween, freezing game time
 * and turning off camera control while it is open. Opening and closing both kill the panel's
 * running tween first, so a quick reopen or reclose replaces the animation in progress. Closing
 * restores time and camera control only when its shrink tween completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using MireNex.Player;

namespace MireNex.UI
{
    /// <summary>
    /// 暂停菜单管理器。
    /// </summary>
    public class UIPauseMenu : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private RectTransform menuPanel; // 菜单主面板
        [SerializeField] private float animationDuration = 0.3f;
        [SerializeField] private string mainMenuSceneName = "SC_MainMenu";
        
        private void Awake()
        {
            // 如果没有绑定，尝试自动获取当前物体的 RectTransform
            if (menuPanel == null) menuPanel = GetComponent<RectTransform>();
            
            // 初始状态：缩放为0
            menuPanel.localScale = new Vector3(0, 1, 1); // 只缩放X，形成展开效果
            // Starts hidden until OpenPauseMenu activates it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 打开暂停菜单
        /// </summary>
        public void OpenPauseMenu()
        {
            gameObject.SetActive(true);
            
            // 停止游戏逻辑 & 锁定输入
            var cameraController = Camera.main.GetComponent<CameraController>();
            if (cameraController != null) cameraController.SetControl(false);
            
            Time.timeScale = 0f; // 暂停游戏时间

            // 水平展开
            menuPanel.DOKill();
            // Time.timeScale is already 0 here, so a tween driven by scaled time would never
            // advance.
            menuPanel.DOScaleX(1f, animationDuration)
                     .SetUpdate(true) // 忽略 Time.timeScale
                     .SetEase(Ease.OutBack);
        }

        /// <summary>
        /// 关闭暂停菜单 (供 Resume 按钮调用)
        /// </summary>
        public void ClosePauseMenu()
        {
            menuPanel.DOKill();
            menuPanel.DOScaleX(0f, animationDuration)
                     .SetUpdate(true)
                     .SetEase(Ease.InBack)
                     .OnComplete(() => {
                         // Time and camera control stay frozen through the whole shrink and resume
                         // only at its end.
                         gameObject.SetActive(false);
                         Time.timeScale = 1f;
                         
                         // 恢复游戏逻辑 & 解锁输入
                         var cameraController = Camera.main.GetComponent<CameraController>();
                         if (cameraController != null) cameraController.SetControl(true);
                     });
        }

        /// <summary>
        /// 返回主菜单 (供 Main Menu 按钮调用)
        /// </summary>
        public void ReturnToMainMenu()
        {
            // timeScale is static and carries over the scene load, so leaving it at 0 would freeze
            // the main menu.
            Time.timeScale = 1f; // 切换场景前恢复时间
            SceneManager.LoadScene(mainMenuSceneName);
        }
    }
}
