/*
 * Carries a card's value for score arithmetic and switches on a named effect child when asked.
 */
using UnityEngine;

namespace MireNex.Game
{
    public class Card : MonoBehaviour
    {
        public int Value { get; set; }

        public void PlayKatanaVFX()
        {
            // Find with a plain name searches only direct children, so the effect object must sit
            // right under the card.
            Transform vfxChild = transform.Find("VFX_KatanaAnimation");
            if (vfxChild != null)
            {
                vfxChild.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogWarning("VFX_KatanaAnimation not found on card " + gameObject.name);
            }
        }
    }
}
