/*
 * Drives the main game's HUD: it forwards the speak and emote buttons to GameController's
 * queueSpeak and queueEmote, shows timed rich-text messages that fade out, and draws a strip of
 * turn icons with stacked action icons from a list of sets. Update's message timer and displayMsg
 * share screenTxtSecondsCount, screenTxtMaxSecondsOnScreen and textFading, and drawTurnUI clears
 * the previous strip before building a new one, so it can be called repeatedly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIController : MonoBehaviour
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

    private GameController gameController;

    private List<GameObject> turnIcons = new List<GameObject>();

    private bool textFading = false;
    
    void Start()
    {
        gameController = FindObjectOfType<GameController>();
        speakButton.onClick.AddListener(onSpeakButton);
        for(int i = 0; i < emoteButtons.Count; i++) {
            emoteButtons[i].onClick.AddListener(onEmoteButton);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // An empty text means no message. The fade starts one second before expiry, e.g. with
        // countDown 5 just past 4 s, lasts 0.5 s, and deleteMsg clears the text at 5 s; with a
        // countDown of 1 s or less fading begins on the first frame.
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
    /// Reads the name of the EventSystem's selected object, which must be the clicked emote button,
    /// and drops its first nine characters; the remainder must be happy, angry or sad, otherwise
    /// Emote.NULL is returned. A name shorter than nine characters makes Substring throw.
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
    /// Wraps the text in a color rich-text tag, so color must be a value the Text accepts; the
    /// quick fade back to full alpha undoes any fade left from the previous message, and the timer
    /// restarts with countDown as its length.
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
    /// Lays out one icon per turn across all sets in a single row numbered from 1: the flat index x
    /// gives localPosition x = -125 + 30x, so the fourth turn sits at -35. Action icons stack under
    /// their turn at y = 10 - 16k (10, -6, -22...). Performed actions get doneActionSprite, and
    /// only player turns (actor 0) are tinted green or red by correctness.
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
    /// Destroy is deferred to the end of the frame, but the list is cleared at once so the next
    /// draw starts from an empty list.
    /// </summary>
    public void resetTurnUI() {
        for(int i = 0; i < turnIcons.Count; i++) {
            GameObject go = turnIcons[i];
            Destroy(go);
        }
        turnIcons.Clear();
    }

    /// <summary>
    /// Converts the zero-based counters to one-based display, with the action line in a smaller
    /// font size.
    /// </summary>
    public void updateTurnTitle(int actionCount, int currentTurn) {
        turnTitle.text = "TURN " + (currentTurn+1).ToString() + "\n <size=16>ACTION " + (actionCount+1).ToString() + "</size>";
    }
}
