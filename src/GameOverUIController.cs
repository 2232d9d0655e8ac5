/*
 * Shows the score that the game scene stored in Global.instance.lastscore as "N/100". It plays
 * applause for scores above 50 and the mistake clip otherwise, so exactly 50 gets the mistake
 * sound. It also wires the two buttons that reload the game scene or return to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
// Script for UI in GameOver scene

public class GameOverUIController : MonoBehaviour
{
    public Text scoreText;
    public Button playAgainButton;
    public Button mainMenuButton;

    public AudioClip applause, mistake;
    private AudioSource audioSrc;

    // Start is called before the first frame update
    void Start()
    {
        audioSrc = gameObject.AddComponent<AudioSource>();
        if (Global.instance.lastscore > 50)
        {
            audioSrc.clip = applause;
        } else
        {
            audioSrc.clip = mistake;
        }

        audioSrc.Play();

        scoreText.text = "Score\n<size=50>" + Global.instance.lastscore + "/100</size>";

        playAgainButton.onClick.AddListener(onPlayAgainButton);
        mainMenuButton.onClick.AddListener(onMainMenuButton);
    }

    void onPlayAgainButton()
    {
        SceneManager.LoadScene("Scenes/Game");
    }

    void onMainMenuButton()
    {
        SceneManager.LoadScene("Scenes/MainMenu");
    }
}
