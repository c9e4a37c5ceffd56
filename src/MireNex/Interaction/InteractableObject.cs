/*
 * Base for anything the player can aim at and click: at start it hides the selection visual and
 * outline and fills the optional title and description texts, leaving the click behaviour to
 * subclasses through Interact. OnSelect and OnDeselect are called as the aim moves onto and off
 * the object, showing or hiding the outline and animating the visual's horizontal scale. The bool
 * given to Interact tells player use from AI use.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace MireNex.Interaction
{
    /// <summary>
    /// Start disables the Outline through GetComponent without a null check, so the component has
    /// to be present.
    /// </summary>
    [RequireComponent(typeof(Outline))]
    public abstract class InteractableObject : MonoBehaviour
    {
        [Header("Interaction Data")]
        [Tooltip("Name of the object to display in the UI (optional extension).")]
        [SerializeField] protected string objectName;
        [Tooltip("Description of the object to display in the UI (optional extension).")]
        [TextArea(3, 10)]
        [SerializeField] protected string objectDescription;

        [Tooltip("The visual object that appears/highlights when this item is selected.")]
        [SerializeField] protected GameObject selectionVisual;

        [Tooltip("The title text to display when this object is selected")]
        [SerializeField] protected TMP_Text titleText;

        [Tooltip("The description text to display when this object is selected")]
        [SerializeField] protected TMP_Text descriptionText;

        private Outline _outline;

        /// <summary>
        /// isPlayer defaults to true, which is what PlayerInteraction passes; AI use has to pass
        /// false.
        /// </summary>
        public abstract void Interact(bool isPlayer = true);

        protected virtual void Start()
        {
            if (selectionVisual != null)
            {
                selectionVisual.SetActive(false);
            }

            _outline = GetComponent<Outline>();
            _outline.enabled = false;

            if (titleText != null)
            {
                titleText.text = objectName;
            }
            if (descriptionText != null)
            {
                descriptionText.text = objectDescription;
            }
        }

        public virtual void OnSelect()
        {
            if (selectionVisual != null)
            {
                selectionVisual.SetActive(true);
                // Scale X snaps to 0 and then grows to 1 over 0.3 seconds, so the visual unfolds
                // sideways.
                DOTween.Sequence()
                    .Append(selectionVisual.transform.DOScaleX(0, 0f))
                    .Append(selectionVisual.transform.DOScaleX(1, 0.3f))
                    .Play();
            }

            if (_outline != null)
            {
                _outline.enabled = true;
            }
        }

        public virtual void OnDeselect()
        {
            if (selectionVisual != null)
            {
                selectionVisual.SetActive(false);
                DOTween.Sequence()
                    .Append(selectionVisual.transform.DOScaleX(1, 0f))
                    .Append(selectionVisual.transform.DOScaleX(0, 0.3f))
                    .Play();
            }

            if (_outline != null)
            {
                _outline.enabled = false;
            }
        }

        public string GetObjectName() => objectName;
    }
}
