/*
 * Drives a whole game through the Game fixture with clicks, key presses and waits. It checks the
 * way from the main menu to the table, the turn order of draws and stands, the opponent's choice
 * by its level, and the keeping of lives and game over. Each test builds its own Game in a using
 * declaration, so the fixture is disposed when the test ends. Most assertions read the fixture's
 * Output log and the Manager, Cards and Items it exposes.
 */
using System.Linq;
using MireNex.Game;
using UnityEngine;
using Xunit;

public class GameFlowTests
{
    [Fact]
    public void PlayFadesOutWithTheButtonSoundAndOpensTheTableASecondLater()
    {
        using var game = new Game(atTable: false);
        game.Host.Press("Play");
        Assert.Contains("[animation] Transition: AN_FadeOut", game.Output);
        Assert.Contains("[sound] buttonSFX", game.Output);
        // The two waits bracket the one-second delay. At 0.9 s the table's GameManager does not
        // exist yet. After 0.2 s more (1.1 s in all) it does, and the main menu is gone.
        game.Host.Wait(0.9f);
        Assert.Null(GameObject.Find("GameManager"));
        game.Host.Wait(0.2f);
        Assert.NotNull(GameManager.Instance);
        Assert.Null(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void QuitEndsTheProgramASecondLater()
    {
        using var game = new Game(atTable: false);
        game.Host.Press("Quit");
        Assert.Contains("[animation] Transition: AN_FadeOut", game.Output);
        game.Host.Wait(0.9f);
        // QuitRequested is still false at 0.9 s and true at 1.1 s, which pins the quit to the
        // one-second mark.
        Assert.False(Engine.QuitRequested);
        game.Host.Wait(0.2f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EachRoundStartsWithAnItemEachFreshDecksAndAnEmptyTable()
    {
        using var game = new Game(items: true);
        Assert.Single(game.Items.GetItems(true));
        Assert.StartsWith("PlayerItemSlot", game.Items.GetItems(true)[0].transform.parent.name);
        Assert.StartsWith("AIItemSlot", game.Items.GetItems(false)[0].transform.parent.name);
        game.Do("click Draw", "wait 1", "click Stand", "wait 12");
        // Exactly one round has ended, whichever side won. A win raises RoundsSurvived from 0 to 1
        // and a loss drops PlayerLives from 3 to 2; either way, rounds plus 3 minus lives comes to
        // 1.
        Assert.Equal(1, game.Manager.RoundsSurvived + 3 - game.Manager.PlayerLives);
        // Both decks again hold each value from 1 to 12 exactly once, so the card drawn in the
        // first round went back.
        Assert.Equal(Enumerable.Range(1, 12), game.Cards.playerDeck.OrderBy(v => v));
        Assert.Equal(Enumerable.Range(1, 12), game.Cards.aiDeck.OrderBy(v => v));
        Assert.Equal(0, game.Cards.playerScore + game.Cards.aiScore);
        Assert.Equal(21, game.Cards.scoreToReach);
        // Every card slot on both sides is empty, so the previous round's cards were taken off the
        // table.
        Assert.All(game.Cards.playerCardSlots.Concat(game.Cards.aiCardSlots), slot => Assert.Equal(0, slot.childCount));
    }

    [Fact]
    public void DrawAddsTheCardToTheFirstFreeSlotAndPassesTheTurn()
    {
        using var game = new Game();
        int card = game.Cards.playerDeck[0];
        game.Host.Execute("click Draw");
        Assert.Equal(card, game.Cards.playerScore);
        Assert.Equal(card, game.CardIn("PlayerCardSlot0").Value);
        Assert.Contains("AI's Turn...", game.Output);
        // A score of 21 before the next draw makes any card from 1 to 12 go over the target, which
        // forces the bust branch.
        game.Cards.playerScore = 21;
        game.Do("wait 1", "click Draw");
        Assert.Contains("Player BUST!", game.Output);
        Assert.Contains("Round Ending...", game.Output);
    }

    [Fact]
    public void StandLetsTheOpponentPlayOnAlone()
    {
        using var game = new Game();
        game.Do("click Stand", "wait 8");
        Assert.Contains("Player Stands.", game.Output);
        Assert.DoesNotContain("Player drew", game.Output);
        // During the 8 s the player draws nothing while the opponent keeps going. Splitting the
        // log on "AI drew" gives more than two pieces, so the opponent drew at least twice.
        Assert.True(game.Output.Split("AI drew").Length > 2);
        Assert.Contains("Round Ending...", game.Output);
    }

    /// <summary>
    /// The opponent starts at 16 and its top card is 6, so a draw lands on 22. At 2 rounds it
    /// stands, and at 3 it draws even though 22 is over 21. At 10 rounds it stands against 21 but
    /// draws against 24, where 22 is still under the target.
    /// </summary>
    [Theory]
    [InlineData(2, 21, false, "KitsuneHappy")]
    [InlineData(3, 21, true, "TenguNeutral")]
    [InlineData(10, 21, false, "OniNeutral")]
    [InlineData(10, 24, true, "OniNeutral")]
    public void TheOpponentDrawsOrStandsByItsLevelAndWearsTheMaskOfItsTier(int rounds, int target, bool draws, string mask)
    {
        using var game = new Game();
        game.Set(game.Manager, "RoundsSurvived", rounds);
        game.Cards.scoreToReach = target;
        game.Cards.aiScore = 16;
        game.Cards.aiDeck = new System.Collections.Generic.List<int> { 6, 1, 2, 3, 4 };
        game.Do("click Stand");
        game.Host.Wait(0.5f);
        Assert.Equal(draws ? 22 : 16, game.Cards.aiScore);
        // Of the nine mask objects, three moods for each of three tiers, exactly one exists, and
        // it is the expected one.
        Assert.Equal(new[] { mask }, new[] { "Kitsune", "Tengu", "Oni" }
            .SelectMany(tier => new[] { tier + "Neutral", tier + "Happy", tier + "Angry" })
            .Where(name => GameObject.Find(name) != null));
    }

    [Fact]
    public void ALostRoundCostsALifeAndAWonRoundCounts()
    {
        using var game = new Game();
        game.Cards.playerScore = 21;
        // At 21 any card busts, so the round is lost at once. Lives drop from three to two, the
        // Lives2 object appears and Lives3 goes away.
        game.Do("click Draw");
        Assert.Equal(2, game.Manager.PlayerLives);
        Assert.Contains("[text] RoundOverText: Has perdido la ronda! / Vidas restantes: 2", game.Output);
        Assert.NotNull(GameObject.Find("Lives2"));
        Assert.Null(GameObject.Find("Lives3"));
        // The 3 s wait lets the next round begin. Then the opponent is set to 25, over the 21
        // target, so the player's stand wins: RoundsSurvived reaches 1 and lives stay at 2.
        game.Host.Wait(3f);
        game.Cards.aiScore = 25;
        game.Do("click Stand", "wait 1");
        Assert.Equal(1, game.Manager.RoundsSurvived);
        Assert.Equal(2, game.Manager.PlayerLives);
    }

    [Fact]
    public void WithNoLivesLeftTheRoundsAreStoredAndReturnGoesToTheMenu()
    {
        using var game = new Game();
        // Sets the manager's playerLives to one and RoundsSurvived to four, so the bust ends the
        // game. The four rounds are then stored in the RoundsSurvived player preference.
        game.Set(game.Manager, "playerLives", 1);
        game.Set(game.Manager, "RoundsSurvived", 4);
        game.Cards.playerScore = 21;
        game.Do("click Draw", "wait 1");
        Assert.Equal(GameState.GameOver, game.Manager.GetCurrentState());
        Assert.Equal(4, PlayerPrefs.GetInt("RoundsSurvived"));
        Assert.Contains("[animation] Katana: AN_Katana", game.Output);
        // Pressing Return on the game-over screen leads back to the main menu.
        game.Do("press Return");
        Assert.NotNull(GameObject.Find("MainMenu"));
    }
}
