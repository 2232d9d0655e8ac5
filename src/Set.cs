using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of consecutive turns shown as one card. The generator constructor fills turns at once.
/// The parameterless one leaves turns and generator null until they are assigned.
/// </summary>
public class Set {

    private List<Turn> turns;
    private TurnGenerator generator;
    private bool theEnd = false;

    /// <summary>
    /// Turns are generated here, so every range, list and chance on the generator must already be
    /// set.
    /// </summary>
    public Set(TurnGenerator generator, int index) {
        this.generator = generator;
        turns = generateTurns();
    }

    /// <summary>
    /// Call setTurns before getTurns or card text. regenerateSet, setAsFinal and generateCardText
    /// read the generator, which this constructor does not set.
    /// </summary>
    public Set() {}

    public List<Turn> getTurns() {
        return turns;
    }

    public void setTurns(List<Turn> turns) {
        this.turns = turns; 
    }

    public void regenerateSet() {
        turns = generateTurns();
    }

    /// <summary>
    /// A set at or above maxTurnsPerSet loses its last turn. With a max of 4, a 4-turn set ends
    /// with 3 and a 3-turn set stays at 3. Either way the card text then ends with -THE END-.
    /// </summary>
    public void setAsFinal() {
        // If this set has max number of turns, 
        // remove one turn (set to have 1 less turn and not have the max)
        if (turns.Count >= generator.maxTurnsPerSet) {
            turns.RemoveAt(turns.Count - 1);
        }
        theEnd = true;
    }

    private List<Turn> generateTurns() {
        List<Turn> generatedTurns = new List<Turn>();
        // The int overload of Random.Range excludes its upper bound, so +1 makes the max
        // reachable: min 2 and max 4 give 2, 3 or 4 turns.
        int randomTurnNumber = Random.Range(generator.minTurnsPerSet, generator.maxTurnsPerSet + 1);

        int lastActor = -1;
        for (int i = 0; i < randomTurnNumber; i++) {
            // Returns -1 when no actor is accepted within maxTries; the turn keeps that id as is.
            int actor = generateValidActor(i, lastActor);
            lastActor = actor;

            // Generate 1 to N actions, with N the max actions per turn
            Action.Type lastActionType = Action.Type.NULL;
            // Same inclusive bound as the turn count. lastActionType restarts at NULL for each
            // turn, so repeats are only checked within one turn.
            int currentActions = Random.Range(generator.minActionsPerTurn, generator.maxActionsPerTurn + 1);
            List<Action> generatedActions = new List<Action>();
            for (int j = 0; j < currentActions; j++) {
                Action currentAction = generateValidAction(lastActionType);
                lastActionType = currentAction.getType();

                generatedActions.Add(currentAction);
            }

            Turn newTurn = new Turn(generatedActions, actor);
            generatedTurns.Add(newTurn);
        }

        return generatedTurns;
    }

    /// <summary>
    /// Actor 0 is the player and never opens a set. Later turns repeat the previous actor only when
    /// the chance roll passes; otherwise another draw is made. With numberOfActors of 1 the first
    /// turn can only draw 0, so it always ends in -1.
    /// </summary>
    private int generateValidActor(int turn, int lastActor) {
        int actor = -1;
        bool valid = false;
        for (int i = 0; !valid && i < generator.maxTries; i++) {
            // Choose a random actor - 0 is you
            int newActor = Random.Range(0, generator.numberOfActors);

            // For the first turn, no other 0 is possible - the first action
            // must always be from another actor.
            if (turn != 0) {
                // Check wheter the actor is equal to the one before
                // This is only valid in a chance scenario
                if (newActor == lastActor) {
                    // The float overload includes both ends, so with a chance of 0 a roll of
                    // exactly 0 still passes, and a chance of 1 always passes.
                    float randomChanceOfRepeatedTurn = Random.Range(0f, 1f);
                    // If it is within the given chance, it's a valid option
                    // If it is not, try to generate another actor
                    if (randomChanceOfRepeatedTurn <= generator.chanceOfRepeatedTurn) {
                        actor = newActor;
                        valid = true;
                    }
                }
                // If it's not equal, it's a valid option
                else {
                    actor = newActor;
                    valid = true;
                }
            }
            // If the turn is zero, no additional check is needed
            else {
                if (newActor != 0) {
                    actor = newActor;
                    valid = true;
                }
            }
        }

        if (! valid) {
            Debug.LogError("Failure generating valid " + this + ", max attempts reached");
            return -1;
        }

        return actor;
    }

