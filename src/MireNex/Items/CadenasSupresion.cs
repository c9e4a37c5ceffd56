/*
 * Sets a suppression flag on GameManager for whichever side is not taking its turn when the item
 * is used.
 */
using UnityEngine;
using MireNex.Game;
using MireNex.Interaction;

namespace MireNex.Items
{
    public class CadenasSupresion : BaseItem
    {
        [SerializeField] private AudioClip _useSFX;
        protected override void ExecuteAction(bool isPlayer)
        {
            if (GameManager.Instance == null) return;
            
            // The target comes from the current turn, so the isPlayer argument is not read.
            GameState currentState = GameManager.Instance.GetCurrentState();
            AudioSource.PlayClipAtPoint(_useSFX, Camera.main.transform.position);
            
            // In any other state no flag is set, though the sound has already played.
            if (currentState == GameState.PlayerTurn)
            {
                GameManager.Instance.IsAISuppressed = true;
                Debug.Log("Cadenas de Supresión: AI is now suppressed for the rest of the round.");
            }
            else if (currentState == GameState.AITurn)
            {
                GameManager.Instance.IsPlayerSuppressed = true;
                Debug.Log("Cadenas de Supresión: Player is now suppressed for the rest of the round.");
            }
        }
    }
}
