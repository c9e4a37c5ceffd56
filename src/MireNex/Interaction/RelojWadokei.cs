/*
 * Plays the item's sound and asks the card controller to return the player's last card, but only
 * when both the game manager and its card controller exist; isPlayer is never read.
 */
using MireNex.Game;
using UnityEngine;

namespace MireNex.Interaction
{
    public class RelojWadokei : BaseItem
    {
        [Header("SFX")]
        [SerializeField] AudioClip wadokeiSFX;
        protected override void ExecuteAction(bool isPlayer)
        {
            if (GameManager.Instance != null && GameManager.Instance.cardController != null)
            {
                AudioSource.PlayClipAtPoint(wadokeiSFX, Camera.main.transform.position);
                GameManager.Instance.cardController.ReturnLastPlayerCard();
            }
               
        }
    }
}