    /// <summary>
    /// A type equal to the previous one is accepted only if the chance roll passes. After maxTries
    /// failures the NULL-type default is returned and still added to the turn.
    /// </summary>
    private Action generateValidAction(Action.Type lastActionType) {
        Action action = new Action(Action.Type.NULL); //defaults to none
        bool valid = false;
        for (int i = 0; !valid && i < generator.maxTries; i++) {
            // Generate a random action type within range
            Action.Type newType = (Action.Type) Random.Range(0, generator.numberOfActionTypes);
            if (newType == Action.Type.NULL) {
                Debug.Log("What");
            }

            // Check if the action type is the same as the last one
            // This is only valid in a chance scenario
            if (lastActionType != newType) {
                valid = true;
                // A drawn type missing from this switch is still accepted, leaving the NULL-type
                // default action.
                switch(newType) {
                    // Idle has no subvariable
                    case Action.Type.idle: {
                        action = new Action(newType);
                        break;
                    }
                    // Move, a random position
                    case Action.Type.move: {
                        // moveTargets must not be empty or the index is out of range; thingsToSay
                        // has the same rule below.
                        int randomTarget = Random.Range(0, generator.moveTargets.Count);
                        action = new Action(newType, generator.moveTargets[randomTarget]);
                        break;
                    }
                    // Speak, a random text
                    case Action.Type.speak: {
                        int randomText = Random.Range(0, generator.thingsToSay.Count);
                        action = new Action(newType, generator.thingsToSay[randomText]);
                        break;
                    }
                    // Emote, a random emotion
                    case Action.Type.emote: { 
                        // Draws 0, 1 or 2, so only the first three Action.Emote values ever
                        // appear.
                        int randomEmote = Random.Range(0, 3);
                        action = new Action(newType, (Action.Emote) randomEmote);
                        break;
                    }
                }
            }
            // If it's equal, it's only valid by chance
            else {
                // However, the next action is also valid
                // Because random chance is part of the game
                float randomChanceOfRepeatedAction = Random.Range(0f, 1f);
                // Same roll rule as repeated actors; a failed roll just uses up one try.
                if (randomChanceOfRepeatedAction <= generator.chanceOfRepeatedAction) {
                    valid = true;
                    switch(newType) {
                        // Idle has no subvariable
                        case Action.Type.idle: {
                            action = new Action(newType);
                            break;
                        }
                        // Move, a random position
                        case Action.Type.move: {
                            int randomTarget = Random.Range(0, generator.moveTargets.Count);
                            action = new Action(newType, generator.moveTargets[randomTarget]);
                            break;
                        }
                        // Speak, a random text
                        case Action.Type.speak: {
                            int randomText = Random.Range(0, generator.thingsToSay.Count);
                            action = new Action(newType, generator.thingsToSay[randomText]);
                            break;
                        }
                        // Emote, a random emotion
                        case Action.Type.emote: { 
                            int randomEmote = Random.Range(0, 3);
                            action = new Action(newType, (Action.Emote) randomEmote);
                            break;
                        }
                    }
                }
                // else continue
            }
        }

        if (! valid) {
            Debug.LogError("Failure generating valid " + this + ", max attempts reached");
        }

        return action;
    }

    public override string ToString() {
        return string.Format("[Set, turns: {0}]", printTurnList(turns));
    }

    /// <summary>
    /// One turn per line, with a newline after every turn including the last. A list not yet
    /// generated prints as empty.
    /// </summary>
    private string printTurnList(List<Turn> turnList) {
        string turnString = string.Empty;
        if (turnList == null) {
            return turnString;
        }
        for (int i = 0; i < turnList.Count; i++) {
            turnString += turnList[i].ToString();
            turnString += "\n";
        }
        return turnString;
    }

