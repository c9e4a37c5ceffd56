/*
 * Lets a side swap one of its cards for one of the opponent's cards. For the player, it frees the
 * cursor, disables the camera controller and tweens the camera to a first tagged viewpoint. The
 * card-click handler then takes a player card, moves the camera to a second viewpoint, takes an AI
 * card, swaps the two and tweens the camera back before destroying the item. The ShinobiState
 * value decides which click is accepted, so each stage waits for its tween to finish. The AI path
 * picks a pair by its score rules and swaps at once.
 */
using UnityEngine;
using System.Linq;
using MireNex.Game;
using MireNex.Interaction;
using DG.Tweening;
using MireNex.Player;

namespace MireNex.Items
{
    public class BandanaShinobi : BaseItem
    {
        /// <summary>
        /// Seconds for each camera tween: the move to each viewpoint and the return.
        /// </summary>
        [SerializeField] private float moveDuration = 1.0f;
        [Header("Shinobi Settings")]
        [SerializeField] private Transform cameraPos1;
        [SerializeField] private Transform cameraPos2;
        [SerializeField] private Transform lookAtTarget;
        [SerializeField] private Transform aiLookAtTarget;
        [Header("SFX")]
        [SerializeField] private AudioClip activationSound;
        [SerializeField] private AudioClip cardselectionSound;
        private Camera _mainCam;
        /// <summary>
        /// Camera pose captured at activation so ExecuteSwapAndReturn can tween back to it.
        /// </summary>
        private Vector3 _originalCamPos;
        private Quaternion _originalCamRot;
        /// <summary>
        /// Held so it can be re-enabled after the return tween; stays null when the camera has no
        /// CameraController.
        /// </summary>
        private MonoBehaviour _cameraController;
        private Card _playerCard;
        private Card _aiCard;
        /// <summary>
        /// True from a player activation until the return tween completes; OnCardClicked ignores
        /// every click while it is false, so it also ignores clicks during AI use.
        /// </summary>
        private bool _isItemActive = false;
        /// <summary>
        /// ToPos1, ToPos2 and Returning are tween phases that drop clicks; only SelectingPlayer and
        /// SelectingAI accept a card.
        /// </summary>
        private enum ShinobiState { Inactive, ToPos1, SelectingPlayer, ToPos2, SelectingAI, Returning }
        private ShinobiState _state = ShinobiState.Inactive;

        protected override void Start()
        {
            base.Start();
            // Keeps the object alive after use so its tweens and click handler can finish; each
            // path that completes destroys the object itself.
            destroyOnUse = false;
        }

        protected override void ExecuteAction(bool isPlayer)
        {
            CardGameController controller = GameManager.Instance.cardController;
            if (controller == null) return;
            // A slot counts as holding a card when it has any child transform; null slots are
            // skipped.
            bool playerHasCards = controller.playerCardSlots.Any(slot => slot != null && slot.childCount > 0);
            bool aiHasCards = controller.aiCardSlots.Any(slot => slot != null && slot.childCount > 0);
            // Refusing here returns before any sound or camera change, so nothing needs undoing.
            if (!playerHasCards || !aiHasCards)
            {
                Debug.Log("BandanaShinobi: Cannot activate, both sides must have at least one card.");
                return;
            }

            // Play activation sound
            AudioSource.PlayClipAtPoint(activationSound, Camera.main.transform.position);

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
            // Animate camera to the first position
            _mainCam = Camera.main;
            _originalCamPos = _mainCam.transform.position;
            _originalCamRot = _mainCam.transform.rotation;
            // Disabling the controller keeps it from moving the camera transform while the tweens
            // run.
            _cameraController = _mainCam.GetComponent<CameraController>();
            if (_cameraController != null)
                _cameraController.enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            _isItemActive = true;
            _state = ShinobiState.ToPos1;

            // Get camera targets by tag
            cameraPos1 = GameObject.FindGameObjectWithTag("ShinobiCamPos1")?.transform;
            cameraPos2 = GameObject.FindGameObjectWithTag("ShinobiCamPos2")?.transform;
            lookAtTarget = GameObject.FindGameObjectWithTag("ShinobiLookAtTarget")?.transform;
            aiLookAtTarget = GameObject.FindGameObjectWithTag("ShinobiAILookAtTarget")?.transform;
            // On a missing tag, the state, cursor and controller set above are rolled back; the
            // object is not destroyed on this path.
            if (cameraPos1 == null || cameraPos2 == null || lookAtTarget == null || aiLookAtTarget == null)
            {
                Debug.LogError("BandanaShinobi: Camera positions or lookAtTarget not found!");
                _isItemActive = false;
                _state = ShinobiState.Inactive;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                if (_cameraController != null)
                    _cameraController.enabled = true;
                return;
            }

            // Move to pos1 while turning towards lookAtTarget
            _mainCam.transform.DOMove(cameraPos1.position, moveDuration).SetEase(Ease.InOutQuad);
            // The rotation tween aims along the look direction from the final spot, while OnUpdate
            // re-aims with LookAt every frame so the target stays centred during the move; player
            // selection opens only when this tween completes.
            _mainCam.transform.DORotateQuaternion(Quaternion.LookRotation(lookAtTarget.position - cameraPos1.position), moveDuration).SetEase(Ease.InOutQuad)
                .OnUpdate(() => {
                    _mainCam.transform.LookAt(lookAtTarget);
                })
                .OnComplete(() => {
                    _state = ShinobiState.SelectingPlayer;
                });
        }

