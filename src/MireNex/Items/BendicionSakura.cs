/*
 * An item whose use only logs a message; PlayActivationSound is public so other code can play its
 * clip, and it does nothing when no clip is assigned.
 */
using UnityEngine;
using MireNex.Interaction;

namespace MireNex.Items
{
    public class BendicionSakura : BaseItem
    {
        [Header("Audio Settings")]
        [SerializeField] private AudioClip activationSound;

        protected override void ExecuteAction(bool isPlayer)
        {
            Debug.Log("Bendicion Sakura: This item protects you from death once while in your inventory.");
        }

        public void PlayActivationSound()
        {
            if (activationSound != null)
            {
                AudioSource.PlayClipAtPoint(activationSound, Camera.main.transform.position);
            }
        }
    }
}
