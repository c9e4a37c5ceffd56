/*
 * Turns on GameManager's lucky-dice flag and plays its sound; nothing happens when no GameManager
 * instance exists.
 */
using UnityEngine;
using MireNex.Game;
using MireNex.Interaction;

namespace MireNex.Items
{
    public class DadosSuerte : BaseItem
    {
        [Header("SFX")]
        [SerializeField] private AudioClip luckyDiceSFX;

        protected override void ExecuteAction(bool isPlayer)
        {
            if (GameManager.Instance != null)
            {
                AudioSource.PlayClipAtPoint(luckyDiceSFX, Camera.main.transform.position);
                // The flag is only set here; its effect lies with whatever reads
                // IsLuckyDiceActive.
                GameManager.Instance.IsLuckyDiceActive = true;
                Debug.Log("Lucky Dice activated! High risk, high reward for this round.");
            }
        }
    }
}
