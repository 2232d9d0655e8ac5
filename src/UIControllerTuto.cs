/*
 * Gives the tutorial scene the same HUD behavior as UIController, but wired to TutorialController:
 * the speak and emote buttons feed its queueSpeak and queueEmote, and it calls displayMsg,
 * drawTurnUI and updateTurnTitle. Timed messages fade out under Update, sharing their timer state
 * with displayMsg, and the turn strip is rebuilt from scratch on every draw.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIControllerTuto : MonoBehaviour
{
    public Button speakButton;
    public List<Button> emoteButtons;

    public InputField speakInput;

    public GameObject turnPanel;
    public GameObject turnIconPrefab;
    public GameObject actionIconPrefab;

    public Sprite doneActionSprite;

    public float screenTxtMaxSecondsOnScreen = 2;
    public Text screenTxt;
    private float screenTxtSecondsCount = 0;

    public Text turnTitle;

    private TutorialController gameController;

    private List<GameObject> turnIcons = new List<GameObject>();
    
    private bool textFading = false;
    
    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<TutorialController>();
        speakButton.onClick.AddListener(onSpeakButton);
        for(int i = 0; i < emoteButtons.Count; i++) {
            emoteButtons[i].onClick.AddListener(onEmoteButton);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // An empty text means no message. Fading starts once the count exceeds the limit minus one
        // second and lasts 0.5 s, e.g. a 2 s message fades from just past 1 s and is cleared at 2
        // s.
        if(screenTxt.text != string.Empty) {
            screenTxtSecondsCount += Time.deltaTime;

            if(screenTxtSecondsCount > screenTxtMaxSecondsOnScreen-1 && !textFading) {
                screenTxt.CrossFadeAlpha(0, 0.5f, false);
                textFading = true;
            }

            if(screenTxtSecondsCount >= screenTxtMaxSecondsOnScreen) {
                deleteMsg();
            }
        }
    }

    public string getSpeakInputText() {
        return speakInput.text;
    }

    /// <summary>
    /// Takes the selected button's name minus its first nine characters and maps happy, angry or
    /// sad to an emote; any other remainder gives Emote.NULL, and a name under nine characters
    /// makes Substring throw.
    /// </summary>
    public Action.Emote getEmotePressed() {

        string emotion = EventSystem.current.currentSelectedGameObject.name.Substring(9);
        
        Debug.Log("Handling emotion: " + emotion);

        switch(emotion) {
            case "happy" :
            return Action.Emote.happy;

            case "angry" :
            return Action.Emote.angry;

            case "sad" : 
            return Action.Emote.sad;

        }

        Debug.Log("Invalid emotion");
        return Action.Emote.NULL;
    }

    private void onSpeakButton() {
        gameController.queueSpeak(getSpeakInputText());
    }

    private void onEmoteButton() {
        gameController.queueEmote(getEmotePressed());
    }

    /// <summary>
    /// The color tag is built from the color string as given; restoring full alpha here cancels a
    /// fade left from an earlier message, and countDown becomes the new display length.
    /// </summary>
    public void displayMsg(string txt, string color = "white", float countDown = 2.0f) {
        screenTxt.text = "<color=" + color + ">" + txt + "</color>";
        screenTxt.CrossFadeAlpha(1, 0.1f, false);
        screenTxtSecondsCount = 0;
        screenTxtMaxSecondsOnScreen = countDown;
        textFading = false;
    }

    public void deleteMsg() {
        screenTxt.text = string.Empty;
        screenTxtSecondsCount = 0;
        textFading = false;
    }

    /// <summary>
    /// One turn icon per turn across all sets, in a single row at x = -125 + 30x with x the flat
    /// turn index (third turn at -65), labelled x + 1. Action icons stack downward at y = 10 - 16k;
    /// performed ones get doneActionSprite, tinted green or red only on the player's turns.
    /// </summary>
    public void drawTurnUI(List<Set> sets) {
        resetTurnUI();
        int x = 0;
        for(int i = 0; i < sets.Count; i++) {
            for(int j = 0; j < sets[i].getTurns().Count; j++) {
                UnityEngine.GameObject go = Instantiate(turnIconPrefab, turnPanel.transform, false);
                turnIcons.Add(go);
                
                Vector3 pos = new Vector3(-125+(30*x), 15f, 0f);
                go.transform.localPosition = pos;
                
                go.GetComponentInChildren<Text>().text = (x+1).ToString();
                for(int k = 0; k < sets[i].getTurns()[j].getActions().Count; k++) {
                    UnityEngine.GameObject go2 = Instantiate(actionIconPrefab, go.transform);
                    if(sets[i].getTurns()[j].getActions()[k].getPerformed()) {
                        go2.GetComponent<Image>().sprite = doneActionSprite;
                        if(sets[i].getTurns()[j].getActorId() == 0) {
                            if(sets[i].getTurns()[j].getActions()[k].getPerformedCorrectly()) {
                                go2.GetComponent<Image>().color = Color.green;
                            } else {
                                go2.GetComponent<Image>().color = Color.red;
                            }
                        }
                    }
                    Vector3 pos2 = new Vector3(0f, 10-(16*k), 0f);
                    go2.transform.localPosition = pos2;
                }
                x++;
            }
        }
    }

    /// <summary>
    /// The list is emptied immediately even though Destroy takes effect at the end of the frame.
    /// </summary>
    public void resetTurnUI() {
        for(int i = 0; i < turnIcons.Count; i++) {
            GameObject go = turnIcons[i];
            Destroy(go);
        }
        turnIcons.Clear();
    }

    /// <summary>
    /// Shows both counters one-based, the action on a smaller second line.
    /// </summary>
    public void updateTurnTitle(int actionCount, int currentTurn) {
        turnTitle.text = "TURN " + (currentTurn+1).ToString() + "\n <size=16>ACTION " + (actionCount+1).ToString() + "</size>";
    }
}
