/*
 * Plays the parry sound and sets the game manager's parry flag. It does nothing when no game
 * manager instance exists, and it ignores which side used it.
 */
using MireNex.Game;
using UnityEngine;

namespace MireNex.Interaction
{
    public class ParryItem : BaseItem
    {
        [Header("SFX")]
        [SerializeField] AudioClip parrySFX;
        protected override void ExecuteAction(bool isPlayer)
        {
            if (GameManager.Instance != null)
            {
                AudioSource.PlayClipAtPoint(parrySFX, Camera.main.transform.position);
                GameManager.Instance.IsParrying = true;
                Debug.Log("Parry activated!");
            }
        }
    }
}
