/*
 * Menu button handlers that play a fade-out animation and a button sound, then after one second
 * either load the game scene or quit the application.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIMainMenu : MonoBehaviour
{
    [SerializeField] private Animator transitionAnimator;
    [Header("SFX")]
    [SerializeField] AudioClip buttonSFX;
    
    public void GoToPlay() 
    {
       StartCoroutine(PlayButton());
    }

    public void QuitGame()
    {
        StartCoroutine(QuitButton());
    }

    private IEnumerator PlayButton()
    {
        transitionAnimator.Play("AN_FadeOut");
        AudioSource.PlayClipAtPoint(buttonSFX, Camera.main.transform.position);
        // The one-second wait lets the fade play before the scene changes. WaitForSeconds counts
        // scaled time.
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("SC_GameScene");
    }

    private IEnumerator QuitButton()
    {
        transitionAnimator.Play("AN_FadeOut");
        AudioSource.PlayClipAtPoint(buttonSFX, Camera.main.transform.position);
        yield return new WaitForSeconds(1f);
        Application.Quit();
    }
    
}
