using System;
using MireNex.Interaction;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Random = UnityEngine.Random;

namespace MireNex.Game
{
    /// <summary>
    /// Phases of play. PlayerTurn and AITurn separate whose move it is.
    /// </summary>
    public enum GameState
    {
        RoundStart,
        PlayerTurn,
        AITurn,
        RoundEnd,
        GameOver
    }
}
