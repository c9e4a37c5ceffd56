/*
 * Lets a player click on a card announce that card through a static event to any listener; AI
 * interactions are ignored.
 */
using MireNex.Interaction;
using UnityEngine;
using System;

namespace MireNex.Game
{
    [RequireComponent(typeof(Card))]
    public class CardInteractable : InteractableObject
    {
        /// <summary>
        /// Static, so one subscription hears clicks from every card instance.
        /// </summary>
        public static event Action<Card> OnCardInteract;
        private Card _card;

        protected override void Start()
        {
            base.Start();
            _card = GetComponent<Card>();
        }

        public override void Interact(bool isPlayer = true)
        {
            if (!isPlayer) return;

            Debug.Log($"Card Interactable: Card {_card.Value} clicked.");
            OnCardInteract?.Invoke(_card);
        }
    }
}
