/*
 * Base step holding an action kind and its order in a sequence.
 */
using UnityEngine;

[System.Serializable]
public class OneAction
{
    public ActionType actionType;
    public int Order;

    public OneAction(int order)
    {
        this.Order = order;
    }
}
