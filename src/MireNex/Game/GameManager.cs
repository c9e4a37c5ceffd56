/*
 * Runs a round-based card duel as a state machine. GameLoop checks currentState once per frame and
 * runs a coroutine for round start, the AI turn and round end, and for the player's turn it waits
 * on the card controller. Each round gives one item to each side through the ItemDistributor and
 * resets the cards. At round end the card controller decides the winner, and the code applies
 * lives, item effects and a round-over banner before going back to RoundStart. Public per-round
 * flags are cleared after every finished round. When lives reach zero and no revive item is held,
 * the loop ends and the game-over sequence plays, while a second coroutine plays tension audio
 * whenever lives are below the starting count.
 */
using UnityEngine;
using System.Collections;

using MireNex.Items;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using MireNex.Player;

namespace MireNex.Game
{
    public class GameManager : MonoBehaviour
    {
        [Header("State Info")]
        [SerializeField] private GameState currentState;
        /// <summary>
        /// Start overwrites this with initialLives. It can drop below zero before the revive check:
        /// 1 life minus a lucky-dice loss of 2 gives -1.
        /// </summary>
        [SerializeField] private int playerLives;

        [Header("UI References")]
        [SerializeField] private GameObject _roundOverUI;
        [SerializeField] private TMP_Text _roundOverUIText;

        [Header("Life Visuals")]
        [SerializeField] private GameObject siteAObject; // 3 lives
        [SerializeField] private GameObject siteBObject; // 2 lives
        [SerializeField] private GameObject siteCObject; // 1 life

        [Header("Game Settings")]
        [SerializeField] private int initialLives = 3;

        [Header("Game Over UI")]
        [SerializeField] private GameObject _gameOverPanel;
        [SerializeField] private Animator _gameOverAnimator;



        [Header("Periodic SFX")]
        [SerializeField] private AudioClip tensionSFX;
        [SerializeField][Range(0f, 1f)] private float tensionSFXVolume = 0.5f;

        /// <summary>
        /// Set by the first GameManager to wake. ItemDistributor reads RoundsSurvived through it.
        /// </summary>
        public static GameManager Instance { get; private set; }

        /// <summary>
        /// Counts won rounds only. It is saved to PlayerPrefs at game over, and ItemDistributor
        /// keeps pergamino items out of the pools until it reaches 3.
        /// </summary>
        public int RoundsSurvived { get; private set; }

        public int PlayerLives => playerLives;
        public int InitialLives => initialLives;

        /// <summary>
        /// Other scripts set these per-round flags. HandleRoundEnd reads IsParrying and
        /// IsLuckyDiceActive, then clears all five after a round that does not end the game.
        /// </summary>
        public bool IsParrying { get; set; }
        public bool IsLuckyDiceActive { get; set; }

        /// <summary>
        /// cardController and opponentAI are used without null checks in the loop and handlers, so
        /// both must be assigned.
        /// </summary>
        public CardGameController cardController;
        public OpponentAI opponentAI;
        public ItemDistributor itemDistributor;

        public bool IsPlayerSuppressed { get; set; }
        public bool IsAISuppressed { get; set; }
        public bool IsPergaminoActive { get; set; }

        private void Awake()
        {
            if (Instance == null) { Instance = this; }
            else { Destroy(gameObject); }

            // Both panels start hidden. HandleRoundEnd and EndGameSequence turn them on later.
            _roundOverUI.SetActive(false);
            if (_gameOverPanel != null) _gameOverPanel.SetActive(false);
        }

        private void Start()
        {
            // Lives are set before the visuals so the site objects match the starting count; with
            // initialLives 3, only siteAObject is shown.
            playerLives = initialLives;
            UpdateLifeVisuals();
            // Garantizamos que al arrancar la escena no haya rondas sobrevividas por defecto
            RoundsSurvived = 0;
            // Both coroutines run side by side, and each stops on its own once currentState
            // becomes GameOver.
            StartCoroutine(GameLoop());
            StartCoroutine(PeriodicTensionSFX());
        }