        private void ExecuteAIAction()
        {
            CardGameController controller = GameManager.Instance.cardController;
            if (controller == null) return;

            // Get AI and player cards
            var playerCards = controller.playerCardSlots.SelectMany(slot => slot.GetComponentsInChildren<Card>()).ToList();
            var aiCards = controller.aiCardSlots.SelectMany(slot => slot.GetComponentsInChildren<Card>()).ToList();
            // This return and the no-gain return below both leave the item object in place instead
            // of destroying it.
            if (playerCards.Count == 0 || aiCards.Count == 0) return;
            Card bestPlayerCard = null;
            Card bestAICard = null;
            // When the AI is over scoreToReach, it gives away its highest card and takes the
            // player's lowest, which gives the largest drop. For example, with a score of 25
            // against 21, giving a 10 and taking a 2 leaves 17.
            if (controller.aiScore > controller.scoreToReach)
            {
                bestAICard = aiCards.OrderByDescending(c => c.Value).First(); // Lower AI score
                bestPlayerCard = playerCards.OrderBy(c => c.Value).First();
            }
            else
            {
                // Under the target, the AI offers its lowest card for the player's highest. With
                // aiScore 15, scoreToReach 21, AI lowest 3 and player highest 8: 8 > 3 and 15 - 3
                // + 8 = 20 ≤ 21, so the swap goes ahead. With a player highest of 10 the result is
                // 22, so the method returns. At exactly scoreToReach, any gain goes over, so no
                // swap happens.
                bestAICard = aiCards.OrderBy(c => c.Value).First();
                bestPlayerCard = playerCards.OrderByDescending(c => c.Value).First(); // Raise AI score
                // Only swap if the AI gains and its score after the swap stays within scoreToReach
                if (bestPlayerCard.Value <= bestAICard.Value ||
                    controller.aiScore - bestAICard.Value + bestPlayerCard.Value > controller.scoreToReach)
                {
                    // No swap that helps without busting, end the action
                    return;
                }
            }
            if (bestAICard != null && bestPlayerCard != null)
            {
                controller.SwapCards(bestPlayerCard, bestAICard);
                Debug.Log($"AI used BandanaShinobi: Swapped AI {bestAICard.Value} with Player {bestPlayerCard.Value}");
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Subscribing only while enabled ties the handler to the object's lifetime, so destroying
        /// the item unsubscribes it.
        /// </summary>
        private void OnEnable() { CardInteractable.OnCardInteract += OnCardClicked; }
        private void OnDisable() { CardInteractable.OnCardInteract -= OnCardClicked; }
        private void OnCardClicked(Card card)
        {
            if (!_isItemActive || card == null) return;
            if (_state == ShinobiState.SelectingPlayer)
            {
                // Ownership is checked by transform ancestry; a click on an AI card at this stage
                // is dropped and the stage stays open.
                if (IsPlayerCard(card))
                {
                    _playerCard = card;
                    // Play card selection sound
                    AudioSource.PlayClipAtPoint(cardselectionSound, Camera.main.transform.position);
                    MoveToPos2();
                }
                // else, ignore
            }
            else if (_state == ShinobiState.SelectingAI)
            {
                if (IsAICard(card))
                {
                    _aiCard = card;
                    // Play card selection sound
                    AudioSource.PlayClipAtPoint(cardselectionSound, Camera.main.transform.position);
                    ExecuteSwapAndReturn();
                }
                // else, ignore
            }
        }

        private void MoveToPos2()
        {
            // Setting ToPos2 before the tween blocks clicks until the camera arrives and
            // OnComplete opens AI selection.
            _state = ShinobiState.ToPos2;
            _mainCam.transform.DOMove(cameraPos2.position, moveDuration).SetEase(Ease.InOutQuad);
            _mainCam.transform.DORotateQuaternion(Quaternion.LookRotation(aiLookAtTarget.position - cameraPos2.position), moveDuration).SetEase(Ease.InOutQuad)
                .OnUpdate(() => {
                    _mainCam.transform.LookAt(aiLookAtTarget);
                })
                .OnComplete(() => {
                    _state = ShinobiState.SelectingAI;
                });
        }

        private void ExecuteSwapAndReturn()
        {
            // Set first so that clicks during the return tween match no stage and are ignored.
            _state = ShinobiState.Returning;
            if (GameManager.Instance.cardController != null)
            {
                GameManager.Instance.cardController.SwapCards(_playerCard, _aiCard);
            }
            // Animate camera back
            _mainCam.transform.DOMove(_originalCamPos, moveDuration).SetEase(Ease.InOutQuad);
            // Camera control, cursor lock and the flags come back only when the rotation tween
            // completes; destroying the object then also unsubscribes the click handler through
            // OnDisable.
            _mainCam.transform.DORotateQuaternion(_originalCamRot, moveDuration).SetEase(Ease.InOutQuad)
                .OnComplete(() => {
                    if (_cameraController != null)
                        _cameraController.enabled = true;
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                    _isItemActive = false;
                    _state = ShinobiState.Inactive;
                    Destroy(this.gameObject);
                });
        }

        /// <summary>
        /// IsChildOf is true for the slot itself or any descendant, which matches the nested search
        /// in ExecuteAIAction.
        /// </summary>
        private bool IsPlayerCard(Card card)
        {
            return GameManager.Instance.cardController.playerCardSlots.Any(slot => card.transform.IsChildOf(slot));
        }

        private bool IsAICard(Card card)
        {
            return GameManager.Instance.cardController.aiCardSlots.Any(slot => card.transform.IsChildOf(slot));
        }
    }
}
