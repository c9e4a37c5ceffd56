/*
 * Replaces the card controller's target score with one value picked at random from possibleScores,
 * whichever side used it.
 */
using UnityEngine;
using MireNex.Game;

namespace MireNex.Interaction
{
    public class BasculaTrucada : BaseItem
    {
        public int[] possibleScores = { 24, 27, 30 };

        protected override void ExecuteAction(bool isPlayer)
        {
            // The index runs from 0 to Length - 1, so each listed score can come up.
            GameManager.Instance.cardController.scoreToReach = possibleScores[Random.Range(0, possibleScores.Length)];
        }
    }
}
