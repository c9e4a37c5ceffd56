/*
 * Copies the card controller's target score into the label every frame.
 */
using MireNex.Game;
using TMPro;
using UnityEngine;

public class UIContador : MonoBehaviour
{
    [SerializeField] private TMP_Text _contadorText;
    
    void Update()
    {
        _contadorText.text = GameManager.Instance.cardController.scoreToReach.ToString();
    }
    
}
