/*
 * Adds one life through GameManager, but refuses and stays on the table while lives are already
 * three or more, whoever uses it.
 */
using MireNex.Game;
using MireNex.Interaction;
using UnityEngine;

namespace MireNex.Items
{
    public class Onigiri : BaseItem
    {
        public override void Interact(bool isPlayer = true)
        {
            // Checked before base.Interact, so at full lives the item neither acts nor is
            // destroyed.
            if (GameManager.Instance != null && GameManager.Instance.PlayerLives >= 3)
            {
                Debug.Log("Onigiri: Player lives are already full (3). Item not consumed.");
                return; 
            }

            base.Interact(isPlayer);
        }

        protected override void ExecuteAction(bool isPlayer)
        {
            GameManager.Instance.AddLife(1);
            Debug.Log("Onigiri consumed! Life increased by 1.");
        }
    }
}
