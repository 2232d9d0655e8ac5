/*
 * Drives an on-stage actor from Action objects. performAction turns each action into a state, a
 * speech bubble or a walk target, plays a step or talk sound and marks the action performed.
 * Update then advances the walk toward moveTarget and counts down the lifetime of the speech
 * bubble and the spotlight, destroying each when its timer runs out. All of this pauses whenever a
 * GameController exists and is not in its game state. The create and destroy methods share the
 * countdown fields and reset them to 3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseActor : MonoBehaviour
{
    public enum State {idle, moving, speaking, emoting};

    public State currentState;

    public Vector3 moveTarget = Vector3.zero;

    public GameObject speechBubble;
    public GameObject speechBubblePrefab;

    public GameObject spotLight;
    public GameObject ActorSpotLightPrefab;

    /// <summary>
    /// Looked up once in Start; if none exists, Update runs every frame without pausing.
    /// </summary>
    private GameController controller;

    public float speed = 3f;

    public bool spotLightFades = true;

    public AudioClip stepsound;
    public AudioClip talksound;

    private AudioSource audioSrc;

    /// <summary>
    /// Both timers start at 1.5 seconds but are only ever reset to 3 by destroy or replace, so the
    /// first light and bubble last 1.5 seconds and later ones 3.
    /// </summary>
    private float spotLightCountdown = 1.5f;
    private float speechBubbleCountdown = 1.5f;

    private string funnyName = "bob";

    // Start is called before the first frame update
    void Start()
    {
        controller = FindObjectOfType<GameController>();

        

    }

    // Update is called once per frame
    void Update()
    {
        if(controller == null || controller.currentState == GameController.State.game)
        {
            switch (currentState)
            {
                case State.idle:
                    break;
                case State.moving:
                    // speed is in units per second, scaled by the frame's Time.deltaTime.
                    transform.position = Vector3.MoveTowards(transform.position, moveTarget, speed * Time.deltaTime);
                    // MoveTowards returns the target itself once it is within one step, so this
                    // exact comparison does end the walk.
                    if(transform.position == moveTarget)
                    {
                        currentState = State.idle;
                    }
                    break;
                case State.speaking:
                    break;
                case State.emoting:
                    break;
                default:
                    Debug.LogError("Unknown state in " + this.gameObject.name + "'s update method. This shouldn't happen");
                    break;
            }
            if (spotLight != null)
            {  
                // With fading off, the countdown is frozen and the light stays until destroyLight
                // is called or attachLight replaces it.
                if (spotLightFades == true)
                {
                    spotLightCountdown -= Time.deltaTime;
                }

                if(spotLightCountdown <= 0)
                {
                  destroyLight();      
                }
            }

            if(speechBubble != null)
            {
                speechBubbleCountdown -= Time.deltaTime;
                if (speechBubbleCountdown <= 0)
                {
                    destroySpeechBubble();
                }
            }
        }
    }


    public void performAction(Action a)
    {
        switch (a.getType()) 
        {

            case Action.Type.idle:
                Debug.Log(this + " performing idle action");
                currentState = State.idle;
                a.setPerformed(true);
                break;
            case Action.Type.move:
                Debug.Log(this + " performing move action");
                // A null target makes moveToObject do nothing, yet the action is still marked
                // performed.
                moveToObject(a.getMove());
                a.setPerformed(true);
                // The AudioSource is added on the first move or speak and reused after that; emote
                // plays no sound.
                if (!audioSrc)
                {
                    audioSrc = this.gameObject.AddComponent<AudioSource>();
                }
                audioSrc.pitch = 1f;
                audioSrc.clip = stepsound;
                audioSrc.Play();
                break;
            case Action.Type.speak:
                Debug.Log(this + " performing speak action");
                speak(a.getSpeak());
                a.setPerformed(true);

                if (!audioSrc)
                {
                    audioSrc = this.gameObject.AddComponent<AudioSource>();
                }
                audioSrc.pitch = Random.Range(0.7f, 1.2f);
                audioSrc.clip = talksound;
                audioSrc.Play();

                break;
            case Action.Type.emote:
                Debug.Log(this + " performing emote action");
                emote(a.getEmote());
                a.setPerformed(true);
                break;

            default:
                Debug.Log("Action type not valid.");
                break;
        }
    }


    public void moveToPoint(Vector3 p)
    {
        // Both branches set the same target, 0.1 lower in z than p; only a walk that is not
        // already running switches the state to moving.
        if(currentState != State.moving)
        {
            moveTarget = p;
            moveTarget.z -= 0.1f;
            currentState = State.moving;
            
        }
        else
        {
            moveTarget = p;
            moveTarget.z -= 0.1f;
        }
    }

    public void moveToObject(GameObject obj)
    {
        if(obj != null)
        {
            Vector3 p = obj.transform.position;
            // The offset is r2 to the right or to the left, at random, and -0.2*r2 in z. For
            // example, r2 = 2 gives (+2, 0, -0.4) or (-2, 0, -0.4).
            float r = Random.Range(0f, 1f);
            float r2 = Random.Range(1f, 2.5f);
            if(r > 0.5f)
            {
                p = p + new Vector3(r2, 0, -0.2f * r2);
            }
            else
            {
                p = p + new Vector3(-r2, 0, -0.2f * r2);
            }
            


            // Only points past ±8.5 are pulled in, and then to ±7.5: x = 9 becomes 7.5 while x = 8
            // is kept.
            if(p.x > 8.5f || p.x < -8.5f)
            {
                p.x = Mathf.Clamp(p.x, -7.5f, 7.5f);
            }


            moveToPoint(p);
        }
    }

    public void emote(Action.Emote e)
    {
        currentState = State.emoting;
        string s = string.Empty;
        switch (e)
        {
            case Action.Emote.happy:
                s = ":D";
                break;
            case Action.Emote.angry:
                s = ">:C";
                break;
            case Action.Emote.sad:
                s = ":(";
                break;
            // An Emote with no face, such as NULL, still opens a bubble, with empty text.
            default:
                break;
        }

        createSpeechBubble(s);
        
    }

    public void speak(string s)
    {
        currentState = State.speaking;
        createSpeechBubble(s);
    }

    public void createSpeechBubble(string text)
    {
        // Replacing a live bubble restarts its 3-second timer. The new bubble is parented to the
        // actor, so it follows the walk.
        if(speechBubble != null)
        {
            Destroy(speechBubble);
            speechBubbleCountdown = 3f;
        }

        
        speechBubble = Instantiate(speechBubblePrefab, this.gameObject.transform);

        // The prefab must carry a Text component somewhere beneath it, or this lookup gives null
        // and the next line throws.
        Text t = speechBubble.GetComponentInChildren<Text>();
        t.text = text;


    }

    public void destroySpeechBubble()
    {
        if(speechBubble != null)
        {
            Destroy(speechBubble);
            speechBubbleCountdown = 3f;
        }
    }

    public void attachLight()
    {
        if(spotLight != null)
        {
            Destroy(spotLight);
            spotLightCountdown = 3f;
        }

        spotLight = Instantiate(ActorSpotLightPrefab, this.gameObject.transform);
    }

    public void destroyLight()
    {
        if (spotLight != null)
        {
            Destroy(spotLight);
            spotLightCountdown = 3f;
        }
    }
    
    public string getActorName() { return funnyName; }
    public void setActorName(string name) { funnyName = name; }
}
