// The host's stand-in for the Unity scenes SC_MainMenu and SC_GameScene, built in code with
// placeholder art (empty objects, sounds and animators named after their fields, sphere colliders).
using System.Collections.Generic;
using System.Reflection;
using MireNex.Game;
using MireNex.Interaction;
using MireNex.Items;
using MireNex.Player;
using MireNex.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// A button on a UI panel; pressing it calls onPress.
/// </summary>
public class PanelButton : MonoBehaviour
{
    public System.Action onPress;
}

/// <summary>
/// World space, metres: the table top lies at y = 1, the player sits at -z and the masked
/// opponent at +z. Every layout object sits at the root or under an unrotated parent at the
/// origin, so its local position is its world position.
/// </summary>
public static class Scenes
{
    public const int InteractableLayer = 6;

    private const float SmallRadius = 0.12f;
    private const BindingFlags AllFields =
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void Register()
    {
        Engine.RegisterScene("SC_MainMenu", BuildMainMenu);
        Engine.RegisterScene("SC_GameScene", BuildGameScene);
    }

    private static void BuildMainMenu()
    {
        GameObject camera = Make("Main Camera", null, 0f, 1f, -10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject menuObject = Make("MainMenu", ui: true);
        UIMainMenu menu = menuObject.AddComponent<UIMainMenu>();
        Set(menu, "transitionAnimator", Make("Transition", menuObject.transform, ui: true).AddComponent<Animator>());
        Sounds(menu);
        Button("Play", menuObject.transform, menu.GoToPlay);
        Button("Quit", menuObject.transform, menu.QuitGame);
    }

    private static void BuildGameScene()
    {
        // The player's seat: above the near edge of the table, looking 30 degrees down at the cards.
        GameObject cameraObject = Make("Main Camera", null, 0f, 1.55f, -1.35f);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>();
        PlayerInteraction interaction = cameraObject.AddComponent<PlayerInteraction>();
        Set(interaction, "interactableLayer", (LayerMask)(1 << InteractableLayer));
        Set(interaction, "interactionDistance", 5f);
        Set(interaction, "playerCamera", camera);

        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);

        // Cards: two rows of six across the middle of the table, the decks at each side's right hand.
        CardGameController cards = Make("CardTable").AddComponent<CardGameController>();
        Transform playerCards = Make("PlayerCards", cards.transform).transform;
        Transform aiCards = Make("AICards", cards.transform).transform;
        cards.playerCardSlots = new Transform[6];
        cards.aiCardSlots = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            float x = -0.75f + 0.3f * i;
            cards.playerCardSlots[i] = Make("PlayerCardSlot" + i, playerCards, x, 1f, -0.35f).transform;
            cards.aiCardSlots[i] = Make("AICardSlot" + i, aiCards, x, 1f, 0.35f).transform;
        }
        cards.cardPrefabs = new List<GameObject>();
        for (int value = 1; value <= 12; value++)
        {
            GameObject card = Make("Card " + value, prefabs.transform);
            card.layer = InteractableLayer;
            card.AddComponent<SphereCollider>().radius = SmallRadius;
            Make("VFX_KatanaAnimation", card.transform).SetActive(false);
            cards.cardPrefabs.Add(card);
        }
        cards.playerCardSpawnPoint = Make("PlayerCardSpawn", null, 1.3f, 1.05f, -0.1f).transform;
        cards.aiCardSpawnPoint = Make("AICardSpawn", null, -1.25f, 1.05f, 0.75f).transform;
        Sounds(cards);

        // The masked opponent across the table; only the first neutral mask shows at the start.
        OpponentAI opponent = Make("Opponent", null, 0f, 1.6f, 1.3f).AddComponent<OpponentAI>();
        opponent.cardController = cards;
        Transform masks = Make("Masks", opponent.transform).transform;
        foreach (string kind in new[] { "Kitsune", "Tengu", "Oni" })
        {
            var set = new OpponentAI.MaskSet
            {
                neutral = Mask(kind + "Neutral", masks),
                happy = Mask(kind + "Happy", masks),
                angry = Mask(kind + "Angry", masks)
            };
            Set(opponent, kind.ToLowerInvariant() + "Masks", set);
        }
        Sounds(opponent);

