/*
 * Shows the player's score on a label when this object is selected; interacting with it does
 * nothing.
 */
using MireNex.Game;
using MireNex.Interaction;
using TMPro;
using UnityEngine;

public class UICardPuntuation : InteractableObject
{
    [SerializeField] private TMP_Text _punctuationText;

    public override void Interact(bool isPlayer = true) { }

    public override void OnSelect()
    {
        base.OnSelect();
        
        var controller = GameManager.Instance.cardController;
        // From round 6 on, the first card's value is hidden. With playerScore 15 and a first card
        // worth 4, the label reads "Puntos: ? + 11"; without a first card, the full score is
        // shown.
        if (GameManager.Instance.RoundsSurvived >= 6 && controller.FirstPlayerCard != null)
        {
            int firstCardValue = controller.FirstPlayerCard.Value;
            int currentScoreWithoutFirst = controller.playerScore - firstCardValue; 
            
            _punctuationText.text = "Puntos: ? + " + currentScoreWithoutFirst;
        }
        else
        {
            _punctuationText.text = "Puntos: " + controller.playerScore;
        }
    }
}
