using MireNex.Game;
using UnityEngine;

namespace MireNex.Interaction
{
    public abstract class BaseItem : InteractableObject
    {
        [Header("Item Settings")]
        [Tooltip("If true, the item will be destroyed after its action is executed.")]
        [SerializeField] protected bool destroyOnUse = true;

        protected abstract void ExecuteAction(bool isPlayer);

        /// <summary>
        /// A suppressed side, player or AI, gets no action and no destruction, so the item stays on
        /// the table for later use.
        /// </summary>
        public override void Interact(bool isPlayer = true)
        {
            if (GameManager.Instance != null && (isPlayer ? GameManager.Instance.IsPlayerSuppressed : GameManager.Instance.IsAISuppressed))
            {
                Debug.Log("Interaction suppressed for item: " + objectName);
                return;
            }

            Debug.Log("Interacting with item: " + objectName);
            ExecuteAction(isPlayer);

            // Destruction happens after the action, so an action that throws leaves the item in
            // place.
            if (destroyOnUse)
            {
                DestroyItem();
            }
        }

        protected virtual void DestroyItem()
        {
            Object.Destroy(gameObject);
        }
    }
}
