/*
 * Turns a click on a table object into a draw or stand request to the card game controller, then
 * plays a sound and an animation. The controller is looked up in the scene at start when none is
 * assigned; without one, a click does nothing.
 */
using UnityEngine;
using MireNex.Interaction;

namespace MireNex.Game
{
    public class CardActionInteractable : InteractableObject
    {
        [Header("Card Action")]
        [SerializeField] private CardActionType actionType;
        [SerializeField] private CardGameController cardController;

        [Header("References")]
        [SerializeField] private Animator _timbreAnimator;

        [Header("SFX")]
        [SerializeField] private AudioClip timbreSFX;

        protected override void Start()
        {
            base.Start();

            if (cardController == null)
            {
                cardController = FindFirstObjectByType<CardGameController>();
            }
        }

        public override void Interact(bool isPlayer = true)
        {
            if (cardController == null)
            {
                return;
            }

            switch (actionType)
            {
                case CardActionType.Draw:
                    cardController.PlayerActionDraw();
                    break;
                case CardActionType.Stand:
                    cardController.PlayerActionStand();
                    break;
            }

            // The sound and animation run even when the controller ignored the request, for
            // example outside the player's turn or after the player stood.
            AudioSource.PlayClipAtPoint(timbreSFX, Camera.main.transform.position);
            _timbreAnimator.Play("Action");
        }
    }
}
