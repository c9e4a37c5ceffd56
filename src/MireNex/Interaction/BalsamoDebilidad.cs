/*
 * Lowers the score of whichever side used the item by a small random amount, then plays the item's
 * sound at the main camera's position.
 */
using UnityEngine;
using MireNex.Game;

namespace MireNex.Interaction
{
    public class BalsamoDebilidad : BaseItem
    {
        [Header("SFX")]
        [SerializeField] AudioClip balsamoDebilidadSFX;
        protected override void ExecuteAction(bool isPlayer)
        {
            // Integer Random.Range excludes its maximum, so this takes away 1, 2 or 3 points.
            int points = Random.Range(1, 4);
        
            if (isPlayer)
            {
                GameManager.Instance.cardController.playerScore -= points;
            }
            else
            {
                GameManager.Instance.cardController.aiScore -= points;
            }
            
            AudioSource.PlayClipAtPoint(balsamoDebilidadSFX, Camera.main.transform.position);
        }
    }
}
