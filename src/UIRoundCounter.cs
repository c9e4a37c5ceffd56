/*
 * Writes the game manager's count of rounds survived into the label every frame.
 */
using MireNex.Game;
using TMPro;
using UnityEngine;

public class UIRoundCounter : MonoBehaviour
{
    [SerializeField] private TMP_Text _roundText;
    void Update()
    {
        _roundText.text = $"Ronda: {GameManager.Instance.RoundsSurvived}";
    }
    
    
}
