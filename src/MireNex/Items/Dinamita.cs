/*
 * Asks the item distributor to destroy the last item held by the user's opponent.
 */
using UnityEngine;
using MireNex.Game;
using MireNex.Interaction;

namespace MireNex.Items
{
    public class Dinamita : BaseItem
    {
        [Header("SFX")]
        [SerializeField] private AudioClip dynamiteSFX;
        protected override void ExecuteAction(bool isPlayer)
        {
            // If GameManager or its distributor is missing, nothing happens, not even the sound.
            if (GameManager.Instance != null && GameManager.Instance.itemDistributor != null)
            {
                // Inverts the user flag: use by the player targets the AI's items, and use by the
                // AI targets the player's.
                bool opponentIsPlayer = !isPlayer;
                // Play dynamite sound
                AudioSource.PlayClipAtPoint(dynamiteSFX, Camera.main.transform.position);
                GameManager.Instance.itemDistributor.DestroyLastItem(opponentIsPlayer);
                Debug.Log($"Dinamita used by {(isPlayer ? "Player" : "AI")}. Targeting {(opponentIsPlayer ? "Player" : "AI")}'s last item.");
            }
        }
    }
}
