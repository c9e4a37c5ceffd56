/*
 * Costs its user every item they hold and adds pointsToGive to the opponent's score. The two steps
 * are guarded separately, so a missing distributor still lets the points through and a missing
 * card controller still lets the items go.
 */
using UnityEngine;
using MireNex.Game;
using MireNex.Interaction;

namespace MireNex.Items
{
    public class MaldicionOni : BaseItem
    {
        [Header("SFX")]
        [SerializeField] private AudioClip useSFX;
        /// <summary>
        /// Added straight to the score field; with the default 12, an AI score of 9 becomes 21.
        /// </summary>
        [SerializeField] private int pointsToGive = 12;

        protected override void ExecuteAction(bool isPlayer)
        {
            if (GameManager.Instance == null) return;

            // 1. Destroy all items the user has
            if (GameManager.Instance.itemDistributor != null)
            {
                GameManager.Instance.itemDistributor.ClearAllItems(isPlayer);
                Debug.Log($"MaldicionOni: All items cleared for {(isPlayer ? "Player" : "AI")}.");
            }

            // 2. Give points to the opponent
            if (GameManager.Instance.cardController != null)
            {
                if (isPlayer)
                {
                    GameManager.Instance.cardController.aiScore += pointsToGive;
                }
                else
                {
                    GameManager.Instance.cardController.playerScore += pointsToGive;
                }
                
                // The sound plays only when the score step runs.
                AudioSource.PlayClipAtPoint(useSFX, Camera.main.transform.position);
                Debug.Log($"MaldicionOni: Added {pointsToGive} points to {(isPlayer ? "AI" : "Player")}.");
            }
        }
    }
}
