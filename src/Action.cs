/*
 * Describes one step an actor can take: its kind, the one payload that kind uses (a target object,
 * a line of text or an emotion), and two flags recording whether it was performed and whether
 * correctly. Each typed constructor fills only the payload for its kind. The getters for the other
 * payloads log a message and return null, an empty string or Emote.NULL. BaseActor.performAction
 * reads the kind and payload, then sets the performed flag.
 */
using UnityEngine;

public class Action
{
    /// <summary>
    /// The string constructor and setType(string) never choose NULL; it only arrives through the
    /// enum overloads.
    /// </summary>
    public enum Type {idle, move, speak, emote, NULL};
    public enum Emote {happy, angry, sad, NULL};
    private GameObject moveTo;
    private Type actionType;
    /// <summary>
    /// Both flags start false and change only through their setters.
    /// </summary>
    private bool performed;
    private bool performedCorrectly;

    private Emote emote = Emote.NULL;
    private string speak = string.Empty;

    public Action(Type type)
    {
        actionType = type;
    }

    public Action(Type type, GameObject moveTo)
    {
        actionType = type;
        this.moveTo = moveTo;
    }

    public Action(Type type, string speak)
    {
        actionType = type;
        this.speak = speak;
    }

    public Action(Type type, Emote emote)
    {
        actionType = type;
        this.emote = emote;
    }



    /// <summary>
    /// Maps the four lowercase names to a kind. Any other string, such as "Idle", logs an error and
    /// leaves actionType at its default of idle, with no payload set.
    /// </summary>
    public Action(string type)
    {
        switch (type)
        {
            case "idle":
                actionType = Type.idle;
                break;
            case "move":
                actionType = Type.move;
                break;
            case "speak":
                actionType = Type.speak;
                break;
            case "emote":
                actionType = Type.emote;
                break;
            default:
                Debug.LogError("Action type not supported");
                break;
        }
    }

    public bool getPerformed() { return performed;}
    public bool getPerformedCorrectly() { return performedCorrectly; }

    public void setPerformed(bool performed) { this.performed = performed;}

    public void setPerformedCorrectly(bool right) 
    {  
        this.performedCorrectly = right; 
    }


    public Type getType() { return actionType;}

    public string getTypeAsString() { return actionType.ToString();}

    public void setType(Type newType) { actionType = newType;}

    /// <summary>
    /// Uses the same mapping as the string constructor, but an unknown name logs an error and keeps
    /// the current kind.
    /// </summary>
    public void setType(string newType) 
    {
        switch (newType)
        {
            case "idle":
                actionType = Type.idle;
                break;
            case "move":
                actionType = Type.move;
                break;
            case "speak":
                actionType = Type.speak;
                break;
            case "emote":
                actionType = Type.emote;
                break;
            default:
                Debug.LogError("Action type not supported");
                break;
        }
    }

    public GameObject getMove()
    {
        if (moveTo != null)
        {
            return moveTo;
        }
        else
        {
            // Concatenating this calls ToString, so the log names the action.
            Debug.Log(this + "does no have a move target (maybe it's not a 'move' action?)");
            return null;
        }
        
    }

    public string getSpeak()
    {
        // An action built with an empty string is treated as one with no text.
        if (speak != string.Empty)
        {
            return speak;
        }
        else
        {
            Debug.Log(this + "does no have a speak string (maybe it's not a 'speak' action?)");
            return string.Empty;
        }

    }

    public Emote getEmote()
    {
        if (emote != Emote.NULL)
        {
            return emote;
        }
        else
        {
            Debug.Log(this + "does no have an emotion attached (maybe it's not a 'emote' action?)");
            return Emote.NULL;
        }

    }



    public override string ToString()
    {
        // Because this switches on the name string, a NULL kind lands in the default branch. A
        // speak action with no text prints empty quotes, e.g. [Action: speak saying ''].
        switch (actionType.ToString())
        {
            case "idle":
                return string.Format("[Action: " + actionType.ToString() + "]");
            case "move":
                if (moveTo != null)
                {
                    return string.Format("[Action: " + actionType.ToString() + " to " + moveTo + "]");
                }
                else
                {
                    return string.Format("[Action: " + actionType.ToString() + " to somewhere]");
                }
            case "speak":
                return string.Format("[Action: {0} saying '{1}']", actionType, speak);
            case "emote":
                return string.Format("[Action: " + actionType.ToString() + " " + emote.ToString() + "]");
            default:
                return string.Format("[Action, unknown type?]");         
        }
    }


}
