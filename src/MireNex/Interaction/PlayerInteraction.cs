/*
 * Every frame casts a ray from the camera, keeps the InteractableObject it hits as the current
 * selection, and calls Interact on it when the left mouse button is pressed. Selection runs before
 * input in the same frame, so a click acts on what is under the aim in that frame. Switching
 * targets deselects the old one before selecting the new one, and losing the hit clears the
 * selection.
 */
using UnityEngine;
using DG.Tweening;

namespace MireNex.Interaction
{
    public class PlayerInteraction : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private LayerMask interactableLayer;
        [SerializeField] private float interactionDistance = 5f;
        [SerializeField] private Camera playerCamera;

        private InteractableObject _currentInteractable;

        private void Start()
        {
            if (playerCamera == null)
            {
                // Falls back to the camera tagged as main.
                playerCamera = Camera.main;
            }
        }

        private void Update()
        {
            HandleSelection();
            HandleInteractionInput();
        }

        private void HandleSelection()
        {
            Ray ray;
            // With a free cursor the ray follows the mouse; with a locked or confined cursor it
            // goes through the screen centre.
            if (Cursor.lockState == CursorLockMode.None)
            {
                ray = playerCamera.ScreenPointToRay(Input.mousePosition);
            }
            else
            {
                ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            }
            RaycastHit hit;

            // Only colliders on the interactable layers within interactionDistance count, and a
            // hit collider without an InteractableObject also clears the selection.
            if (Physics.Raycast(ray, out hit, interactionDistance, interactableLayer))
            {
                InteractableObject interactable = hit.collider.GetComponent<InteractableObject>();

                if (interactable != null)
                {
                    // The comparison keeps OnSelect from restarting its tween every frame while
                    // the aim stays on one object.
                    if (interactable != _currentInteractable)
                    {
                        if (_currentInteractable != null)
                        {
                            _currentInteractable.OnDeselect();
                        }

                        _currentInteractable = interactable;
                        _currentInteractable.OnSelect();
                    }
                }
                else
                {
                    ClearSelection();
                }
            }
            else
            {
                ClearSelection();
            }
        }

        private void HandleInteractionInput()
        {
            if (_currentInteractable != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    playerCamera.DOShakePosition(0.1f, 0.2f, vibrato: 1, randomness: 90, randomnessMode: ShakeRandomnessMode.Harmonic);
                    _currentInteractable.Interact();
                }
            }
        }

        private void ClearSelection()
        {
            if (_currentInteractable != null)
            {
                _currentInteractable.OnDeselect();
                _currentInteractable = null;
            }
        }
    }
}
