using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void FromRoundSixTheScoreSignHidesThePlayersFirstCard()
    {
        using var game = new Game();
        game.Cards.playerDeck = new List<int> { 5, 7, 1, 2 };
        game.Do("click Draw", "wait 1", "click Draw", "wait 1", "click Score");
        // The first two draws are 5 and 7, so 5 + 7 = 12.
        Assert.Equal("Puntos: 12", ScoreText());
        game.Set(game.Manager, "RoundsSurvived", 6);
        game.Do("click Lantern", "click Score");
        // From round six the first card shows as "?" and only the rest are listed.
        Assert.Equal("Puntos: ? + 7", ScoreText());
    }

    [Fact]
    public void ChainedOpponentItemsDoNothingThatRoundWhileThePlayersStillWork()
    {
        using var game = new Game();
        var chains = game.Give("CadenasSupresion");
        var balm = game.Give("BalsamoFuerza");
        var opponentBalm = game.Give("BalsamoFuerza", toPlayer: false);
        game.Use(chains);
        game.Use(balm);
        // The player's balm still works under the chains, raising 0 to between 1 and 3.
        Assert.InRange(game.Cards.playerScore, 1, 3);
        game.Do("click Draw", "wait 1");
        Assert.Contains("Interaction suppressed for item", game.Output);
        // The chained balm is not used, so it stays among the opponent's items and its score is
        // just its one card.
        Assert.Contains(opponentBalm, game.Items.GetItems(false));
        Assert.Equal(game.CardIn("AICardSlot0").Value, game.Cards.aiScore);
    }

    [Fact]
    public void TheWatchTakesTheReturnedCardOffTheTable()
    {
        using var game = new Game();
        var watch = game.Give("RelojWadokei");
        int card = game.Cards.playerDeck[0];
        game.Do("click Draw", "wait 1");
        game.Use(watch);
        // The returned card leaves its slot, not only the score.
        Assert.Equal(0, GameObject.Find("PlayerCardSlot0").transform.childCount);
        game.Do("click Draw");
        // The next draw takes the same card again, and it is the only card on the table.
        Assert.Equal(new[] { card }, game.Cards.playerCardSlots.SelectMany(slot => slot.GetComponentsInChildren<MireNex.Game.Card>()).Select(c => c.Value));
        game.Do("wait 1");
        game.Use(game.Give("MiniKatana"));
        game.Do("click PlayerCardSlot0");
        game.Use(game.Give("RelojWadokei"));
        // A card cut by the katana is still taken back whole, leaving 0.
        Assert.Equal(0, game.Cards.playerScore);
    }

    private static string ScoreText() => GameObject.Find("ScoreText").GetComponent<TMP_Text>().text;
}
