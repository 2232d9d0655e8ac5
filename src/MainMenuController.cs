/*
 * Main menu: the Play button loads the tutorial scene or the game scene depending on
 * Global.instance.tutorial, which the toggle shows at start and writes on every change. The how-to
 * and config buttons each open their panel, or close it if it is already open, with currentPanel
 * keeping at most one panel open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    public enum Panel
    {
        none,
        config,
        howTo,
    }

    public Button playButton;
    public Button howToButton;
    public Button configButton;

    public Toggle tutorialToggle;

    public GameObject howToPanel;
    public GameObject configPanel;

    /// <summary>
    /// Starts as none, the enum default, so the first press of either button opens its panel.
    /// </summary>
    private Panel currentPanel;


    // Start is called before the first frame update
    void Start()
    {
        playButton.onClick.AddListener(onPlayButton);
        howToButton.onClick.AddListener(onHowToButton);
        configButton.onClick.AddListener(onConfigButton);
        tutorialToggle.onValueChanged.AddListener(onTutorialToggle);
        // The listener is added before isOn is set, so if this value differs from the toggle's
        // current state, onTutorialToggle fires and writes the same value back to Global.
        tutorialToggle.isOn = Global.instance.tutorial;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void onTutorialToggle(bool value)
    {
        // Setting isOn to the value it already holds does not raise onValueChanged again.
        tutorialToggle.isOn = value;
        Debug.Log("Tutorial toggle: " + value);
        Global.instance.tutorial = value;
    }

    void onHowToButton()
    {
        if (currentPanel == Panel.howTo)
        {
            hideAllPanels();
            currentPanel = Panel.none;
        }
        else
        {
            // All panels are hidden before the chosen one is shown, so switching from config to
            // how-to closes config.
            hideAllPanels();
            howToPanel.SetActive(true);
            currentPanel = Panel.howTo;
        }
    }

    void onConfigButton()
    {
        if (currentPanel == Panel.config)
        {
            hideAllPanels();
            currentPanel = Panel.none;
        }
        else
        {
            hideAllPanels();

            configPanel.SetActive(true);
            currentPanel = Panel.config;

        }
    }

    void onPlayButton()
    {
        if (Global.instance.tutorial)
        {
            SceneManager.LoadScene("Scenes/Tutorial");
        }
        else
        {
            SceneManager.LoadScene("Scenes/Game");
        }
    }

    void hideAllPanels()
    {
        howToPanel.SetActive(false);
        configPanel.SetActive(false);
    }
}
