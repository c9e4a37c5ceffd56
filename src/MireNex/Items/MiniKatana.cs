/*
 * Halves one card's value, rounding up. For the player, it frees the cursor, disables the camera
 * controller and tweens the camera to the same tagged viewpoint BandanaShinobi uses first. The
 * next card click, on either side, halves that card, and EndAction tweens the camera back and
 * destroys the item. The AI path halves its own highest card at once. _isItemActive and
 * _isPlayerAction together decide whether the click handler acts.
 */
using UnityEngine;
using System.Linq;
using MireNex.Game;
using MireNex.Interaction;
using DG.Tweening;
using MireNex.Player;

namespace MireNex.Items
{
    public class MiniKatana : BaseItem
    {
        [Header("SFX")]
        [SerializeField] private AudioClip miniKatanaSFX;
        [Header("MiniKatana Settings")]
        [SerializeField] private float moveDuration = 1.0f;

        private Camera _mainCam;
        private Vector3 _originalCamPos;
        private Quaternion _originalCamRot;
        private MonoBehaviour _cameraController;
        private bool _isItemActive = false;
        /// <summary>
        /// Records which side used the item; EndAction reads it to decide whether there is a camera
        /// pose to restore.
        /// </summary>
        private bool _isPlayerAction = false;

        private Transform _cameraPos1;
        private Transform _lookAtTarget;

        protected override void Start()
        {
            base.Start();
            // Keeps the object alive after use so the click handler and return tween can run; each
            // path that completes destroys it itself.
            destroyOnUse = false;
        }

        protected override void ExecuteAction(bool isPlayer)
        {
            CardGameController controller = GameManager.Instance.cardController;
            if (controller == null) return;
            // One card on either side is enough to activate.
            bool anyCards = controller.playerCardSlots.Any(slot => slot != null && slot.childCount > 0) ||
                            controller.aiCardSlots.Any(slot => slot != null && slot.childCount > 0);
            if (!anyCards)
            {
                Debug.Log("MiniKatana: No cards available to halve.");
                return;
            }

            // Play mini katana sound
            AudioSource.PlayClipAtPoint(miniKatanaSFX, Camera.main.transform.position);

            _isPlayerAction = isPlayer;

            if (isPlayer)
            {
                ExecutePlayerAction();
            }
            else
            {
                ExecuteAIAction();
            }
        }

        private void ExecutePlayerAction()
        {
            _mainCam = Camera.main;
            _originalCamPos = _mainCam.transform.position;
            _originalCamRot = _mainCam.transform.rotation;
            _cameraController = _mainCam.GetComponent<CameraController>();
            if (_cameraController != null)
                _cameraController.enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            _isItemActive = true;

            _cameraPos1 = GameObject.FindGameObjectWithTag("ShinobiCamPos1")?.transform;
            _lookAtTarget = GameObject.FindGameObjectWithTag("ShinobiLookAtTarget")?.transform;
            // On a missing tag, EndAction runs with _isPlayerAction already true, so the camera
            // tweens back to the pose just captured, control and the cursor lock come back, and
            // the item is destroyed.
            if (_cameraPos1 == null || _lookAtTarget == null)
            {
                Debug.LogError("MiniKatana: ShinobiCamPos1 or ShinobiLookAtTarget not found!");
                EndAction(); // Restore camera/cursor and destroy
                return;
            }

            _mainCam.transform.DOMove(_cameraPos1.position, moveDuration).SetEase(Ease.InOutQuad);
            // There is no OnComplete here: clicks are accepted as soon as _isItemActive is set,
            // even while the camera is moving.
            _mainCam.transform.DORotateQuaternion(Quaternion.LookRotation(_lookAtTarget.position - _cameraPos1.position), moveDuration).SetEase(Ease.InOutQuad)
                .OnUpdate(() => {
                    _mainCam.transform.LookAt(_lookAtTarget);
                });
        }

        private void ExecuteAIAction()
        {
            CardGameController controller = GameManager.Instance.cardController;
            if (controller == null) return;
            
            // Find AI's highest value card to maximize impact
            Card bestCard = null;
            var aiCards = controller.aiCardSlots.SelectMany(slot => slot.GetComponentsInChildren<Card>()).ToList();
            
            if (aiCards.Count > 0)
            {
                // The highest card is chosen, so the AI removes the most points from its own hand:
                // a 9 becomes 5.
                bestCard = aiCards.OrderByDescending(c => c.Value).First();
            }
            
            if (bestCard != null)
            {
                // Dividing by 2f keeps the fraction so CeilToInt rounds up: 7 gives 4, 1 stays 1
                // and 0 stays 0.
                int newValue = Mathf.CeilToInt(bestCard.Value / 2f);
                controller.ModifyCardValue(bestCard, newValue);
                Debug.Log($"AI used MiniKatana on {(bestCard.transform.IsChildOf(controller.playerCardSlots[0].parent) ? "Player" : "AI")} card. New value: {newValue}");
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        private void OnEnable() { CardInteractable.OnCardInteract += OnCardClicked; }
        private void OnDisable() { CardInteractable.OnCardInteract -= OnCardClicked; }
        private void OnCardClicked(Card card)
        {
            // No ownership check follows, so a card on either side can be halved.
            if (!_isItemActive || !_isPlayerAction || card == null) return;
            int newValue = Mathf.CeilToInt(card.Value / 2f);
            // Play mini katana sound
            AudioSource.PlayClipAtPoint(miniKatanaSFX, Camera.main.transform.position);
            card.PlayKatanaVFX();
            GameManager.Instance.cardController.ModifyCardValue(card, newValue);
            EndAction();
        }

        private void EndAction()
        {
            // Clicks stop counting at once, while the camera still animates back.
            _isItemActive = false;
            // Only the player path moved the camera; the AI path has no saved pose and just
            // destroys the object.
            if (_isPlayerAction)
            {
                _mainCam.transform.DOMove(_originalCamPos, moveDuration).SetEase(Ease.InOutQuad);
                _mainCam.transform.DORotateQuaternion(_originalCamRot, moveDuration).SetEase(Ease.InOutQuad)
                    .OnComplete(() => {
                        if (_cameraController != null)
                            _cameraController.enabled = true;
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                        Destroy(this.gameObject);
                    });
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
