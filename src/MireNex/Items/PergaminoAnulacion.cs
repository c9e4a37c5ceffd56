/*
 * Item that plays a sound and sets GameManager's IsPergaminoActive flag, following the shared
 * suppression and destroy-on-use rules.
 */
using MireNex.Game;
using MireNex.Interaction;
using UnityEngine;

namespace MireNex.Items
{
    public class PergaminoAnulacion : BaseItem
    {
        [Header("SFX")]
        [SerializeField] private AudioClip pergaminoSFX;

        protected override void ExecuteAction(bool isPlayer)
        {
            // Without a GameManager nothing happens here, yet the item is still destroyed when
            // destroyOnUse is set.
            if (GameManager.Instance != null)
            {
                AudioSource.PlayClipAtPoint(pergaminoSFX, Camera.main.transform.position);
                GameManager.Instance.IsPergaminoActive = true;
                Debug.Log("Pergamino de Anulación activated! Oni's expression is now visible.");
            }
        }
    }
}
