/*
 * Holds one turn: the id of the acting actor and the ordered list of actions it performs, with
 * accessors and a text dump for logging.
 */
using System.Collections.Generic;
using UnityEngine;

public class Turn {

    int actorId;
    List<Action> actions;

    public Turn(List<Action> actions, int actorId) {
        this.actions = actions;
        this.actorId = actorId;
    }

    public List<Action> getActions() {
        return actions;
    }

    public void setActions(List<Action> newActions) {
        actions = newActions;
    }

    public int getNumberOfActions() {
        return actions.Count;
    }

    public int getActorId() {
        return actorId;
    }

    public void setActorId(int newId) {
        actorId = newId;
    }

    /// <summary>
    /// Empties the action list and sets the actor id to -1, the same value Set returns when it
    /// fails to pick an actor.
    /// </summary>
    public void reset() {
        actions = new List<Action>();
        actorId = -1;
    }

    public override string ToString() {
        return string.Format("[Turn, actor: {0}, actions: {1}]", actorId, printActionList(actions));
    }

    /// <summary>
    /// Action strings are joined with no separator between them.
    /// </summary>
    private string printActionList(List<Action> actionList) {
        string actorString = string.Empty;
        for (int i = 0; i < actionList.Count; i++) {
            actorString += actionList[i].ToString();
        }
        return actorString;
    }
}
