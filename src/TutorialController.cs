/*
 * Runs a scripted tutorial as a state machine driven from Update: a fade-in cutscene, then an
 * intro screen dismissed by click or Return, then four steps where the player must idle, move to a
 * prop, say a set line and show an emote, and finally a short ending that loads the game scene.
 * Start spawns the player and two props, builds four one-action sets from them, and hands card
 * texts to CardController and the turn strip to UIControllerTuto. In each step frame, hover,
 * clicks and the speak or emote queued by the UI are read, and checkIfCorrectInput compares the
 * action with sets[setCount]. A correct action advances setCount and swaps in the next step's
 * panel; a wrong one counts a mistake and plays a sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Update switches on this value and the steps advance in declared order from cutscene to end;
    /// cutscene, the default first value, is also where the second audio source gets created.
    /// </summary>
    public enum State {cutscene, tutorial1, tutoIdle, tutoMove, tutoSpeak, tutoEmote, end, NULL};

    [Header("Current State")]
    public State currentState;

    [Header("Prefabs")]
    public GameObject ActorPrefab;
    public GameObject PropPrefab;
    
    /// <summary>
    /// tutorialUI1 is the intro screen shown after the fade; the four step panels below are swapped
    /// in as the state advances, each step hiding the previous one's panel.
    /// </summary>
    public Canvas tutorialUI1;
    public Canvas tutorialUI2;
    public GameObject idleTuto;
    public GameObject moveTuto;
    public GameObject speakTuto;
    public GameObject emoteTuto;
    
    private UIControllerTuto UIcontroller;
    private CardController cardController;

    [Header("GameObjects")]
    public List<GameObject> actors = new List<GameObject>();
    public List<GameObject> props = new List<GameObject>();
    
    /// <summary>
    /// How long updateTurn waits in the idle step before treating the player's inaction as the idle
    /// action.
    /// </summary>
    public float timePerAction = 3; //seconds

    [Header("Game Variables")]
    public int numberOfAIActors = 2;
    public int minActionsPerTurn = 1, maxActionsPerTurn = 3;
    public int minTurnsPerSet = 2, maxTurnsPerSet = 3;
    public int minTurns = 4, maxTurns = 6;

    public float chanceOfRepeatedTurn = 0.1f;
    public float chanceOfRepeatedAction = 0.2f;

    public List<string> thingsToSay = new List<string>{"oh no!", "jesus! fuck! you son of a bitch!", "waaa"};
    public List<Action.Emote> emoteTypes = new List<Action.Emote>();
    /// <summary>
    /// spawnActors removes each name it assigns from funnyNames, so the list must hold at least one
    /// entry per extra actor spawned.
    /// </summary>
    public List<string> funnyNames = new List<string>{"Bob", "Sans", "Pepe", "Isabel de Castilla"};

    [Header("Turns & Actions")]
    public int totalNumberOfTurns;
    public int setCount;
    public int turnCount;
    public int actionCount;
    private int turnsPassed;

    [Header("Time stuff")]
    public float totalTimePassed;
    public float currentActionTimer;

    [Header("Graphics & Sound")]
    public Sprite protagSprite;
    public Sprite actorSprite;
    public List<Sprite> propSprites;
    public AudioClip buzzSound;
    public AudioClip introSound;
    public AudioClip correct;
    public AudioClip mistake;

    /// <summary>
    /// The tutorial script built by generateTutorial; setCount indexes the step the player is on,
    /// while turnCount and actionCount pick the turn and action inside it.
    /// </summary>
    private List<Set> sets;
    private int lastActionActorId;
    private Action lastAction = null;
    /// <summary>
    /// The Clickable currently outlined under the cursor, or null when the cursor is over nothing
    /// clickable.
    /// </summary>
    private GameObject pointingTo = null;
    private bool actionDone = false;

    private BaseActor player;
    private TurnGenerator generator;
    private List<GameObject> moveTargets = new List<GameObject>();
    /// <summary>
    /// Hover raycasts only run when the mouse has moved away from this stored position.
    /// </summary>
    private Vector3 lastMousePos = Vector3.zero;
    private int mistakes;
    private int success;
    /// <summary>
    /// Filled by UIControllerTuto's button callbacks and consumed by handleInput; string.Empty and
    /// Emote.NULL mean nothing is queued.
    /// </summary>
    private string queuedSpeak = string.Empty;
    private Action.Emote queuedEmote = Action.Emote.NULL;
    private bool ended = false;
    /// <summary>
    /// Seconds the end state waits before loading the game scene.
    /// </summary>
    private float endCountDown = 3;

    //cutscene
    private float cutsceneCount = 3;
    /// <summary>
    /// audioSrc plays the buzz and mistake clips; audioSrc2, created on the first cutscene frame,
    /// plays the intro and correct clips.
    /// </summary>
    AudioSource audioSrc;
    AudioSource audioSrc2;
    
    /// <summary>
    /// Order matters: props must exist before generateTutorial, because the move step targets
    /// props[0], and sets must exist before cards and the turn strip are drawn. spawnActors(0)
    /// creates only the player.
    /// </summary>
    void Start()
    {
        cardController = gameObject.GetComponent<CardController>();
        UIcontroller = FindObjectOfType<UIControllerTuto>();
        
        // Reuses an already assigned source, otherwise adds one to this object.
        if(audioSrc == null) {
            audioSrc = gameObject.AddComponent<AudioSource>();
        }
        
        spawnActors(0);
        spawnProps(2);
        sets = generateTutorial();
        
        generateCards();
        UIcontroller.drawTurnUI(sets);
        UIcontroller.updateTurnTitle(actionCount, turnsPassed);
    }

    /// <summary>
    /// Collects one card text per set, in set order, and passes them all to CardController in a
    /// single call.
    /// </summary>
    private void generateCards() {
        List<string> cardTexts = new List<string>();
        for(int i = 0; i < sets.Count; i++) {
            cardTexts.Add(sets[i].generateCardTextTutorial());
        }
        cardController.generateCards(cardTexts);
    }

    void Update()
    {
        switch(currentState) 
        {
            // Fades the Blackout image from opaque to clear over three seconds: t = 1 -
            // cutsceneCount/3, so with 1.5 s left the alpha is 0.5.
            case State.cutscene :
            cutsceneCount -= Time.deltaTime;

            // Created and started only once; audioSrc2 is also used later for the correct sound,
            // so the tutorial steps rely on this state having run first.
            if(audioSrc2 == null) {
                audioSrc2 = gameObject.AddComponent<AudioSource>();
                audioSrc2.clip = introSound;
                audioSrc2.Play();
            }

            if(cutsceneCount > 0) {
                Image img = GameObject.Find("Blackout").GetComponent<Image>();
                img.color = Color.Lerp(Color.black, new Color(0,0,0,0), 1-(cutsceneCount/3));
            } else {
                GameObject.Find("Blackout").SetActive(false);
                currentState = State.tutorial1;
                if(!tutorialUI1.isActiveAndEnabled) {
                    tutorialUI1.gameObject.SetActive(true);
                }
            }
            break;

            case State.tutorial1 :
            // GetKey stays true while Return is held, whereas the mouse check fires only on the
            // frame of the press.
            if(handleSkip(State.tutoIdle)) {
                tutorialUI1.gameObject.SetActive(false);
            }
            break;

            // Only the idle step runs updateTurn, where the player passes by doing nothing; clicks
            // still go through handleInput and are judged against the idle action.
            case State.tutoIdle :
            if(!idleTuto.activeSelf) {
                idleTuto.SetActive(true);
            }
            handleInput();
            updateTurn(Time.deltaTime);
            break;

            // The panel swap happens once: after moveTuto is active this branch only handles
            // input. Each later step hides the previous step's panel the same way.
            case State.tutoMove :
            if(!moveTuto.activeSelf) {
                idleTuto.SetActive(false);
                moveTuto.SetActive(true);
            }
            handleInput();
            break;

            case State.tutoSpeak :
            if(!speakTuto.activeSelf) {
                moveTuto.SetActive(false);
                speakTuto.SetActive(true);
            }
            handleInput();
            break;

            case State.tutoEmote :
            if(!emoteTuto.activeSelf) {
                speakTuto.SetActive(false);
                emoteTuto.SetActive(true);
            }
            handleInput();
            break;

            case State.end :

            // ended makes the message and buzz play once; the scene loads when endCountDown (3 s)
            // runs out, before the 5 s message would expire.
            if(!ended) {
                UIcontroller.displayMsg("THE END (of the tutorial)", "white", 5f);
                ended = true;
                audioSrc.clip = buzzSound;
                audioSrc.Play();
            }
            endCountDown -= Time.deltaTime;
            if(endCountDown <= 0) {
                Debug.Log("Mistakes: " + mistakes + " and sucesses: " + success);
                // Records on the shared Global instance that the tutorial was seen, then switches
                // to the Game scene.
                Global.instance.hasSeenTutorial = true;
                SceneManager.LoadScene("Scenes/Game");
            }
            break;
            
            default :
            Debug.Log("Invalid Game State");
            break;
        }
    }

    /// <summary>
    /// Builds four sets, each with a single turn for actor 0 (the player) holding one action: idle,
    /// move to props[0], speak the exact text "This is a tutorial", and a happy emote. setCount
    /// walks these in order, so their order must match the state sequence tutoIdle, tutoMove,
    /// tutoSpeak, tutoEmote.
    /// </summary>
    private List<Set> generateTutorial() {
        List<Set> res = new List<Set>();

        Set s0 = new Set();
        List<Action> actions0 = new List<Action>();
        actions0.Add(new Action(Action.Type.idle));
        Turn t0 = new Turn(actions0, 0);
        s0.setTurns(new List<Turn>{t0});
        res.Add(s0);

        Set s1 = new Set();
        List<Action> actions1 = new List<Action>();
        actions1.Add(new Action(Action.Type.move, props[0]));
        Turn t1 = new Turn(actions1, 0);
        s1.setTurns(new List<Turn>{t1});
        res.Add(s1);

        Set s2 = new Set();
        List<Action> actions2 = new List<Action>();
        actions2.Add(new Action(Action.Type.speak, "This is a tutorial"));
        Turn t2 = new Turn(actions2, 0);
        s2.setTurns(new List<Turn>{t2});
        res.Add(s2);

        Set s3 = new Set();
        List<Action> actions3 = new List<Action>();
        actions3.Add(new Action(Action.Type.emote, Action.Emote.happy));
        Turn t3 = new Turn(actions3, 0);
        s3.setTurns(new List<Turn>{t3});
        res.Add(s3);

        return res;
    }

    /// <summary>
    /// Switches to nextState and returns true on a left-click press or while Return is held; the
    /// caller hides its screen only when this returns true.
    /// </summary>
    private bool handleSkip(State nextState) {
       if(Input.GetMouseButtonDown(0) || Input.GetKey(KeyCode.Return)) {
            currentState = nextState;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Makes three independent checks each frame: hover outline, click as a move, and any queued
    /// speak or emote. Every attempted action is played on the player whether or not
    /// checkIfCorrectInput accepts it; the check only decides scoring, messages and state changes.
    /// </summary>
    private void handleInput() {

        // Moves the outline from the previously pointed object to a newly hit Clickable; a hit on
        // a non-clickable object leaves the current outline in place, and hitting nothing clears
        // it.
        if(Input.mousePosition != lastMousePos) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit)) {
                GameObject go = hit.transform.gameObject;
                if(go != null && go.GetComponent<Clickable>() != null) {
                    if(pointingTo != null) {
                        if(pointingTo != go) {
                            pointingTo.GetComponent<Clickable>().hideOutline();
                            pointingTo = go;
                            pointingTo.GetComponent<Clickable>().showOutline();
                        }
                    } else {
                        pointingTo = go;
                        pointingTo.GetComponent<Clickable>().showOutline();
                    }
                }
            } else {
                if(pointingTo != null) {
                    pointingTo.GetComponent<Clickable>().hideOutline();
                    pointingTo = null;
                }
            }
            lastMousePos = Input.mousePosition;
        }
        
        // Any click on a Clickable becomes a move action toward it, so in the move step the
        // clicked object is what gets compared with props[0].
        if(Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit)) {
                GameObject target = hit.transform.gameObject;
                if(target.GetComponent<Clickable>() != null) {
                    Action doing = new Action(Action.Type.move, target);
                    if(checkIfCorrectInput(doing)) {
                        player.performAction(doing);
                    } else {
                        player.performAction(doing);         
                    }
                }
            }
        }

        // On success the queue is cleared here; most failure paths in checkIfCorrectInput clear it
        // themselves, so a rejected line is not retried every frame.
        if(queuedSpeak != string.Empty) {
            Action doing = new Action(Action.Type.speak, queuedSpeak);
            if(checkIfCorrectInput(doing)) {
                player.performAction(doing);
                queuedSpeak = string.Empty;
            } else {
                player.performAction(doing);
            }
        }

        if(queuedEmote != Action.Emote.NULL) {
            Action doing = new Action(Action.Type.emote, queuedEmote);
            if(checkIfCorrectInput(doing)) {
                player.performAction(doing);
                queuedEmote = Action.Emote.NULL;
            } else {
                player.performAction(doing);  
            }
        }
    }

    /// <summary>
    /// Judges an action against the expected one at
    /// sets[setCount].getTurns()[turnCount].getActions()[actionCount] and returns true only for a
    /// first correct performance. A turn owned by another actor, a different type, or a wrong move
    /// target, emotion or text returns false; all of these except the other-actor case count a
    /// mistake and play the mistake clip. Idle needs only the type to match.
    /// </summary>
    private bool checkIfCorrectInput(Action done) {
        Action.Type type = done.getType();
        Turn current = sets[setCount].getTurns()[turnCount];
        if(current.getActorId() != 0) { //not player
            Debug.Log("It's not your turn!");
            UIcontroller.displayMsg("It's not your turn!", "red", 2f);
            queuedSpeak = string.Empty;
            queuedEmote = Action.Emote.NULL;
            return false;
        } else { //it's the player
            Action correct = current.getActions()[actionCount];
            if(correct.getType() != type) {
                Debug.Log("It was your turn, but you didn't perform the right action! (Performed " + type + ", expected " + correct.getTypeAsString() + ")");
                UIcontroller.displayMsg("Wrong action!", "red", 2f);

                audioSrc.clip = mistake;
                audioSrc.Play();
                
                mistakes++;
                queuedSpeak = string.Empty;
                queuedEmote = Action.Emote.NULL;
                return false;
            } else {
                switch(correct.getType()) {
                    case Action.Type.idle :
                    break;

                    case Action.Type.move :
                    // The expected target is props[0] from generateTutorial, so clicking the other
                    // prop fails here.
                    if(correct.getMove() != done.getMove()) {
                        Debug.Log("Correct action (move) but wrong move target!");
                        UIcontroller.displayMsg("You didn't move right!", "red", 2f);
                        audioSrc.clip = mistake;
                        audioSrc.Play();
                        mistakes++;
                        queuedSpeak = string.Empty;
                        queuedEmote = Action.Emote.NULL;
                        return false;
                    }
                    break;

                    case Action.Type.emote :
                    if(correct.getEmote() != done.getEmote()) {
                        Debug.Log("Correct action (emote) but wrong emotion!");
                        UIcontroller.displayMsg("Wrong emotion!", "red", 2f);
                        audioSrc.clip = mistake;
                        audioSrc.Play();
                        mistakes++;
                        queuedEmote = Action.Emote.NULL;
                        return false;
                    }
                    break;

                    case Action.Type.speak :
                    // Exact, case-sensitive string comparison: "this is a tutorial" would fail.
                    if(correct.getSpeak() != done.getSpeak()) {
                        Debug.Log("Correct action (speak) but you said the wrong thing!");
                        UIcontroller.displayMsg("You said the wrong thing!", "red", 2f);
                        audioSrc.clip = mistake;
                        audioSrc.Play();
                        mistakes++;
                        queuedSpeak = string.Empty;
                        return false;
                    }
                    break;
                }

                // Marks the action performed and correct, which drawTurnUI reads to tint its icon
                // green, then advances to the next step's state. Idle is absent from the chain
                // below because updateTurn sets tutoMove itself. After the emote step setCount
                // becomes 4, past the last set, but the end state no longer calls handleInput, so
                // that index is never read.
                if(!correct.getPerformed()) {
                    correct.setPerformed(true);
                    correct.setPerformedCorrectly(true);
                    UIcontroller.displayMsg("Correct!", "green", 2f);
                    audioSrc2.clip = this.correct;
                    audioSrc2.Play();
                    success++;

                    Debug.Log("Correct!");

                    if(correct.getType() == Action.Type.emote) {
                        currentState = State.end;
                    } else if(correct.getType() == Action.Type.move) {
                        currentState = State.tutoSpeak;
                    } else if(correct.getType() == Action.Type.speak) {
                        currentState = State.tutoEmote;
                    }

                    setCount++;

                    return true;
                } else {
                    Debug.Log("You already performed this action! (This doesn't count as a mistake)");
                    UIcontroller.displayMsg("You already performed this action", "white", 2f);
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Accumulates frame time and, once timePerAction seconds have passed on a player turn, submits
    /// an idle action; in the idle step that is the expected action, so after 3 s
    /// checkIfCorrectInput advances setCount and this moves to tutoMove. The timer is not reset;
    /// the state change is what stops further calls from Update.
    /// </summary>
    private void updateTurn(float delta) {
        currentActionTimer += delta;
        if(currentActionTimer >= timePerAction) {
            if(sets[setCount].getTurns()[turnCount].getActorId() == 0 && !actionDone) {
                Action toDo = new Action(Action.Type.idle);
                if(checkIfCorrectInput(toDo)) {
                    player.performAction(toDo); //player is idle            
                    // checkIfCorrectInput has already started the correct clip on audioSrc2; this
                    // restarts it.
                    audioSrc2.clip = correct;
                    audioSrc2.Play();
                    currentState = State.tutoMove;
                } else {
                    Debug.Log("You stayed idle but it wasn't the right thing to do!");
                    UIcontroller.displayMsg("Wrong action!", "red", 2f);
                    audioSrc.clip = mistake;
                    audioSrc.Play();
                    mistakes++;
                    player.performAction(toDo);
                }
            }
            // Redraws the strip once the timer has passed, so the now-performed idle action
            // appears green.
            UIcontroller.updateTurnTitle(actionCount, turnsPassed);
            UIcontroller.drawTurnUI(sets);
        }
    }

    /// <summary>
    /// For a turn owned by a non-player actor, spotlights that actor and plays its current action;
    /// actorId indexes actors, so ids must follow spawn order with the player at 0.
    /// </summary>
    private void handleAI() {
        
        int actorId = sets[setCount].getTurns()[turnCount].getActorId();
        if(actorId != 0) {
            Action toPerform = sets[setCount].getTurns()[turnCount].getActions()[actionCount];
            BaseActor ai = actors[actorId].GetComponent<BaseActor>();
            ai.attachLight();
            ai.performAction(toPerform);
        }
    }

    /// <summary>
    /// Spawns the player at (0,0,6) as actors[0] and keeps its BaseActor in player, then
    /// otherActors extra actors alternating right (even i) and left (odd i) of center, e.g. i=1
    /// gets x between -8 and -3. With otherActors 0, as Start passes, only the player exists.
    /// </summary>
    private void spawnActors(int otherActors) {
        GameObject go = Instantiate(ActorPrefab, new Vector3(0,0,6), Quaternion.identity);
        go.name = "Actor_0 (Protagonist)";
        actors.Add(go);
        player = go.GetComponent<BaseActor>();
        player.setActorName("You");
        player.attachLight();
        player.spotLightFades = false;
        // Removing the player's box collider means the hover and click raycasts in handleInput
        // can't hit the player through that collider.
        Destroy(go.GetComponent<BoxCollider>());
        go.GetComponentInChildren<SpriteRenderer>().sprite = protagSprite;

        for(int i = 0; i < otherActors; i++) {
            Vector3 pos = Vector3.zero;
            if(i%2 == 0) {
                pos = new Vector3(Random.Range(3.0f, 8.0f), 0, Random.Range(4.0f, 7.0f));            
            } else {
                pos = new Vector3(-Random.Range(3.0f, 8.0f), 0, Random.Range(4.0f, 7.0f));            
            }
            go = Instantiate(ActorPrefab, pos, Quaternion.identity);
            go.name = "Actor_"+(i+1);
            go.GetComponentInChildren<SpriteRenderer>().sprite = actorSprite;
            actors.Add(go);
            int nameIndex = Random.Range(0, funnyNames.Count);
            go.GetComponent<BaseActor>().setActorName(funnyNames[nameIndex]);
            // Removing the name stops two actors sharing it; the integer Random.Range excludes
            // Count, so nameIndex stays valid while the list is non-empty.
            funnyNames.RemoveAt(nameIndex);
        }
    }

    /// <summary>
    /// Places n props alternating right and left at z between 6 and 9, naming the first three Tree,
    /// Tower and House with propSprites[i]; any prop past index 2 keeps the prefab's name and
    /// sprite. Each goes into props and moveTargets in spawn order, so props[0] is the Tree used by
    /// the move step.
    /// </summary>
    private void spawnProps(int n) {
        for(int i = 0; i < n; i++) {
            Vector3 pos = Vector3.zero;
            if(i%2 == 0) {
                pos = new Vector3(Random.Range(1.0f, 9.0f), 0, Random.Range(6.0f, 9.0f));
            } else {
                pos = new Vector3(-Random.Range(1.0f, 9.0f), 0, Random.Range(6.0f, 9.0f));
            }
            GameObject go = Instantiate(PropPrefab, pos, Quaternion.identity);
            switch(i) {
                case 0 :
                go.name = "Tree";
                go.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                break;

                case 1 :
                go.name = "Tower";
                go.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                break;

                case 2 :
                go.name = "House";
                go.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                break;
            }
            props.Add(go);
            moveTargets.Add(go);
        }
    }

    /// <summary>
    /// Called from UIControllerTuto's speak button; the text is judged on the next handleInput
    /// call, which only runs in the four step states.
    /// </summary>
    public void queueSpeak(string text) {
        queuedSpeak = text;
    }

    public void queueEmote(Action.Emote emote) {
        queuedEmote = emote;
    }
}
