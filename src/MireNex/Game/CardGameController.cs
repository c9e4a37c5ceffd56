/*
 * Runs a two-sided race to a target score, 21 by default: each side draws from its own shuffled
 * deck of values 1 to 12, each draw adds its value to that side's score, and the matching prefab
 * is spawned into the first free slot on that side. Player actions and AI calls pass through
 * AdvanceTurn, which asks GameManager to switch between PlayerTurn, AITurn and RoundEnd according
 * to who has stood, while going over the target ends the round at once. Later calls can take back
 * the player's last draw, swap cards between sides or change a card's value, adjusting the scores
 * to match.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MireNex.Game
{
    public class CardGameController : MonoBehaviour
    {
        [Header("Round Data")]
        public int scoreToReach = 21;
        public int playerScore;
        public int aiScore;
        public List<int> playerDeck;
        public List<int> aiDeck;
        /// <summary>
        /// -1 means the player has no draw to take back; otherwise it is the value of their latest
        /// draw.
        /// </summary>
        private int _lastPlayerCard = -1;
        private GameObject _lastPlayerCardObject;

        public bool playerStood;
        public bool aiStood;
        /// <summary>
        /// Set only for the first player card spawned after a reset.
        /// </summary>
        private Card _firstPlayerCard;

        [Header("Animation Settings")]
        [Tooltip("The 6 possible positions for the player's cards.")]
        public Transform[] playerCardSlots = new Transform[6];

        [Tooltip("The 6 possible positions for the AI's cards.")]
        public Transform[] aiCardSlots = new Transform[6];

        /// <summary>
        /// Indexed by value minus one, so a drawn 7 uses element 6.
        /// </summary>
        [Tooltip("The 12 card prefabs ordered from 1 to 12.")]
        public List<GameObject> cardPrefabs;

        [Tooltip("Where cards instantiate for the Player.")]
        public Transform playerCardSpawnPoint;

        [Tooltip("Where cards instantiate for the AI")]
        public Transform aiCardSpawnPoint;

        public float cardMoveDuration = 0.5f;

        [Header("SFX")]
        [SerializeField] private AudioClip drawCardSFX;

        public Card FirstPlayerCard => _firstPlayerCard;
        public bool TurnInProgress { get; private set; }

        public void ResetRound()
        {
            playerScore = 0;
            aiScore = 0;
            playerStood = false;
            aiStood = false;

            // Each side has its own deck, so both can draw the same value in one round.
            playerDeck = Enumerable.Range(1, 12).ToList();
            aiDeck = Enumerable.Range(1, 12).ToList();

            ShuffleDeck(playerDeck);
            ShuffleDeck(aiDeck);

            _lastPlayerCard = -1;
            _firstPlayerCard = null;
            TurnInProgress = false;

            // Give back the full 21 to reach
            scoreToReach = 21;

            // Destroy is deferred to the end of the frame, so the old cards still occupy their
            // slots until then.
            ClearCardSlots();
        }

        /// <summary>
        /// Forward Fisher–Yates shuffle: position i swaps with a random index from i to the end,
        /// and the int Random.Range excludes its upper bound, so with 12 cards the last position
        /// can only pick itself.
        /// </summary>
        private void ShuffleDeck(List<int> targetDeck)
        {
            for (int i = 0; i < targetDeck.Count; i++)
            {
                int temp = targetDeck[i];
                int randomIndex = Random.Range(i, targetDeck.Count);
                targetDeck[i] = targetDeck[randomIndex];
                targetDeck[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Ignored outside PlayerTurn or after the player stood. A result over the target ends the
        /// round, for example 18 plus a drawn 5 gives 23 against 21; otherwise the turn advances,
        /// even when an empty deck meant nothing was drawn.
        /// </summary>
        public void PlayerActionDraw()
        {
            if (GameManager.Instance.GetCurrentState() != GameState.PlayerTurn || playerStood) return;
            DrawCard(isPlayer: true);

            if (playerScore > scoreToReach)
            {
                // Marking the bust as stood is what lets ReturnLastPlayerCard recognise and revive
                // it.
                playerStood = true;
                Debug.Log("Player BUST!");
                GameManager.Instance.ChangeState(GameState.RoundEnd);
            }
            else
            {
                AdvanceTurn();
            }
        }

        public void PlayerActionStand()
        {
            if (GameManager.Instance.GetCurrentState() != GameState.PlayerTurn || playerStood) return;
            playerStood = true;
            Debug.Log("Player Stands.");
            AdvanceTurn();
        }

        /// <summary>
        /// Unlike the player actions, no turn or stand check is made here.
        /// </summary>
        public void AIDraw()
        {
            DrawCard(isPlayer: false);

            if (aiScore > scoreToReach)
            {
                aiStood = true;
                Debug.Log("AI BUST!");
                GameManager.Instance.ChangeState(GameState.RoundEnd);
            }
            else
            {
                AdvanceTurn();
            }
        }

        public void AIStand()
        {
            aiStood = true;
            Debug.Log("AI Stands.");
            AdvanceTurn();
        }

        /// <summary>
        /// Draws from the front of the deck; ReturnLastPlayerCard reinserts at the front, so a
        /// returned card comes up again on the next draw.
        /// </summary>
        private void DrawCard(bool isPlayer)
        {
            List<int> deck = isPlayer ? playerDeck : aiDeck;
            if (deck.Count == 0)
            {
                Debug.LogWarning("No more cards in " + (isPlayer ? "Player" : "AI") + "'s deck!");
                return;
            }

            int drawnCard = deck[0];
            deck.RemoveAt(0);

            AudioSource.PlayClipAtPoint(drawCardSFX, Camera.main.transform.position);

            if (isPlayer)
            {
                playerScore += drawnCard;
                _lastPlayerCard = drawnCard;
                Debug.Log($"Player drew a {drawnCard}. Total: {playerScore}");

                // The score is already updated, so a card counts even when the animation finds no
                // prefab, spawn point or free slot and shows nothing.
                PlayerCardAnimation(drawnCard);
            }
            else
            {
                aiScore += drawnCard;
                Debug.Log($"AI drew a {drawnCard}. Total: {aiScore}");

                AICardAnimation(drawnCard);
            }
        }

        /// <summary>
        /// Advances the turn according to the strict rules:
        /// Player draws -> AI turns.
        /// AI stands -> Player keeps drawing.
        /// Player stands -> AI keeps drawing.
        /// Both stand -> Round ends.
        /// </summary>
        private void AdvanceTurn()
        {
            // Rule: Both stand ends the round.
            if (playerStood && aiStood)
            {
                GameManager.Instance.ChangeState(GameState.RoundEnd);
                return;
            }

            // Rule: If AI stood, player keeps drawing -> PlayerTurn
            if (aiStood)
            {
                GameManager.Instance.ChangeState(GameState.PlayerTurn);
                return;
            }

            // Rule: If Player stood, AI keeps drawing -> AITurn
            if (playerStood)
            {
                // Reached after an AI draw while the player stood, so the AI is asked to act
                // again.
                GameManager.Instance.ChangeState(GameState.AITurn);
                return;
            }

            // Default: Alternate starting with AITurn (After Player draws)
            if (GameManager.Instance.GetCurrentState() == GameState.PlayerTurn)
            {
                // Reached only while neither side stood, so the state just flips: PlayerTurn goes
                // to AITurn and any other state goes to PlayerTurn.
                GameManager.Instance.ChangeState(GameState.AITurn);
            }
            else
            {
                GameManager.Instance.ChangeState(GameState.PlayerTurn);
            }
        }

        /// <summary>
        /// Undoes the last draw: its points, its place on the deck and its card object on the table.
        /// </summary>
        public void ReturnLastPlayerCard()
        {
            // The value is -1 after a reset, after an earlier return, or once the last card was
            // swapped away, so each draw can be returned at most once.
            if (_lastPlayerCard == -1)
            {
                Debug.LogWarning("No card to return!");
                return;
            }

            playerScore -= _lastPlayerCard;

            playerDeck.Insert(0, _lastPlayerCard);
            Destroy(_lastPlayerCardObject);

            Debug.Log($"Returned card {_lastPlayerCard} to deck. New score: {playerScore}");

            // A bust player is revived only while the reduced score is within target, for example
            // 25 minus 6 against 21 gives 19. A player who stood within target keeps standing.
            if (playerStood && playerScore + _lastPlayerCard > scoreToReach && playerScore <= scoreToReach)
            {
                playerStood = false;
                // The round is reopened only if the bust had already ended it.
                if (GameManager.Instance.GetCurrentState() == GameState.RoundEnd)
                {
                    GameManager.Instance.ChangeState(GameState.PlayerTurn);
                    Debug.Log("Player is no longer BUST. Returning to PlayerTurn.");
                }
            }

            // Cleared last because the revive check above still needs the returned value.
            _lastPlayerCard = -1;
        }

        /// <summary>
        /// True means the player wins. Busts are checked player first, so a bust player loses even
        /// if the AI also busted, and a tie goes to the AI: against 21, 19 to 19 gives false, 22 to
        /// 23 gives false, 20 to 22 gives true.
        /// </summary>
        public bool DetermineWinner()
        {
            if (playerScore > scoreToReach) return false; // Player is BUST
            if (aiScore > scoreToReach) return true;      // AI is BUST
            return playerScore > aiScore;                 // Standard comparison
        }

        /// <summary>
        /// Spawns the prefab for the value at the spawn point, makes it an interactive card and
        /// tweens it into the first free slot over cardMoveDuration; a missing prefab, spawn point
        /// or free slot skips the visual.
        /// </summary>
        private void PlayerCardAnimation(int cardValue)
        {
            if (cardPrefabs == null || cardValue <= 0 || cardValue > cardPrefabs.Count) return;
            if (playerCardSpawnPoint == null) return;

            Transform emptySlot = playerCardSlots.FirstOrDefault(slot => slot != null && slot.childCount == 0);
            if (emptySlot == null) { Debug.LogWarning("No empty slots for player card animation!"); return; }
            GameObject prefab = cardPrefabs[cardValue - 1];
            if (prefab == null) return;

            GameObject cardObj =
                Instantiate(prefab, playerCardSpawnPoint.position, playerCardSpawnPoint.rotation);
            cardObj.AddComponent<Card>().Value = cardValue;
            // Only the first card after a reset is recorded.
            if (_firstPlayerCard == null) _firstPlayerCard = cardObj.GetComponent<Card>();
            // This is the object ReturnLastPlayerCard destroys.
            _lastPlayerCardObject = cardObj;
            // Card and Outline are added before CardInteractable, which requires both and would
            // otherwise have AddComponent create them itself.
            cardObj.AddComponent<Outline>();
            cardObj.AddComponent<CardInteractable>();

            // Parenting right away makes the slot count as taken for the next draw, before the
            // tween ends.
            cardObj.transform.SetParent(emptySlot);

            cardObj.transform.DOMove(emptySlot.position, cardMoveDuration).SetEase(Ease.OutQuad);
            cardObj.transform.DORotate(emptySlot.eulerAngles, cardMoveDuration).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Same steps as the player version, but it records neither the first nor the last card, so
        /// AI draws cannot be returned.
        /// </summary>
        private void AICardAnimation(int cardValue)
        {
            if (cardPrefabs == null || cardValue <= 0 || cardValue > cardPrefabs.Count) return;
            if (aiCardSpawnPoint == null) return;

            Transform emptySlot = aiCardSlots.FirstOrDefault(slot => slot != null && slot.childCount == 0);
            if (emptySlot == null) { Debug.LogWarning("No empty slots for AI card animation!"); return; }
            GameObject prefab = cardPrefabs[cardValue - 1];
            if (prefab == null) return;

            GameObject cardObj =
                Instantiate(prefab, aiCardSpawnPoint.position, aiCardSpawnPoint.rotation);
            cardObj.AddComponent<Card>().Value = cardValue;
            cardObj.AddComponent<Outline>();
            cardObj.AddComponent<CardInteractable>();

            cardObj.transform.SetParent(emptySlot);

            cardObj.transform.DOMove(emptySlot.position, cardMoveDuration).SetEase(Ease.OutQuad);
            cardObj.transform.DORotate(emptySlot.eulerAngles, cardMoveDuration).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so iterating a slot's children while
        /// destroying them does not change the enumeration.
        /// </summary>
        private void ClearCardSlots()
        {
            if (playerCardSlots != null)
            {
                foreach (Transform slot in playerCardSlots)
                {
                    if (slot == null) continue;
                    foreach (Transform child in slot) Destroy(child.gameObject);
                }
            }
            if (aiCardSlots != null)
            {
                foreach (Transform slot in aiCardSlots)
                {
                    if (slot == null) continue;
                    foreach (Transform child in slot) Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Exchanges the two values between the scores and moves each card into the other's slot.
        /// Example: player at 15 holding a 7, AI at 12 holding a 3; after the swap the player has
        /// 11 and the AI 16.
        /// </summary>
        public void SwapCards(Card playerCard, Card aiCard)
        {
            if (playerCard == null || aiCard == null) return;

            int pVal = playerCard.Value;
            int aVal = aiCard.Value;

            playerScore = playerScore - pVal + aVal;
            aiScore = aiScore - aVal + pVal;
            // A last card the player gives away is no longer theirs to return.
            if (playerCard.gameObject == _lastPlayerCardObject) _lastPlayerCard = -1;

            // Both parents are read before reparenting, since each card moves into the other's
            // former slot.
            Transform pSlot = playerCard.transform.parent;
            Transform aSlot = aiCard.transform.parent;

            playerCard.transform.SetParent(aSlot);
            playerCard.transform.DOMove(aSlot.position, cardMoveDuration);
            playerCard.transform.DORotate(aSlot.eulerAngles, cardMoveDuration);

            aiCard.transform.SetParent(pSlot);
            aiCard.transform.DOMove(pSlot.position, cardMoveDuration);
            aiCard.transform.DORotate(pSlot.eulerAngles, cardMoveDuration);

            Debug.Log($"Swapped Player Card {pVal} with AI Card {aVal}. New Scores - Player: {playerScore}, AI: {aiScore}");
        }

        /// <summary>
        /// The side is chosen by whether the card sits under a player slot; anything else counts as
        /// the AI's. Example: a player card of 9 changed to 2 lowers a score of 17 to 10.
        /// </summary>
        public void ModifyCardValue(Card card, int newValue)
        {
            if (card == null) return;

            bool isPlayerCard = playerCardSlots.Any(slot => card.transform.IsChildOf(slot));
            int oldValue = card.Value;
            card.Value = newValue;

            if (isPlayerCard)
            {
                playerScore = playerScore - oldValue + newValue;
                // A returned last card takes back the value it has now.
                if (card.gameObject == _lastPlayerCardObject) _lastPlayerCard = newValue;
                Debug.Log($"Player card value changed from {oldValue} to {newValue}. New Player Score: {playerScore}");
            }
            else
            {
                aiScore = aiScore - oldValue + newValue;
                Debug.Log($"AI card value changed from {oldValue} to {newValue}. New AI Score: {aiScore}");
            }
        }
    }
}
