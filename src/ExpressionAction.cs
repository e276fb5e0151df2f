/*
 * Serializable step that shows an emote on a named character, defaulting to the exclamation mark
 * and an empty name.
 */
using UnityEngine;

[System.Serializable]
public class ExpressionAction : OneAction
{
    public ExpressionType expressionName;
    public string ExpressionCharacterName;

    public ExpressionAction(int order) : base(order)
    {
        this.actionType = ActionType.Expression;
        this.Order = order;
        this.expressionName = ExpressionType.ExclamatoryMark;
        this.ExpressionCharacterName = string.Empty;
    }
}
