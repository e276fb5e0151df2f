/*
 * Holds one dialogue step in a serializable action sequence: who speaks, the text, a portrait name
 * and a box flag, all empty or false at first.
 */
using UnityEngine;

[System.Serializable]
public class DialogueAction : OneAction
{
    public string Speaker;
    public string Content;
    public string CharacterPortrait;
    public bool IsAmazingBox;

    public DialogueAction(int order) : base(order)
    {
        this.actionType = ActionType.Dialogue;
        this.Order = order;
        this.Speaker = string.Empty;
        this.Content = string.Empty;
        this.IsAmazingBox = false;
        this.CharacterPortrait = string.Empty;
    }
}