        // Items: four slots in front of each side's cards; new items rise beside the table and
        // pause in view above it before landing.
        ItemDistributor distributor = Make("ItemDistributor").AddComponent<ItemDistributor>();
        Transform playerItems = Make("PlayerItems", distributor.transform).transform;
        Transform aiItems = Make("AIItems", distributor.transform).transform;
        var playerSlots = new Transform[4];
        var aiSlots = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            float x = -0.45f + 0.3f * i;
            playerSlots[i] = Make("PlayerItemSlot" + i, playerItems, x, 1f, -0.8f).transform;
            aiSlots[i] = Make("AIItemSlot" + i, aiItems, x, 1f, 0.8f).transform;
        }
        Set(distributor, "slotPositions", playerSlots);
        Set(distributor, "aiSlotPositions", aiSlots);
        Set(distributor, "startSpawnPoint", Make("ItemStart", null, -1.5f, 1.2f, -0.8f).transform);
        Set(distributor, "midSpawnPoint", Make("ItemMid", null, 0.35f, 1.45f, -0.9f).transform);
        Set(distributor, "aiStartSpawnPoint", Make("AIItemStart", null, 1.5f, 1.2f, 0.8f).transform);
        Set(distributor, "aiMidSpawnPoint", Make("AIItemMid", null, 0f, 1.35f, 0.9f).transform);
        Set(distributor, "spawnVisualPrefab", Make("SpawnVisual", prefabs.transform));

        var playerPool = new List<ItemDistributor.ItemSpawnData>();
        var aiPool = new List<ItemDistributor.ItemSpawnData>();
        void Add(BaseItem item, bool aiSide)
        {
            var entry = new ItemDistributor.ItemSpawnData();
            entry.itemPrefab = item.gameObject;
            entry.spawnWeight = 10f;
            playerPool.Add(entry);
            if (aiSide) aiPool.Add(entry);
        }
        Transform p = prefabs.transform;
        Add(Item<BalsamoDebilidad>(p, "Bálsamo de Debilidad", "Resta de 1 a 3 puntos a quien lo usa."), true);
        Add(Item<BalsamoFuerza>(p, "Bálsamo de Fuerza", "Suma de 1 a 3 puntos a quien lo usa."), true);
        Add(Item<BasculaTrucada>(p, "Báscula Trucada", "La meta de la ronda pasa a 24, 27 o 30."), true);
        Add(Item<ParryItem>(p, "Parada", "Si pierdes esta ronda, no pierdes vida."), false);
        Add(Item<RelojWadokei>(p, "Reloj Wadokei", "Devuelve tu última carta al mazo."), true);
        Add(Item<BandanaShinobi>(p, "Bandana Shinobi", "Cambia una de tus cartas por una del rival."), true);
        Add(Item<BendicionSakura>(p, "Bendición Sakura", "Te revive una vez con una vida."), false);
        Add(Item<CadenasSupresion>(p, "Cadenas de Supresión", "Anula los objetos del rival esta ronda."), true);
        Add(Item<DadosSuerte>(p, "Dados de la Suerte", "Ganar da tres objetos; perder cuesta dos vidas."), false);
        Add(Item<Dinamita>(p, "Dinamita", "Destruye el último objeto del rival."), true);
        Add(Item<MaldicionOni>(p, "Maldición Oni", "Pierdes tus objetos y el rival suma 12 puntos."), true);
        Add(Item<MiniKatana>(p, "Mini Katana", "Parte por la mitad el valor de una carta."), true);
        Add(Item<Onigiri>(p, "Onigiri", "Recupera una vida."), false);
        Add(Item<PergaminoAnulacion>(p, "Pergamino de Anulación", "Muestra el ánimo tras la máscara."), false);
        Set(distributor, "playerItemPool", playerPool);
        Set(distributor, "aiItemPool", aiPool);

        // The game manager with its lives (in front of the player; only Lives3 shows at the
        // start), panels and game-over katana.
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        manager.cardController = cards;
        manager.opponentAI = opponent;
        manager.itemDistributor = distributor;
        Transform lives = Make("Lives", null, 0.65f, 1f, -1.05f).transform;
        string[] sites = { "siteAObject", "siteBObject", "siteCObject" };
        for (int i = 0; i < 3; i++)
        {
            GameObject life = Make("Lives" + (3 - i), lives);
            life.SetActive(i == 0);
            Set(manager, sites[i], life);
        }
        Transform canvas = Make("Canvas", ui: true).transform;
        GameObject roundOver = Make("RoundOver", canvas, ui: true);
        Set(manager, "_roundOverUI", roundOver);
        Set(manager, "_roundOverUIText", Label("RoundOverText", roundOver.transform));
        GameObject gameOver = Make("GameOver", canvas, ui: true);
        Button("Return", gameOver.transform, manager.ReturnToMenu);
        Set(manager, "_gameOverPanel", gameOver);
        GameObject katana = Make("Katana", null, 0f, 1.4f, -0.9f);
        Set(manager, "_gameOverAnimator", katana.AddComponent<Animator>());
        katana.SetActive(false);
        Sounds(manager);

        // Bells at the player's right, pause and score at the left, a lantern at the far left corner.
        void Bell(string name, CardActionType type, float x, float z, string title, string text)
        {
            CardActionInteractable bell = Interactable<CardActionInteractable>(name, null, x, 1f, z, SmallRadius, title, text);
            Set(bell, "actionType", type);
            Set(bell, "cardController", cards);
            Set(bell, "_timbreAnimator", bell.gameObject.AddComponent<Animator>());
        }
        Bell("Draw", CardActionType.Draw, 0.95f, -0.75f, "Pedir", "Toma otra carta.");
        Bell("Stand", CardActionType.Stand, 1.05f, -0.45f, "Plantarse", "No tomas más cartas.");

        GameObject pauseMenu = Make("PauseMenu", canvas, ui: true);
        UIPauseMenu pausePanel = pauseMenu.AddComponent<UIPauseMenu>();
        Set(pausePanel, "menuPanel", (RectTransform)pauseMenu.transform);
        Button("Resume", pauseMenu.transform, pausePanel.ClosePauseMenu);
        Button("Menu", pauseMenu.transform, pausePanel.ReturnToMainMenu);
        var pause = Interactable<PauseMenuInteractable>("Pause", null, -0.95f, 1f, -0.7f, SmallRadius, "Pausa", "Detiene la partida.");
        Set(pause, "pauseMenu", pausePanel);

        var score = Interactable<UICardPuntuation>("Score", null, -1.05f, 1.1f, -0.4f, SmallRadius, "Puntuación", "Tus puntos de esta ronda.");
        Set(score, "_punctuationText", Label("ScoreText", score.transform));

        var lantern = Interactable<ExampleInteractable>("Lantern", null, -1.2f, 1.3f, 0.4f, 0.15f, "Farol", "Una luz cálida sobre la mesa.");
        lantern.gameObject.AddComponent<MeshRenderer>().material.color = new Color(1f, 0.55f, 0.15f);

        // The goal and round signs float over the middle of the table, turned to the camera.
        void Sign<T>(string name, float x, string field) where T : MonoBehaviour
        {
            GameObject sign = Make(name, null, x, 1.35f, 0.05f);
            Set(sign.AddComponent<T>(), field, Label(name + "Text", sign.transform));
            sign.AddComponent<UILookAt>();
        }
        Sign<UIContador>("Target", 0.4f, "_contadorText");
        Sign<UIRoundCounter>("Round", -0.4f, "_roundText");

        // Camera spots for choosing cards: above the player's edge looking at both hands, then
        // over the middle looking at the opponent's hand.
        Spot("ShinobiCamPos1", 0f, 2.2f, -1f);
        Spot("ShinobiLookAtTarget", 0f, 1f, 0f);
        Spot("ShinobiCamPos2", 0f, 1.9f, -0.3f);
        Spot("ShinobiAILookAtTarget", 0f, 1f, 0.35f);
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    private static GameObject Mask(string name, Transform parent)
    {
        GameObject mask = Make(name, parent);
        mask.SetActive(name == "KitsuneNeutral");
        return mask;
    }

    private static void Spot(string tag, float x, float y, float z)
    {
        Make(tag, null, x, y, z).tag = tag;
    }

    private static TMP_Text Label(string name, Transform parent)
    {
        return Make(name, parent, ui: true).AddComponent<TMP_Text>();
    }

    private static void Button(string name, Transform panel, System.Action onPress)
    {
        Make(name, panel, ui: true).AddComponent<PanelButton>().onPress = onPress;
    }

    private static T Item<T>(Transform prefabs, string title, string description) where T : BaseItem
    {
        return Interactable<T>(typeof(T).Name, prefabs, 0f, 0f, 0f, SmallRadius, title, description);
    }

    /// <summary>
    /// An object the player can point at: a sphere on the interactable layer, its title and
    /// description, a selection panel above it with both texts (hidden until it is pointed at),
    /// and its sounds.
    /// </summary>
    private static T Interactable<T>(string name, Transform parent, float x, float y, float z, float radius,
        string title, string description) where T : InteractableObject
    {
        GameObject go = Make(name, parent, x, y, z);
        go.layer = InteractableLayer;
        go.AddComponent<SphereCollider>().radius = radius;
        T target = go.AddComponent<T>();
        Set(target, "objectName", title);
        Set(target, "objectDescription", description);
        GameObject selection = Make("Selection", go.transform, 0f, 0.25f, 0f, ui: true);
        selection.SetActive(false);
        Set(target, "selectionVisual", selection);
        Set(target, "titleText", Label("Title", selection.transform));
        Set(target, "descriptionText", Label("Description", selection.transform));
        Sounds(target);
        return target;
    }

    /// <summary>
    /// Gives every AudioClip field of the component a placeholder clip named after the field.
    /// </summary>
    private static void Sounds(MonoBehaviour target)
    {
        for (System.Type type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(AllFields))
            {
                if (field.FieldType == typeof(AudioClip))
                {
                    field.SetValue(target, new AudioClip { name = field.Name });
                }
            }
        }
    }

    private static void Set(object target, string field, object value)
    {
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, AllFields);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }
}
