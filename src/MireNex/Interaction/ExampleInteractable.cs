/*
 * Flashes the object's material to a set colour for half a second on interaction, then restores
 * the colour read at start.
 */
using UnityEngine;

namespace MireNex.Interaction
{
    public class ExampleInteractable : InteractableObject
    {
        [SerializeField] private Color interactionColor = Color.green;
        private MeshRenderer _renderer;
        private Color _originalColor;

        protected override void Start()
        {
            base.Start();
            _renderer = GetComponent<MeshRenderer>();
            if (_renderer != null)
            {
                // Reading renderer.material gives this object its own material copy, so the flash
                // does not recolour objects sharing the material.
                _originalColor = _renderer.material.color;
            }
        }

        public override void Interact(bool isPlayer = true)
        {
            Debug.Log("Interacting with: " + objectName);

            if (_renderer != null)
            {
                _renderer.material.color = interactionColor;
                // Invoke finds the method by its name string, so renaming ResetColor stops the
                // colour from being restored.
                Invoke("ResetColor", 0.5f);
            }
        }

        private void ResetColor()
        {
            if (_renderer != null)
            {
                _renderer.material.color = _originalColor;
            }
        }
    }
}