    /// <summary>
    /// Builds rich-text lines such as "Name: idle, move to Target, 'text'". actors[actorId] must
    /// exist and carry a BaseActor; the lookup throws for -1 or for an id at or past actors.Count.
    /// </summary>
    public string generateCardText() {
        string cardText = string.Empty;
        for (int i = 0; i < turns.Count; i++) {
            List<Action> currentActions = turns[i].getActions();

            // If it's the player, put the text on a different color
            if (turns[i].getActorId() == 0) {
                // The player's whole line, name included, is wrapped in orange; the tag closes
                // after the line's newline.
                cardText += "<color=orange>";
            }

            cardText += generator.actors[turns[i].getActorId()].GetComponent<BaseActor>().getActorName() + ":";
            for (int j = 0; j < currentActions.Count; j++) {

                Action.Type currentActionType = currentActions[j].getType();
                switch(currentActionType) {

                    // Idle, simple, <type>
                    case Action.Type.idle: {
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += ",";
                        break;
                    }

                    // Move, <type> to <location>
                    case Action.Type.move: {
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += (" to " + currentActions[j].getMove().name);
                        cardText += ",";
                        break;
                    }

                    // Speak, <type> <text>
                    case Action.Type.speak: {
                        // Speech shows only the italic quoted text, without the type word.
                        cardText += (" <i>'" + currentActions[j].getSpeak() + "'</i>");
                        cardText += ",";
                        break;
                    }

                    // Emote, <type> <:D/:C/D:>
                    case Action.Type.emote: {
                        // Stays empty for an emotion outside the three cases, leaving just the
                        // type word.
                        string emoteSymbol = string.Empty;
                        switch (currentActions[j].getEmote() ) {
                            case Action.Emote.happy: {
                                emoteSymbol = ":D";
                                break;
                            }
                            case Action.Emote.angry: {
                                emoteSymbol = ">:C";
                                break;
                            }
                            case Action.Emote.sad: {
                                emoteSymbol = ":(";
                                break;
                            }
                        }
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += (" " + emoteSymbol);
                        cardText += ",";
                        break;
                    }
                }
            }
            
            // Remove last , and add new line if there are more turns
            cardText = cardText.Substring(0, cardText.Length - 1);
            // The cut above drops the last action's comma. If none of the turn's actions added
            // text, it drops the colon after the name instead.
            if (i + 1 < turns.Count) {
                cardText += "\n";
            }

            if (turns[i].getActorId() == 0) {
                cardText += "</color>";
            }
        }

        // Only a set marked by setAsFinal ends with this line.
        if (theEnd) {
            cardText += "\n-THE END-";
        }

        return cardText;
    }

    /// <summary>
    /// Same layout as generateCardText, but every line is labelled You: whatever the actor id, and
    /// generator.actors is not read. Orange still depends on the id being 0.
    /// </summary>
    public string generateCardTextTutorial() {
        string cardText = string.Empty;
        for (int i = 0; i < turns.Count; i++) {
            List<Action> currentActions = turns[i].getActions();

            // If it's the player, put the text on a different color
            if (turns[i].getActorId() == 0) {
                cardText += "<color=orange>";
            }

            // SPECIAL CASE FOR TUTORIAL: ALWAYS YOU
            cardText += "You:";
            for (int j = 0; j < currentActions.Count; j++) {

                Action.Type currentActionType = currentActions[j].getType();
                switch(currentActionType) {

                    // Idle, simple, <type>
                    case Action.Type.idle: {
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += ",";
                        break;
                    }

                    // Move, <type> to <location>
                    case Action.Type.move: {
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += (" to " + currentActions[j].getMove().name);
                        cardText += ",";
                        break;
                    }

                    // Speak, <type> <text>
                    case Action.Type.speak: {
                        cardText += (" <i>'" + currentActions[j].getSpeak() + "'</i>");
                        cardText += ",";
                        break;
                    }

                    // Emote, <type> <:D/:C/D:>
                    case Action.Type.emote: {
                        string emoteSymbol = string.Empty;
                        switch (currentActions[j].getEmote() ) {
                            case Action.Emote.happy: {
                                emoteSymbol = ":D";
                                break;
                            }
                            case Action.Emote.angry: {
                                emoteSymbol = ">:C";
                                break;
                            }
                            case Action.Emote.sad: {
                                emoteSymbol = ":(";
                                break;
                            }
                        }
                        cardText += (" " + currentActions[j].getTypeAsString());
                        cardText += (" " + emoteSymbol);
                        cardText += ",";
                        break;
                    }
                }
            }
            
            // Remove last , and add new line if there are more turns
            cardText = cardText.Substring(0, cardText.Length - 1);
            if (i + 1 < turns.Count) {
                cardText += "\n";
            }

            if (turns[i].getActorId() == 0) {
                cardText += "</color>";
            }
        }

        if (theEnd) {
            cardText += "\n-THE END-";
        }

        return cardText;
    }
}
