/*
 * Runs one round of the game: Start spawns the protagonist, the AI actors and three props, passes
 * them to TurnGenerator to build a list of sets of turns of actions, then builds one card per set
 * and draws the turn UI. Update drives a state machine that goes from a fade-in cutscene, through
 * an optional tutorial screen and a 3-2-1 intro, into play, and finally to an end screen that
 * stores a percentage score in Global and loads the GameOver scene. During play, setCount,
 * turnCount and actionCount index the current action slot, and each slot lasts timePerAction
 * seconds. In each slot, updateTurn advances the counters, handleAI plays the bot's scripted
 * action once, and handleInput turns clicks or queued speech and emotes into actions that
 * checkIfCorrectInput judges. Actor id 0 is always the player, because spawnActors adds the
 * protagonist to actors first; queueSpeak and queueEmote let other components feed input in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// Main controller that is responsible for controlling the state of the game.

public class GameController : MonoBehaviour 
{
    /// <summary>
    /// Update switches on this value; NULL, or any value without a case, reaches the default branch
    /// and only logs.
    /// </summary>
    public enum State
    {
        cutscene,
        tutorial1,
        intro,
        game,
        paused,
        end,
        NULL
    }

    #region Properties

    /// <summary>
    /// The inspector value decides where Update starts; an unset field holds cutscene, the first
    /// member.
    /// </summary>
    [Header("Current State")]
    public State currentState;

    [Header("Prefabs")]
    public GameObject ActorPrefab;
    public GameObject PropPrefab;

    /// <summary>
    /// tutorialUI1 is shown on the cutscene-to-tutorial path and hidden when skipped; tutorialUI2
    /// is only ever hidden, on entering intro.
    /// </summary>
    public Canvas tutorialUI1;
    public Canvas tutorialUI2;

    #endregion
    #region Defined in the Unity editor

    [Header("GameObjects")]
    public List<GameObject> actors = new List<GameObject>();
    public List<GameObject> props = new List<GameObject>();

    private UIController UIcontroller;
    private CardController cardController;
    private BaseActor player;
    private TurnGenerator generator;

    [Header("Turns & Actions")]
    public int totalNumberOfTurns;
    public int setCount;
    /// <summary>
    /// sets[setCount].getTurns()[turnCount].getActions()[actionCount] is the action expected right
    /// now; turnsPassed counts turn and set advances, not single actions, and is shown in the turn
    /// title.
    /// </summary>
    public int turnCount;
    public int actionCount;
    private int turnsPassed;

    // Time Stuff
    [Header("Time stuff")]
    public float totalTimePassed;
    /// <summary>
    /// Seconds spent in the current action slot; updateTurn resets it to 0 whenever the slot
    /// advances.
    /// </summary>
    public float currentActionTimer;
    public float timePerAction = 3f;

    // Graphics & Sound
    [Header("Graphics & Sound")]
    public Sprite protagSprite;
    public Sprite actorSprite;
    public List<Sprite> propSprites;
    
    public AudioClip buzzSound;
    public AudioClip introSound;
    public AudioClip correct, mistake;
    /// <summary>
    /// audioSrc is created on the "REACT!" beat and carries the buzz and mistake clips; audioSrc2
    /// is created during the cutscene for the intro sound and later carries the correct clip.
    /// </summary>
    private AudioSource audioSrc; 
    private AudioSource audioSrc2;

    #endregion
    #region Defined privately

    // Mostly for the generators

    private List<Set> sets;

    // Previous Action stats
    private int lastActionActorId;
    private Action lastAction;

    // Things that need to be tracked
    private GameObject pointingTo; // Clickable object that the player is "hovering" over
    /// <summary>
    /// Set once the player attempts anything in the current slot, which stops handleInput from
    /// running until updateTurn starts a new slot.
    /// </summary>
    private bool actionDone;
    /// <summary>
    /// updateTurn sets this on every slot advance and Update clears it after the first game frame,
    /// so handleAI fires once at the start of each action slot.
    /// </summary>
    private bool newTurn = true; // So that the AI only happens for the first action of their turn
    /// <summary>
    /// Empty text and Emote.NULL both mean nothing is queued; handleInput clears a queued value on
    /// success, and checkIfCorrectInput clears it on most rejections.
    /// </summary>
    private string queuedSpeak = string.Empty;
    private Action.Emote queuedEmote = Action.Emote.NULL;
    /// <summary>
    /// The two tallies that make up the final score; only judged actions change them.
    /// </summary>
    private int mistakes;
    private int success;


    #endregion
    #region Defined in the Unity editor

    // Game Variables
    [Header("Game Variables")]
    public int numberOfAIActors = 2;
    public int minActionsPerTurn = 1;
    public int maxActionsPerTurn = 3;
    public int minTurnsPerSet = 2;
    public int maxTurnsPerSet = 3;
    public int minTurns = 4;
    public int maxTurns = 6;
    public float chanceOfRepeatedTurn = 0.1f;
    public float chanceOfRepeatedAction = 0.2f;
    public List<string> thingsToSay = new List<string>() { "oh no!", "jesus! fuck! you son of a bitch!", "waaa" };
    public List<Action.Emote> emoteTypes = new List<Action.Emote>();
    public List<string> funnyNames = new List<string>() { "Bob", "Sans", "Pepe", "Isabel de Castilla" };

    // Just a container that the generator uses as possible "move" targets.
    private List<GameObject> moveTargets = new List<GameObject>();

    #endregion
    #region Defined privately for keeping track of already done things (e.g. updating highlight when player hovers over things)

    /// <summary>
    /// The hover raycast is redone only when the mouse has moved since the last frame.
    /// </summary>
    private Vector3 lastMousePos = Vector3.zero;

    // Countdown to intro (3, 2, 1 ...)
    private int introCountDown = 4;
    private float introDuration = 5f;

    // Countdown to end (last musta have a duration afterall)
    private float endCountDown = 3f;
    private bool ended;

    /// <summary>
    /// The fade-in lasts this many seconds.
    /// </summary>
    private float cutsceneCount = 3f;

    #endregion
    #region Public methods

    /// <summary>
    /// While paused, Update does nothing, so the action timer and countdowns freeze until
    /// resumeGame.
    /// </summary>
    public void pauseGame()
    {
        currentState = State.paused;
    }

    /// <summary>
    /// Always goes to game, whichever state was active before.
    /// </summary>
    public void resumeGame()
    {
        currentState = State.game;
    }

    /// <summary>
    /// Picked up on the next game frame by handleInput, and only while the player has not yet acted
    /// in the current slot.
    /// </summary>
    public void queueSpeak(string text)
    {
        queuedSpeak = text;
    }

    public void queueEmote(Action.Emote emote)
    {
        queuedEmote = emote;
    }

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        cardController = gameObject.GetComponent<CardController>();
        UIcontroller= FindObjectOfType<UIController>();

        // Spawning must come before the generator is built, because it fills the actors and
        // moveTargets lists that the generator receives.
        spawnActors(numberOfAIActors);
        spawnProps(3);

        generator = new TurnGenerator
            (
            minActionsPerTurn,
            maxActionsPerTurn,
            minTurns,
            maxTurns,
            minTurnsPerSet,
            maxTurnsPerSet,
            numberOfAIActors + 1,
            chanceOfRepeatedTurn,
            chanceOfRepeatedAction,
            moveTargets,
            thingsToSay,
            emoteTypes,
            actors

            );

        sets = generator.generate();
        // One card text per set, in set order, so the cards match the generated sequence.
        generateCards();
        UIcontroller.drawTurnUI(sets);
        UIcontroller.updateTurnTitle(actionCount, turnsPassed);
    }

    private void generateCards()
    {
        List<string> cardText = new List<string>();
        for (int i = 0; i < sets.Count; i++)
        {
            cardText.Add(sets[i].generateCardText());
        }

        cardController.generateCards(cardText);
    }

    // Update is called once per frame
    void Update()
    {
        switch (currentState)
        {
            case State.cutscene:
                // The blackout alpha fades from opaque to clear as the counter drops from 3 to 0;
                // with 1.5 s left, t = 1 - 1.5/3 = 0.5, which is half transparent.
                cutsceneCount -= Time.deltaTime;

                // Null on the first cutscene frame only, so the intro sound starts once.
                if (audioSrc2 == null)
                {
                    audioSrc2 = gameObject.AddComponent<AudioSource>();
                    audioSrc2.clip = introSound;
                    audioSrc2.Play();
                }
                

                if (cutsceneCount > 0)
                {
                    Image blackout = GameObject.Find("Blackout").GetComponent<Image>();
                    blackout.color = Color.Lerp(
                        Color.black, 
                        new Color(0, 0, 0, 0), 
                        1 - (cutsceneCount / 3));
                } else
                {
                    // This branch always leaves the cutscene state in the same frame, so the Find
                    // runs only once; GameObject.Find does not return inactive objects.
                    GameObject.Find("Blackout").SetActive(false);

                    // The tutorial is shown only if it is enabled in Global and not yet seen; if
                    // its canvas is already active, play goes straight to intro, otherwise the
                    // canvas is shown and the game waits in tutorial1.
                    if (Global.instance.tutorial && !Global.instance.hasSeenTutorial)
                    {
                        currentState = State.intro;
                        if (!tutorialUI1.isActiveAndEnabled)
                        {
                            tutorialUI1.gameObject.SetActive(true);
                            currentState = State.tutorial1;
                        }

                    } else
                    {
                        currentState = State.intro;
                    }

                }

                break;
            case State.tutorial1:

                if (handleSkip(State.intro))
                {
                    tutorialUI1.gameObject.SetActive(false);
                }

                break;

            case State.intro:

                if (tutorialUI2.isActiveAndEnabled)
                {
                    tutorialUI2.gameObject.SetActive(false);
                }

                handleIntro();
                break;
            case State.game:

                // updateTurn runs first, so the light check and input below use the slot as it
                // stands after any advance this frame.
                updateTurn(Time.deltaTime);

                // Attachs light to protagonist
                if (sets[setCount].getTurns()[turnCount].getActorId() == 0)
                {
                    player.attachLight();
                }

                if (!actionDone)
                {
                    handleInput();
                }

                if (newTurn)
                {
                    handleAI();
                }

                newTurn = false;
                
                break;

            case State.paused:
                break;

            case State.end:

                if (!ended)
                {
                    UIcontroller.displayMsg("THE END", "white", 5);
                    ended = true;
                    audioSrc.clip = buzzSound;
                    audioSrc.Play();
                }

                endCountDown -= Time.deltaTime;

                // End Result
               if(endCountDown <= 0)
                {
                    Debug.Log("Mistakes: " + mistakes + " and sucesses: " + success);
                    // The score is the share of successes as a truncated percentage; for example,
                    // 3 successes and 1 mistake give 3/4*100 = 75.
                    Global.instance.lastscore = (int)(((float)success / (float)(mistakes + success)) * (100));

                    UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/GameOver");
                }


                break;

            default:
                Debug.Log("Invalid Game State");
                break;
        }
    }
    /// <summary>
    /// Counts introDuration down from 5 s and shows "3" on every frame while it is above 4. After
    /// that, introCountDown lets each message fire once as the time crosses 4 s ("2"), 3 s ("1")
    /// and 2 s ("REACT!" with the buzz); the 1 s step only decrements, and 0 switches to game. The
    /// else-if chain takes at most one step per frame. audioSrc is created here, so it exists for
    /// the mistake sounds during play.
    /// </summary>
    private void handleIntro()
    {
        introDuration -= Time.deltaTime;

        // Introduction Sequence
        if (introDuration > 0)
        {
            if(introDuration > 4)
            {
                UIcontroller.displayMsg("<size=50>3</size>", "white", 2f);

            } else
            {
                if(introCountDown == 4 && introDuration <= 4f)
                {
                    introCountDown--;
                    UIcontroller.displayMsg("<size=50>2</size>", "white", 2f);
                }
                else if(introCountDown == 3 && introDuration <= 3f)
                {
                    introCountDown--;
                    UIcontroller.displayMsg("<size=50>1</size>", "white", 2f);
                }
                else if(introCountDown == 2 && introDuration <= 2f)
                {
                    introCountDown--;
                    UIcontroller.displayMsg("<size=50>REACT!</size>", "white", 2f);
                    if(audioSrc == null)
                    {
                        audioSrc = gameObject.AddComponent<AudioSource>();
                    }

                    audioSrc.clip = buzzSound;
                    audioSrc.Play();
                }
                else if(introCountDown == 1 && introDuration <= 1f)
                {
                    introCountDown--;
                }
            }

        } else
        {
            currentState = State.game;
        }
    }

    private bool handleSkip(State nextState)
    {
        // GetMouseButtonDown is true only on the frame of the press, while GetKey stays true as
        // long as Return is held.
        if(Input.GetMouseButtonDown(0) || Input.GetKey(KeyCode.Return))
        {
            currentState = nextState;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The hover part keeps at most one Clickable outlined in pointingTo. When the ray moves to a
    /// different Clickable, the outline moves with it; when the ray hits nothing, the outline is
    /// removed.
    /// </summary>
    private void handleInput()
    {
		// Handles changing color of hovered object

        if (Input.mousePosition != lastMousePos)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                GameObject hovered = hit.transform.gameObject;

                if (hovered != null && hovered.GetComponent<Clickable>() != null)
                {
                    if (pointingTo != null)
                    {
                        if (pointingTo != hovered)
                        {
                            pointingTo.GetComponent<Clickable>().hideOutline();
                            pointingTo = hovered;
                            pointingTo.GetComponent<Clickable>().showOutline();
                        }
                    } else
                    {
                        pointingTo = hovered;
                        pointingTo.GetComponent<Clickable>().showOutline();
                    }
                }
            } else
            {
                if (pointingTo != null)
                {
                    pointingTo.GetComponent<Clickable>().hideOutline();
                    pointingTo = null;
                }
            }

            lastMousePos = Input.mousePosition;
        }

		// Handles left click

        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                GameObject hitObject = hit.transform.gameObject;

                if(hitObject.GetComponent<Clickable>() != null)
                {
                    Action actionPerformed = new Action(Action.Type.move, hitObject);
                    if (checkIfCorrectInput(actionPerformed))
                    {
                        player.performAction(actionPerformed);
                    }
                    else
                    {
                        player.performAction(actionPerformed);
                    }

                    actionDone = true;
                }
            }
        }

        // A queued speech is judged like a click: it is cleared here on success, and
        // checkIfCorrectInput clears it on most rejections.
        if (queuedSpeak != string.Empty)
        {
            Action actionPerformed = new Action(Action.Type.speak, queuedSpeak);

            if (checkIfCorrectInput(actionPerformed))
            {
                player.performAction(actionPerformed);
                queuedSpeak = string.Empty;
            } else
            {
                player.performAction(actionPerformed);
            }

            actionDone = true;
        }


        if (queuedEmote != Action.Emote.NULL)
        {
            Action actionPerformed = new Action(Action.Type.emote, queuedEmote);

            if (checkIfCorrectInput(actionPerformed))
            {
                player.performAction(actionPerformed);
                queuedEmote = Action.Emote.NULL;
            } else
            {
                player.performAction(actionPerformed);
            }

            actionDone = true;
        }
    }

    // Checks the performed action against the one expected from the player this turn
    private bool checkIfCorrectInput(Action done)
    {
        Action.Type typeDone = done.getType();

        Turn currentTurn = sets[setCount].getTurns()[turnCount];
        if (currentTurn.getActorId() != 0)
        {
            Debug.Log("It's not your turn!");
            UIcontroller.displayMsg("It's not your turn!", "red", 2f);
            queuedSpeak = string.Empty;
            queuedEmote = Action.Emote.NULL;

            return false;
        }

        Action shouldBeDone = currentTurn.getActions()[actionCount];

        if (shouldBeDone.getType() != typeDone)
        {
            Debug.Log("It was your turn, but you didn't perform the right action! (Performed " + typeDone + ", expected " + shouldBeDone.getTypeAsString() + ")");
            UIcontroller.displayMsg("Wrong action!", "red", 2f);
            shouldBeDone.setPerformed(true);
            audioSrc.clip = mistake;
            audioSrc.Play();
            mistakes = mistakes + 1;
            queuedSpeak = string.Empty;
            queuedEmote = Action.Emote.NULL;
            return false;
        }

        switch (shouldBeDone.getType())
        {
            // For idle, matching the type is enough.
            case Action.Type.idle:
                break;
            case Action.Type.move:
                if(shouldBeDone.getMove() != done.getMove())
                {
                    Debug.Log("Correct action (move) but wrong move target!");
                    UIcontroller.displayMsg("You didn't move right!", "red", 2f);
                    audioSrc.clip = mistake;
                    audioSrc.Play();
                    shouldBeDone.setPerformed(true);
                    mistakes = mistakes + 1;
                    return false;
                }
                break;
            case Action.Type.emote:
                if (shouldBeDone.getEmote() != done.getEmote())
                {
                    Debug.Log("Correct action (emote) but wrong emotion!");
                    UIcontroller.displayMsg("Wrong emotion!", "red", 2f);
                    audioSrc.clip = mistake;
                    audioSrc.Play();
                    shouldBeDone.setPerformed(true);
                    mistakes = mistakes + 1;
                    queuedEmote = Action.Emote.NULL;
                    return false;
                }
                break;
            case Action.Type.speak:
                // The speech comparison ignores case: "OH NO" matches "oh no".
                if (shouldBeDone.getSpeak().ToUpper() != done.getSpeak().ToUpper())
                {
                    Debug.Log("Correct action (speak) but you said the wrong thing!");
                    UIcontroller.displayMsg("You said the wrong thing!", "red", 2f);
                    audioSrc.clip = mistake;
                    audioSrc.Play();
                    shouldBeDone.setPerformed(true);
                    mistakes = mistakes + 1;
                    queuedSpeak = string.Empty;
                    return false;
                }
                break;
        }

        // The performed flag stops a second correct attempt from counting twice.
        if (!shouldBeDone.getPerformed())
        {
            shouldBeDone.setPerformed(true);
            shouldBeDone.setPerformedCorrectly(true);
            UIcontroller.displayMsg("Correct!", "green", 2f);
            audioSrc2.clip = correct;
            audioSrc2.Play();
            success = success + 1;
            Debug.Log("Correct!");
            return true;
        } else
        {
            Debug.Log("You already performed this action! (This doesn't count as a mistake)");
            UIcontroller.displayMsg("You already performed this action", "white", 2f);
            return false;
        }
    }

    /// <summary>
    /// While the player's slot expects speech, the timer runs at 4/5 speed (delta - delta/5), so
    /// with timePerAction = 3 that slot lasts 3 / 0.8 = 3.75 s.
    /// </summary>
    private void updateTurn(float delta)
    {
        currentActionTimer += delta;

        if(sets[setCount].getTurns()[turnCount].getActorId() == 0 
            && sets[setCount].getTurns()[turnCount].getActions()[actionCount].getType() == Action.Type.speak)
        {
            currentActionTimer -= (delta / 5f);
        }

        // When a slot expires, a player who did nothing is judged as idle. The game then moves to
        // the next action, or else the next turn, or else the next set, or else ends. Each advance
        // resets the timer, sets newTurn and clears actionDone.
        if (currentActionTimer >= timePerAction)
        {


            // Player's action time is over: an action not performed counts as idle
            if (sets[setCount].getTurns()[turnCount].getActorId() == 0)
            {
                player.destroyLight();

                if (!actionDone)
                {
                    Action idleAction = new Action(Action.Type.idle);

                    // If the expected action was idle, this counts as a success; otherwise
                    // checkIfCorrectInput has already counted the mistake.
                    if (checkIfCorrectInput(idleAction))
                    {
                        player.performAction(idleAction);
                        audioSrc2.clip = correct;
                        audioSrc2.Play();
                    } else
                    {
                        Debug.Log("You stayed idle but it wasn't the right thing to do!");
                        UIcontroller.displayMsg("Wrong action!", "red", 2f);
                        audioSrc.clip = mistake;
                        audioSrc.Play();
                        player.performAction(idleAction);
                    }
                }
            }

            // go to next action
            if (sets[setCount].getTurns()[turnCount].getNumberOfActions() > (actionCount + 1))
            {
                actionCount++;
                currentActionTimer = 0;
                newTurn = true;
                actionDone = false;
            }
            // go to the next turn (no more actions in this turn)
            else if (sets[setCount].getTurns().Count > (turnCount + 1))
            {
                turnCount++;
                turnsPassed++;
                actionCount = 0;
                currentActionTimer = 0;
                newTurn = true;
                actionDone = false;
            }
            // Go to the next set (no more turns for this set)
            else if (sets.Count > (setCount + 1))
            {
                setCount++;
                turnsPassed++;
                turnCount = 0;
                actionCount = 0;
                currentActionTimer = 0;
                newTurn = true;
                actionDone = false;
            }
            // Nothing else to do... end the game
            else
            {
                // The counters stay on the final slot, so Update's index lookups remain in range
                // once the state is end.
                currentActionTimer = 0;
                currentState = State.end;
                Debug.Log("The game has ended!");
            }

            UIcontroller.updateTurnTitle(actionCount, turnsPassed);
            UIcontroller.drawTurnUI(sets);
        }

    }

	// This handles the bot actions :D
    private void handleAI()
    {
        int actorId = sets[setCount].getTurns()[turnCount].getActorId();
        if (actorId != 0) // Not the player
        {
            Action actionToDo = sets[setCount].getTurns()[turnCount].getActions()[actionCount];
            BaseActor bot = actors[actorId].GetComponent<BaseActor>();

            bot.attachLight();
            bot.performAction(actionToDo);
        }
    }

    // Spawns and sets name as well
    private void spawnActors(int otherActors)
    {
        GameObject newActor = Instantiate(ActorPrefab, new Vector3(0, 0f, 6f), Quaternion.identity);
        newActor.name = "Actor_0 (Protagonist)";
        actors.Add(newActor);

        player = newActor.GetComponent<BaseActor>();
        player.setActorName("You");

        Destroy(newActor.GetComponent<BoxCollider>());
        newActor.GetComponentInChildren<SpriteRenderer>().sprite = protagSprite;

        // Other Actors
        for (int i = 0; i < otherActors; i++)
        {
            Vector3 position = Vector3.zero;
            // Bots with even i go to the right (x from 3 to 8) and odd ones are mirrored to the
            // left, with z from 4 to 7; for example, two bots give Actor_1 on the right and
            // Actor_2 on the left.
            if (i % 2 == 0)
            {
                position = new Vector3(Random.Range(3f, 8f), 0f, Random.Range(4f, 7f));
            } else
            {
                position = new Vector3(-Random.Range(3f, 8f), 0f, Random.Range(4f, 7f));
            }

            newActor = Instantiate(ActorPrefab, position, Quaternion.identity);
            newActor.name = "Actor_" + (i + 1);
            newActor.GetComponentInChildren<SpriteRenderer>().sprite = actorSprite;
            actors.Add(newActor);

            // Apply Random Funny Name :D
            int rand = Random.Range(0, funnyNames.Count);
            newActor.GetComponent<BaseActor>().setActorName(funnyNames[rand]);
            funnyNames.RemoveAt(rand);


        }
    }

    // Putting props as potential move targets
    private void spawnProps(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Vector3 position = Vector3.zero;
            if (i % 2 == 0)
            {
                position = new Vector3(Random.Range(1f, 9f), 0f, Random.Range(6f, 9f));
            }
            else
            {
                position = new Vector3(-Random.Range(1f, 9f), 0f, Random.Range(6f, 9f));
            }

            GameObject newProp = Instantiate(PropPrefab, position, Quaternion.identity);

            switch (i)
            {
                case 0:
                    newProp.name = "Tree";
                    newProp.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                    break;
                case 1:
                    newProp.name = "Tower";
                    newProp.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                    break;
                case 2:
                    newProp.name = "House";
                    newProp.GetComponentInChildren<SpriteRenderer>().sprite = propSprites[i];
                    break;
                default:
                    break;
            }

            props.Add(newProp);
            moveTargets.Add(newProp);
        }
    }




}
