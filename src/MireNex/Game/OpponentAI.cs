/*
 * Runs the opponent's turn. MakeMove first updates the visible mask from the rounds survived and
 * the score comparison, then picks one of three decision routines by
 * GameManager.Instance.RoundsSurvived. Each routine may first use items and then calls exactly one
 * of cardController.AIDraw or AIStand. All decisions read state held on cardController: aiScore,
 * playerScore, scoreToReach and aiDeck. Mask tiers change at rounds 3 and 6, but behaviour tiers
 * change at 3 and 10.
 */
using System;
using UnityEngine;

namespace MireNex.Game
{
    public class OpponentAI : MonoBehaviour
    {
        [Serializable]
        public class MaskSet
        {
            public GameObject neutral;
            public GameObject happy;
            public GameObject angry;

            /// <summary>
            /// Toggles every assigned expression of this tier and skips any slot left unassigned.
            /// </summary>
            public void SetAllActive(bool active)
            {
                if (neutral != null) neutral.SetActive(active);
                if (happy != null) happy.SetActive(active);
                if (angry != null) angry.SetActive(active);
            }
        }

        [Header("Mask Sets")]
        [SerializeField] private MaskSet kitsuneMasks; // 0-2 rounds
        [SerializeField] private MaskSet tenguMasks;   // 3-5 rounds
        [SerializeField] private MaskSet oniMasks;     // 6+ rounds
        
        public CardGameController cardController;
        /// <summary>
        /// Holds the last mask passed to SetMask, so the change sound plays only when the target
        /// differs, null included.
        /// </summary>
        private GameObject _lastActiveMask;

        [Header("SFX")]
        [SerializeField] private AudioClip maskChangeSFX;
        [SerializeField] private float maskChangeSFXVolume = 1f;

        public void MakeMove()
        {
            UpdateMask();

            // The behaviour thresholds differ from UpdateMask's thresholds. For example, round 7
            // wears the oni mask but still runs the medium routine.
            int rounds = GameManager.Instance.RoundsSurvived;
            
            if (rounds < 3)
            {
                ExecuteBasicBehavior();
            }
            else if (rounds < 10)
            {
                ExecuteMediumBehavior();
            }
            else
            {
                ExecuteAdvancedBehavior();
            }
        }

        private void UpdateMask()
        {
            int rounds = GameManager.Instance.RoundsSurvived;
            MaskSet currentSet;

            if (rounds < 3) currentSet = kitsuneMasks;
            else if (rounds < 6) currentSet = tenguMasks;
            else currentSet = oniMasks;

            GameObject targetMask;

            // From round 3 on, the expressions react to the score only while IsPergaminoActive is
            // set; otherwise the tier's neutral mask is shown. Rounds 0 to 2 always react.
            if (rounds >= 3 && !GameManager.Instance.IsPergaminoActive)
            {
                targetMask = currentSet.neutral;
            }
            else
            {
                // Behind shows angry, ahead shows happy and a tie shows neutral. For example,
                // aiScore 14 against playerScore 18 gives angry.
                if (cardController.aiScore < cardController.playerScore)
                {
                    targetMask = currentSet.angry;
                }
                else if (cardController.aiScore > cardController.playerScore)
                {
                    targetMask = currentSet.happy;
                }
                else
                {
                    targetMask = currentSet.neutral;
                }
            }

            SetMask(targetMask);
        }

        // NIVEL 1: Básico (Rondas 0-2)
        // Usa siempre sus items. Pide carta si tiene 15 o menos puntos. NO considera ninguna probabilidad.
        private void ExecuteBasicBehavior()
        {
            UseItems(true);
            
            // The threshold ignores scoreToReach. For example, at 15 it still draws, and at 16 it
            // stands.
            if (cardController.aiScore <= 15)
            {
                cardController.AIDraw();
            }
            else
            {
                cardController.AIStand();
            }
        }

        // NIVEL 2: Medio (Rondas 3-9)
        // Toma items solo si ES NECESARIO. Pide si tiene 15 o menos puntos. 
        // Si tiene más de 15 puntos, considera la probabilidad.
        private void ExecuteMediumBehavior()
        {
            UseItems(false);
            
            if (cardController.aiScore <= 15)
            {
                cardController.AIDraw();
            }
            else
            {
                // Reached only above 15 points. For example, aiScore 18, scoreToReach 21 and deck
                // [2,5,9,3] give 2 of 4 busting cards, which is 0.5 and not below the cutoff, so
                // it stands.
                float bustProb = CalculateBustProbability();
                // Si hay menos de 50% de probabilidad de quebrarse, pide
                if (bustProb < 0.50f)
                {
                    cardController.AIDraw();
                }
                else
                {
                    cardController.AIStand();
                }
            }
        }

        // NIVEL 3: Avanzado (Rondas 10+)
        // Toma items solo si ES NECESARIO. Evalúa la siguiente carta de su mazo.
        private void ExecuteAdvancedBehavior()
        {
            UseItems(false);

            // An empty deck falls through to stand at the end.
            if (cardController.aiDeck.Count > 0)
            {
                // Takes the front of aiDeck as the next card and draws only if the total would
                // stay at or under scoreToReach.
                int nextCard = cardController.aiDeck[0];
                
                // For example, aiScore 17 plus nextCard 4 reaches 21, which equals scoreToReach
                // 21, so it draws.
                if (cardController.aiScore + nextCard <= cardController.scoreToReach)
                {
                    cardController.AIDraw();
                    return;
                }
                else
                {
                    // Si la siguiente carta lo rompe, se queda.
                    cardController.AIStand();
                    return;
                }
            }
            
            cardController.AIStand();
        }

        private void UseItems(bool always)
        {
            var items = GameManager.Instance.itemDistributor.GetItems(false);
            // A null list means no items are used this turn.
            if (items == null) return;
            
            foreach (var item in items)
            {
                // Evaluated per item, so if an item's Interact changes the scores, later items see
                // the new values. With always false, aiScore 16 against playerScore 12 uses
                // nothing.
                bool shouldUse = always || cardController.aiScore < cardController.playerScore || cardController.aiScore < 15;
                if (shouldUse)
                {
                    item.Interact(false);
                }
            }
        }

        private float CalculateBustProbability()
        {
            // An empty deck counts as certain bust, so the medium routine stands.
            if (cardController.aiDeck.Count == 0) return 1f;
            int bustCount = 0;
            int limit = cardController.scoreToReach;
            foreach (int card in cardController.aiDeck)
            {
                if (cardController.aiScore + card > limit)
                    bustCount++;
            }
            return (float)bustCount / cardController.aiDeck.Count;
        }

        private void SetMask(GameObject maskToActivate)
        {
            if (maskToActivate != _lastActiveMask)
            {
                if (maskChangeSFX != null)
                {
                    // Plays a one-shot sound at the main camera's position.
                    AudioSource.PlayClipAtPoint(maskChangeSFX, Camera.main.transform.position, maskChangeSFXVolume);
                }
                _lastActiveMask = maskToActivate;
            }

            // Every tier is cleared before one object is activated, so only the target stays
            // visible; a null target leaves all masks hidden.
            kitsuneMasks?.SetAllActive(false);
            tenguMasks?.SetAllActive(false);
            oniMasks?.SetAllActive(false);

            if (maskToActivate != null)
            {
                maskToActivate.SetActive(true);
            }
        }
    }
}
