/*
 * Opens the assigned pause menu when clicked, for player and AI alike, and only logs a warning
 * when none is assigned.
 */
using MireNex.UI;
using UnityEngine;

namespace MireNex.Interaction
{
    public class PauseMenuInteractable : InteractableObject
    {
        [Header("Pause Menu Settings")]
        [SerializeField] private UIPauseMenu pauseMenu;

        public override void Interact(bool isPlayer = true)
        {
            if (pauseMenu != null)
            {
                pauseMenu.OpenPauseMenu();
            }
            else
            {
                Debug.LogWarning("PauseMenuInteractable: No pauseMenu assigned.");
            }
        }
    }
}
