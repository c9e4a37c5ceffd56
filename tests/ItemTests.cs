/*
 * Checks each item's effect through the Game fixture, mostly from both sides. The player uses an
 * item with Give and Use. The opponent is given one with Give(name, false), and a stand then lets
 * it play its turn. Tests set decks, scores and targets beforehand so that every draw is known.
 * Stock rewrites the player's spawn pool through Game.Get.
 */
using System;
using System.Collections.Generic;
using MireNex.Game;
using MireNex.Interaction;
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Theory]
    [InlineData("BalsamoFuerza", 1)]
    [InlineData("BalsamoDebilidad", -1)]
    public void ABalsamShiftsItsUsersScoreByOneToThree(string balsam, int sign)
    {
        using var game = new Game();
        game.Cards.playerScore = 10;
        game.Use(game.Give(balsam));
        // Multiplying the change by sign makes one range check serve both balsams: strength adds 1
        // to 3 points and weakness takes 1 to 3 away.
        Assert.InRange((game.Cards.playerScore - 10) * sign, 1, 3);
        game.Give(balsam, false);
        game.Cards.aiScore = 19;
        game.Do("click Stand", "wait 1");
        Assert.InRange((game.Cards.aiScore - 19) * sign, 1, 3);
    }

    [Fact]
    public void TheRiggedScaleSetsAndShowsATargetOf24Or27Or30()
    {
        using var game = new Game();
        var targets = new[] { 24, 27, 30 };
        game.Use(game.Give("BasculaTrucada"));
        Assert.Contains(game.Cards.scoreToReach, targets);
        Assert.Contains("[text] TargetText: " + game.Cards.scoreToReach, game.Output);
        game.Give("BasculaTrucada", false);
        // The target is put back to 21 before the stand, so only the opponent's scale can move it
        // to 24, 27 or 30 again.
        game.Cards.scoreToReach = 21;
        game.Do("click Stand", "wait 1");
        Assert.Contains(game.Cards.scoreToReach, targets);
    }

    [Fact]
    public void AParrySavesTheLifeOfALostRound()
    {
        using var game = new Game();
        game.Use(game.Give("ParryItem"));
        game.Cards.playerScore = 21;
        game.Do("click Draw");
        Assert.Equal(3, game.Manager.PlayerLives);
    }

    [Fact]
    public void TheClockPutsThePlayersLastCardBackAndGivesABustPlayerTheTurn()
    {
        using var game = new Game();
        int card = game.Cards.playerDeck[0];
        game.Give("RelojWadokei", false);
        // With the clock on the opponent's side, the player's first draw is undone during the
        // opponent's turn. The score is back at 0, and the same card is on top of the deck again.
        game.Do("click Draw", "wait 1");
        Assert.Equal(0, game.Cards.playerScore);
        Assert.Equal(card, game.Cards.playerDeck[0]);
        BaseItem clock = game.Give("RelojWadokei");
        game.Cards.playerScore = 21;
        game.Do("click Draw");
        // The clock is clicked through the name of its slot. Used after a bust, it takes back the
        // drawn card, restores the 21 the player had before drawing and gives the turn back.
        game.Host.Click(clock.transform.parent.name);
        Assert.Equal(21, game.Cards.playerScore);
        Assert.Equal(card, game.Cards.playerDeck[0]);
        Assert.Equal(GameState.PlayerTurn, game.Manager.GetCurrentState());
        clock = game.Give("RelojWadokei");
        game.Do("click Draw", "wait 1");
        game.Cards.aiScore = 19;
        game.Do("click Stand", "wait 1");
        // Used after the player has stood and the opponent has played, the clock leaves the stand
        // in place, and the round still ends.
        game.Host.Click(clock.transform.parent.name);
        Assert.True(game.Cards.playerStood);
        Assert.Equal(GameState.RoundEnd, game.Manager.GetCurrentState());
    }

    [Fact]
    public void TheBandanaSwapsTheTwoCardsThePlayerPicksFromTheShinobiSpots()
    {
        using var game = new Game();
        game.Do("click Draw", "wait 1");
        Card mine = game.CardIn("PlayerCardSlot0"), theirs = game.CardIn("AICardSlot0");
        Transform camera = Camera.main.transform;
        Vector3 seat = camera.position;
        BaseItem bandana = game.Give("BandanaShinobi");
        // Using the bandana moves the camera to ShinobiCamPos1 for the first pick and
        // ShinobiCamPos2 for the second. After the swap the camera is back at the seat, the cursor
        // is locked again and the bandana is destroyed.
        game.Use(bandana);
        Assert.True(Vector3.Distance(GameObject.Find("ShinobiCamPos1").transform.position, camera.position) < 0.01f);
        game.Do("click PlayerCardSlot0");
        Assert.True(Vector3.Distance(GameObject.Find("ShinobiCamPos2").transform.position, camera.position) < 0.01f);
        game.Do("click AICardSlot0");
        Assert.Equal("AICardSlot0", mine.transform.parent.name);
        Assert.Equal("PlayerCardSlot0", theirs.transform.parent.name);
        Assert.Equal(new[] { theirs.Value, mine.Value }, new[] { game.Cards.playerScore, game.Cards.aiScore });
        Assert.True(Vector3.Distance(seat, camera.position) < 0.01f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(bandana == null);
        // A clock used after the swap leaves the swapped cards in play, so the player's score is
        // still the value of the card taken from the opponent.
        game.Use(game.Give("RelojWadokei"));
        Assert.True(mine != null);
        Assert.Equal(theirs.Value, game.Cards.playerScore);
    }

    /// <summary>
    /// The player draws two cards and the opponent its first two. Row one trades the player's 9 for
    /// the opponent's 3, taking the opponent from 10 to 16. Row two keeps every card, because the
    /// player's best card, 3, is below the opponent's lowest, 5. Row three, against a target of 24,
    /// trades 11 for 10 and takes the opponent from 22 to 23.
    /// </summary>
    [Theory]
    [InlineData(new[] { 2, 9 }, new[] { 3, 7, 1 }, 21, new[] { 2, 3 })]
    [InlineData(new[] { 2, 3 }, new[] { 5, 7, 1 }, 21, new[] { 2, 3 })]
    [InlineData(new[] { 2, 11 }, new[] { 10, 12, 1 }, 24, new[] { 2, 10 })]
    public void TheOpponentsBandanaTakesThePlayersHighestCardForItsLowestOnlyForAGain(int[] mine, int[] theirs, int target, int[] kept)
    {
        using var game = new Game();
        game.Cards.playerDeck = new List<int>(mine);
        game.Cards.aiDeck = new List<int>(theirs);
        game.Cards.scoreToReach = target;
        game.Do("click Draw", "wait 1", "click Draw", "wait 1");
        game.Give("BandanaShinobi", false);
        game.Do("click Stand", "wait 1");
        Assert.Equal(kept, new[] { game.CardIn("PlayerCardSlot0").Value, game.CardIn("PlayerCardSlot1").Value });
        Assert.Equal(kept[0] + kept[1], game.Cards.playerScore);
    }

    [Fact]
    public void TheSakuraBlessingRevivesThePlayerOnceWithOneLife()
    {
        using var game = new Game();
        // With one life left a lost round would end the game. Instead the blessing is spent: lives
        // stay at 1 and the player's item slots are empty.
        game.Give("BendicionSakura");
        game.Set(game.Manager, "playerLives", 1);
        game.Cards.playerScore = 21;
        game.Do("click Draw");
        Assert.Equal(1, game.Manager.PlayerLives);
        Assert.NotEqual(GameState.GameOver, game.Manager.GetCurrentState());
        Assert.Contains("[sound] activationSound", game.Output);
        Assert.Empty(game.Items.GetItems(true));
    }

    [Fact]
    public void LuckyDiceMakeALossCostTwoLivesAndAWinBringThreeItems()
    {
        using var game = new Game();
        // With the first dice a loss costs two lives, taking three down to one. After the 3 s wait
        // a second pair of dice is used, and the opponent's bust at 25 gives a win that fills
        // three item slots.
        game.Use(game.Give("DadosSuerte"));
        game.Cards.playerScore = 21;
        game.Do("click Draw");
        Assert.Equal(1, game.Manager.PlayerLives);
        game.Host.Wait(3f);
        game.Use(game.Give("DadosSuerte"));
        Stock(game);
        game.Cards.aiScore = 25;
        game.Do("click Stand", "wait 3");
        Assert.Equal(3, game.Items.GetItems(true).Count);
    }

    [Fact]
    public void DynamiteDestroysTheOpponentsMostRecentItem()
    {
        using var game = new Game();
        // Each side gets two items, older first; the dynamite must take only the newer item of the
        // other side.
        BaseItem theirOlder = game.Give("BalsamoFuerza", false), theirNewer = game.Give("BasculaTrucada", false);
        BaseItem myOlder = game.Give("Onigiri"), myNewer = game.Give("ParryItem");
        game.Use(game.Give("Dinamita"));
        Assert.True(theirNewer == null && theirOlder != null);
        game.Give("Dinamita", false);
        game.Do("click Stand", "wait 1");
        Assert.True(myNewer == null && myOlder != null);
    }

    [Fact]
    public void TheOniCurseClearsItsUsersItemsAndGivesTheOpponent12()
    {
        using var game = new Game();
        game.Give("Onigiri");
        // The curse empties its user's slots, the onigiri given before it included, and leaves the
        // opponent at 12.
        game.Use(game.Give("MaldicionOni"));
        Assert.Empty(game.Items.GetItems(true));
        Assert.Equal(12, game.Cards.aiScore);
        game.Give("MaldicionOni", false);
        game.Do("click Stand", "wait 1");
        Assert.Equal(12, game.Cards.playerScore);
        Assert.Empty(game.Items.GetItems(false));
    }

    [Fact]
    public void TheMiniKatanaHalvesTheClickedCardOrTheOpponentsHighest()
    {
        using var game = new Game();
        game.Cards.playerDeck = new List<int> { 2, 4 };
        game.Cards.aiDeck = new List<int> { 3, 9, 1 };
        game.Do("click Draw", "wait 1", "click Draw", "wait 1");
        game.Use(game.Give("MiniKatana"));
        // Only the first click cuts. The 3 becomes 2 and the score falls from 3+9=12 to 11, so the
        // second click leaves the 9 whole.
        game.Host.Click("AICardSlot0");
        game.Host.Click("AICardSlot1");
        Card cut = game.CardIn("AICardSlot0");
        Assert.Equal(2, cut.Value);
        Assert.Equal(11, game.Cards.aiScore);
        // A second later the cut card's VFX_KatanaAnimation child is active.
        game.Host.Wait(1f);
        Assert.True(cut.transform.Find("VFX_KatanaAnimation").gameObject.activeSelf);
        game.Give("MiniKatana", false);
        game.Do("click Stand", "wait 1");
        // After the opponent's turn with a katana of its own, the 9 in AICardSlot1 reads 5 and the
        // cut card still reads 2; both halvings rounded up.
        Assert.Equal(new[] { 2, 5 }, new[] { cut.Value, game.CardIn("AICardSlot1").Value });
    }

    [Fact]
    public void AnOnigiriGivesALifeAndIsKeptWhenTheLivesAreFull()
    {
        using var game = new Game();
        BaseItem onigiri = game.Give("Onigiri");
        // At full lives the first use changes nothing and the onigiri stays. At two lives the
        // second use raises lives to three and destroys it.
        game.Use(onigiri);
        Assert.True(onigiri != null);
        game.Set(game.Manager, "playerLives", 2);
        game.Use(onigiri);
        Assert.Equal(3, game.Manager.PlayerLives);
        Assert.True(onigiri == null);
    }

    [Fact]
    public void TheScrollComesFromRoundThreeAndShowsTheOpponentsMood()
    {
        using var game = new Game();
        game.Set(game.Manager, "RoundsSurvived", 2);
        // With two rounds survived, giving the scroll throws and adds nothing to the slots; from
        // three rounds it can be given.
        Assert.ThrowsAny<InvalidOperationException>(() => game.Give("PergaminoAnulacion"));
        Assert.Empty(game.Items.GetItems(true));
        game.Set(game.Manager, "RoundsSurvived", 3);
        game.Use(game.Give("PergaminoAnulacion"));
        game.Cards.playerScore = 10;
        // With the scroll used and the player standing on 10, the opponent at round three wears
        // the TenguAngry mask half a second later.
        game.Do("click Stand");
        game.Host.Wait(0.5f);
        Assert.NotNull(GameObject.Find("TenguAngry"));
    }

    /// <summary>
    /// Weighs every item of the player's pool again, as the scene does, so that won items come.
    /// </summary>
    private static void Stock(Game game)
    {
        var pool = Game.Get<List<ItemDistributor.ItemSpawnData>>(game.Items, "playerItemPool");
        for (int i = 0; i < pool.Count; i++)
        {
            // Each entry keeps its prefab and gets a weight of 10, so every prefab in the pool is
            // equally likely.
            pool[i] = new ItemDistributor.ItemSpawnData { itemPrefab = pool[i].itemPrefab, spawnWeight = 10f };
        }
    }
}