        private IEnumerator GameLoop()
        {
            // currentState is re-read on each pass, so a ChangeState call from another script
            // takes effect on the next pass. The yield null at the end keeps states whose handler
            // returns at once from repeating within one frame.
            while (currentState != GameState.GameOver)
            {
                switch (currentState)
                {
                    case GameState.RoundStart:
                        yield return StartCoroutine(HandleRoundStart());
                        break;

                    case GameState.PlayerTurn:
                        // Wait until the player finishes their turn (via card controller)
                        yield return new WaitUntil(() => !cardController.TurnInProgress);
                        break;

                    case GameState.AITurn:
                        // HandleAITurn leaves currentState unchanged, so the next state has to be
                        // set through ChangeState.
                        yield return StartCoroutine(HandleAITurn());
                        break;

                    case GameState.RoundEnd:
                        yield return StartCoroutine(HandleRoundEnd());
                        break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Items are requested before ResetRound. DistributeItem only reserves a slot and animates
        /// over later frames, so the items land after the state has already moved to PlayerTurn.
        /// </summary>
        private IEnumerator HandleRoundStart()
        {
            Debug.Log("Round Starting...");
            // Distribute one item to Player and one to AI
            if (itemDistributor != null)
            {
                itemDistributor.DistributeItem(true);  // Player item
                itemDistributor.DistributeItem(false); // AI item
            }

            // Logic: Deal cards, reset UI
            cardController.ResetRound();

            currentState = GameState.PlayerTurn;
            yield return null;
        }

        private IEnumerator HandleAITurn()
        {
            Debug.Log("AI's Turn...");

            // Pausa de 1 segundo antes de que la IA realice su movimiento
            yield return new WaitForSeconds(1f);

            opponentAI.MakeMove();

            yield return null;
        }

        private IEnumerator HandleRoundEnd()
        {
            Debug.Log("Round Ending...");
            bool playerWon = cardController.DetermineWinner();

            // On a lost round, an active parry cancels the whole loss and is used up. Otherwise
            // lucky dice doubles the loss, so 3 lives drop to 1 instead of 2.
            if (!playerWon)
            {
                if (IsParrying)
                {
                    Debug.Log("Parry active! No life lost.");
                    IsParrying = false; // Consume parry
                }
                else
                {
                    int loss = IsLuckyDiceActive ? 2 : 1;
                    playerLives -= loss;
                    Debug.Log($"Player lost {loss} life! Lives remaining: {playerLives}");
                    
                    // Gestión de Vidas
                    if (playerLives <= 0)
                    {
                        // At zero or below, a BendicionSakura in any player slot sets lives to
                        // exactly 1 whatever the deficit (-1 becomes 1), and the item is
                        // destroyed.
                        bool revived = false;
                        if (itemDistributor != null)
                        {
                            BendicionSakura sakura = itemDistributor.GetItem<BendicionSakura>(true);
                            if (sakura != null)
                            {
                                playerLives = 1;
                                sakura.PlayActivationSound();
                                itemDistributor.ConsumeItem<BendicionSakura>(true);
                                Debug.Log("Bendicion Sakura activated! Player revived with 1 life.");
                                revived = true;
                            }
                        }

                        // With no revive, the visuals update (no site object stays on at 0 or
                        // below), GameOver ends both loops, and the end sequence runs on its own.
                        // yield break skips the flag reset and the RoundStart hand-off.
                        if (!revived)
                        {
                            UpdateLifeVisuals();
                            currentState = GameState.GameOver;
                            StartCoroutine(EndGameSequence());
                            yield break;
                        }
                    }

                    // Actualizar visuales y estado de baja vida
                    UpdateLifeVisuals();
                    // Runs after the visuals so the camera shake matches the final count,
                    // including a revive to 1.
                    CheckLowLifeStatus();

                    // Mostrar UI de round over de fallo con animación DOTween
                    Sequence showSequence = DOTween.Sequence();
                    // The banner text reads playerLives when the callback fires. The whole
                    // sequence takes about 3 s (0.5 in, 2 hold, 0.5 out) and is not awaited, so it
                    // overlaps the 2 s wait below.
                    showSequence.AppendCallback(() =>
                    {
                        _roundOverUI.SetActive(true);
                        _roundOverUIText.text = $"Has perdido la ronda!\nVidas restantes: {playerLives}";
                    });
                    // A zero-length scale to 0 makes the grow-in always start from collapsed.
                    showSequence.Append(_roundOverUI.transform.DOScaleX(0, 0f));
                    showSequence.Append(_roundOverUI.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutBack));
                    showSequence.AppendInterval(2f);
                    showSequence.Append(_roundOverUI.transform.DOScaleX(0, 0.5f).SetEase(Ease.InBack));
                    showSequence.AppendCallback(() =>
                    {
                        _roundOverUI.SetActive(false);
                    });
                    showSequence.Play();
                }
            }
            else
            {
                // Player won
                // Mostrar UI de round over de victoria con animación DOTween
                Sequence showSequence = DOTween.Sequence();
                showSequence.AppendCallback(() =>
                {
                    _roundOverUI.SetActive(true);
                    _roundOverUIText.text = $"Has ganado la ronda!\nVidas restantes: {playerLives}";
                });
                showSequence.Append(_roundOverUI.transform.DOScaleX(0, 0f));
                showSequence.Append(_roundOverUI.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutBack));
                showSequence.AppendInterval(2f);
                showSequence.Append(_roundOverUI.transform.DOScaleX(0, 0.5f).SetEase(Ease.InBack));
                showSequence.AppendCallback(() =>
                {
                    _roundOverUI.SetActive(false);
                });
                showSequence.Play();

                RoundsSurvived++;
                Debug.Log($"Player won the round! Rounds survived: {RoundsSurvived}");

                // Lucky dice on a won round asks for three extra player items. Each still needs a
                // free, unreserved slot, so some requests can be dropped when slots run out.
                if (IsLuckyDiceActive)
                {
                    Debug.Log("Lucky Dice active! Gaining 3 extra items.");
                    for (int i = 0; i < 3; i++)
                    {
                        itemDistributor.DistributeItem(true);
                    }
                }
            }

            yield return new WaitForSeconds(2f); // Pause before next round

            // Flags are cleared after the pause and before RoundStart, so none carries over into
            // the next round.
            IsParrying = false;
            IsLuckyDiceActive = false;
            IsPlayerSuppressed = false;
            IsAISuppressed = false;
            IsPergaminoActive = false;

            currentState = GameState.RoundStart;
        }

        /// <summary>
        /// Stops the low-life shake and camera control, and saves RoundsSurvived to PlayerPrefs so
        /// it outlasts the scene. It then plays the katana animation and, 1.5 s later, scales the
        /// game-over panel in from zero width.
        /// </summary>
        private IEnumerator EndGameSequence()
        {
            Debug.Log("GAME OVER");
            
            // Detener shake y ausencia de control de cámara
            CameraController cam = Camera.main.GetComponent<CameraController>();
            if (cam != null)
            {
                cam.SetLowLifeShake(false);
                cam.SetControl(false);
            }

            PlayerPrefs.SetInt("RoundsSurvived", RoundsSurvived);
            PlayerPrefs.Save();

            if (_gameOverAnimator != null)
            {
                _gameOverAnimator.gameObject.SetActive(true);
                _gameOverAnimator.Play("AN_Katana");
                yield return new WaitForSeconds(1.5f); // Wait for animation to peak
            }

            if (_gameOverPanel != null)
            {
                _gameOverPanel.SetActive(true);
                _gameOverPanel.transform.localScale = new Vector3(0, 1, 1);
                _gameOverPanel.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutBack);
            }

            yield return null;
        }

