/*
 * Holds the parameters and content lists that every Set reads while randomising its turns, and
 * builds a whole puzzle as a list of Sets. generate() keeps creating Sets, each drawing its turns
 * through this object, until the running turn count reaches a randomly chosen total. It then marks
 * that last Set as final.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurnGenerator {

    // min/max Int values
    public int minActionsPerTurn;
    public int maxActionsPerTurn;
    public int minTotalTurns;
    public int maxTotalTurns;

    public int minTurnsPerSet;
    public int maxTurnsPerSet;

    // Max number of tries to generate a turn (Avoid crashes)
    public int maxTries = 200;
    public int numberOfActors;
    public int numberOfActionTypes = 4;

    // Chance of repeated stuff
    public float chanceOfRepeatedTurn;
    public float chanceOfRepeatedAction;

    // lists of stuff
    public List<GameObject> moveTargets;
    public List<Action.Emote> emoteTypes;
    public List<string> thingsToSay;
    public List<GameObject> actors;

    /// <summary>
    /// maxTries and numberOfActionTypes keep their defaults; minTurns and maxTurns become the
    /// total-turn bounds for the whole puzzle.
    /// </summary>
    public TurnGenerator(int minActionsPerTurn, int maxActionsPerTurn, int minTurns, int maxTurns, 
                         int minTurnsPerSet, int maxTurnsPerSet, int numberOfActors, 
                         float chanceOfRepeatedTurn, float chanceOfRepeatedAction,
                         List<GameObject> moveTargets, List<string> thingsToSay, 
                         List<Action.Emote> emoteTypes, List<GameObject> actors) {
        this.minActionsPerTurn = minActionsPerTurn;
        this.maxActionsPerTurn = maxActionsPerTurn;
        this.minTotalTurns = minTurns;
        this.maxTotalTurns = maxTurns;
        this.minTurnsPerSet = minTurnsPerSet;
        this.maxTurnsPerSet = maxTurnsPerSet;
        this.numberOfActors = numberOfActors;
        this.chanceOfRepeatedTurn = chanceOfRepeatedTurn;
        this.chanceOfRepeatedAction = chanceOfRepeatedAction;
        this.moveTargets = moveTargets;
        this.thingsToSay = thingsToSay;
        this.emoteTypes = emoteTypes;
        this.actors = actors;
    }

    public List<Set> generate() {

        int turns = 0;
        int setIndex = 0;
        List<Set> generatedSets = new List<Set>();
        // Random.Range with ints excludes the upper bound, hence the +1; bounds 5 and 8 give a
        // total from 5 to 8.
        int totalTurnsInPuzzle = Random.Range(minTotalTurns, maxTotalTurns + 1);
        bool end = false;

        while(! end) {
            Set currentSet = new Set(this, setIndex);
            setIndex++;

            turns += currentSet.getTurns().Count;
            // For a target of 7 and sets of 3, 2 and 4 turns, the count goes 3, 5, 9, so the third
            // set is final. setAsFinal may then drop one of its turns, so the final total can end
            // up on either side of the target.
            if (turns >= totalTurnsInPuzzle) {
                end = true;
                currentSet.setAsFinal();
            }

            generatedSets.Add(currentSet);
        }
        
        Debug.Log("Generated sets: \n" + printSetList(generatedSets));

        return generatedSets;
    }

    private string printSetList(List<Set> setList) {
        string setString = string.Empty;
        for (int i = 0; i < setList.Count; i++) {
            setString += setList[i].ToString();
            setString += "\n";
        }
        return setString;
    }
}