        public void ReturnToMenu()
        {
            // Loads the scene by name, so that scene has to be in the build settings.
            SceneManager.LoadScene("SC_MainMenu");
        }

        public void ChangeState(GameState newState)
        {
            // Lets other scripts drive the state machine. Setting GameOver here also stops
            // GameLoop and PeriodicTensionSFX.
            currentState = newState;
        }

        public GameState GetCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// Adds lives to the player.
        /// </summary>
        public void AddLife(int amount)
        {
            // There is no upper cap. Lives above 3 leave every site object hidden, since each
            // object matches exactly one count.
            playerLives += amount;
            UpdateLifeVisuals();
            CheckLowLifeStatus();
            Debug.Log($"Player gained {amount} life. Total lives: {playerLives}");
        }

        /// <summary>
        /// Exactly one site object is on for 1 to 3 lives. Any other count (0, negative or above 3)
        /// hides all three.
        /// </summary>
        private void UpdateLifeVisuals()
        {
            if (siteAObject != null) siteAObject.SetActive(playerLives == 3);
            if (siteBObject != null) siteBObject.SetActive(playerLives == 2);
            if (siteCObject != null) siteCObject.SetActive(playerLives == 1);
        }

        private void CheckLowLifeStatus()
        {
            CameraController cam = Camera.main.GetComponent<CameraController>();
            if (cam != null)
            {
                // Shake is on only at exactly 1 life, so it stops as soon as lives rise.
                cam.SetLowLifeShake(playerLives == 1);
            }
        }

        /// <summary>
        /// Waits a random 10–15 s between checks and plays the clip only after a life has been
        /// lost, for example at 2 of 3 lives. GameOver is checked again after the wait because the
        /// state can change during it.
        /// </summary>
        private IEnumerator PeriodicTensionSFX()
        {
            while (currentState != GameState.GameOver)
            {
                // Tiempo aleatorio entre 10 y 15 segundos
                float waitTime = Random.Range(10f, 15f);
                yield return new WaitForSeconds(waitTime);

                // Solo reproduce si el jugador ha perdido vida y no es el final del juego
                if (playerLives < initialLives && currentState != GameState.GameOver)
                {
                    if (tensionSFX != null)
                    {
                        // PlayClipAtPoint creates a temporary source at the main camera's
                        // position, so no AudioSource is needed on this object.
                        AudioSource.PlayClipAtPoint(tensionSFX, Camera.main.transform.position, tensionSFXVolume);
                    }
                }
            }
        }
    }
}
