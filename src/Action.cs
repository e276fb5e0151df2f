/*
 * Keeps an ordered script of scene actions of four kinds. Each action is stored in its own
 * serialized list and is also indexed by its Order number in ActionsDic. The context-menu commands
 * append actions with the next Order, so Orders run from 1 to ActionNum as long as the lists are
 * edited only through these commands. RemoveTheLastAction pops the highest Order and
 * RemoveAllAction empties everything. Unity does not serialize a Dictionary, so SetActionDic
 * rebuilds ActionsDic from the four lists on enable and before a removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class Action : MonoBehaviour
{
    public List<CameraMoveAction> CameraMoveActionList = new List<CameraMoveAction>();
    public List<ExpressionAction> ExpressionActionList = new List<ExpressionAction>();
    public List<DialogueAction> DialogueActionList = new List<DialogueAction>();
    public List<CharacterAction> CharacterActionList = new List<CharacterAction>();
    /// <summary>
    /// Serves both as the count of actions and as the highest Order handed out. Each Add method
    /// increments it before constructing, so the first action gets Order 1.
    /// </summary>
    public int ActionNum;

    /// <summary>
    /// Keys are Orders. Dictionary.Add throws on a duplicate key, so two actions sharing an Order
    /// make AddToDic and SetActionDic fail.
    /// </summary>
    public Dictionary<int, OneAction> ActionsDic = new Dictionary<int, OneAction>();

    void OnEnable()
    {
        SetActionDic();
    }

    [ContextMenu("AddDialogue")]
    public void AddDialogue()
    {
        // For example, with ActionNum at 3, the new dialogue gets Order 4 and becomes the last
        // action.
        ActionNum++;
        DialogueAction action = new DialogueAction(ActionNum);
        DialogueActionList.Add(action);
        AddToDic(action);
    }

    [ContextMenu("AddExpression")]
    public void AddExpression()
    {
        ActionNum++;
        ExpressionAction action = new ExpressionAction(ActionNum);
        ExpressionActionList.Add(action);
        AddToDic(action);
    }

    [ContextMenu("AddCameraMovement")]
    public void AddCameraMovement()
    {
        ActionNum++;
        CameraMoveAction action = new CameraMoveAction(ActionNum);
        CameraMoveActionList.Add(action);
        AddToDic(action);
    }

    [ContextMenu("AddCharacterAction")]
    public void AddCharacterAction()
    {
        ActionNum++;
        CharacterAction action = new CharacterAction(ActionNum);
        CharacterActionList.Add(action);
        AddToDic(action);
    }

    [ContextMenu("RemoveTheLastAction")]
    public void RemoveTheLastAction()
    {
        // Only the action with the highest Order is removed; if ActionsDic has no key equal to
        // ActionNum (lists edited by hand), the lookup throws. The dictionary is rebuilt first,
        // since OnEnable does not run in the editor after a reload.
        if (ActionNum > 0)
        {
            SetActionDic();
            // actionType picks which list holds the object. The cast relies on that tag matching
            // the object's concrete type, or it throws InvalidCastException.
            switch (ActionsDic[ActionNum].actionType)
            {
                case ActionType.CameraMove:
                    CameraMoveActionList.Remove((CameraMoveAction)ActionsDic[ActionNum]);
                    break;
                case ActionType.Dialogue:
                    DialogueActionList.Remove((DialogueAction)ActionsDic[ActionNum]);
                    break;
                case ActionType.Expression:
                    ExpressionActionList.Remove((ExpressionAction)ActionsDic[ActionNum]);
                    break;
                case ActionType.CharacterAction:
                    CharacterActionList.Remove((CharacterAction)ActionsDic[ActionNum]);
                    break;
            }
            ActionsDic.Remove(ActionNum);
            ActionNum--;
        }
    }

    [ContextMenu("RemoveAllAction")]
    public void RemoveAllAction()
    {
        // Removes keys 1 through ActionNum; with ActionNum 3 that is keys 1, 2 and 3.
        for (int i = 1; i < ActionNum + 1; i++)
        {
            ActionsDic.Remove(i);
        }
        ActionNum = 0;
        CameraMoveActionList.Clear();
        DialogueActionList.Clear();
        ExpressionActionList.Clear();
        CharacterActionList.Clear();
    }

    protected void AddToDic(OneAction oneAction)
    {
        ActionsDic.Add(oneAction.Order, oneAction);
    }

    [ContextMenu("SetActionDic")]
    public void SetActionDic()
    {
        // Starts from an empty dictionary so it mirrors the lists exactly. The order in which the
        // lists are added does not matter because the result is sorted by key afterwards.
        ActionsDic.Clear();
        foreach (CameraMoveAction item in CameraMoveActionList)
        {
            ActionsDic.Add(item.Order, item);
        }
        foreach (ExpressionAction item in ExpressionActionList)
        {
            ActionsDic.Add(item.Order, item);
        }
        foreach (DialogueAction item in DialogueActionList)
        {
            ActionsDic.Add(item.Order, item);
        }
        foreach (CharacterAction item in CharacterActionList)
        {
            ActionsDic.Add(item.Order, item);
        }
        ActionsDic = SortDictionary_Asc(ActionsDic);
    }

    /// <summary>
    /// Returns the same instance it was given. The entries are copied into a list, sorted by
    /// ascending key, then re-inserted in that order.
    /// </summary>
    protected Dictionary<int, OneAction> SortDictionary_Asc(Dictionary<int, OneAction> dic)
    {
        List<KeyValuePair<int, OneAction>> pairs = new List<KeyValuePair<int, OneAction>>(dic);
        pairs.Sort(delegate (KeyValuePair<int, OneAction> s1, KeyValuePair<int, OneAction> s2)
        {
            return s1.Key.CompareTo(s2.Key);
        });
        // The pairs were copied first, so clearing the source here loses nothing.
        dic.Clear();
        foreach (KeyValuePair<int, OneAction> res in pairs)
        {
            dic.Add(res.Key, res.Value);
        }

        return dic;
    }
}

[System.Serializable]
public class CameraMoveAction : OneAction
{
    [SerializeField]
    public CameraMoveType cameraMoveType;
    [SerializeField]
    public string CharacterName;
    [SerializeField]
    public int BlockNum;

    /// <summary>
    /// Defaults a new camera step to moving to a character, with an empty name and block 0. Order
    /// is assigned by the base constructor and again here.
    /// </summary>
    public CameraMoveAction(int order) : base(order)
    {
        actionType = ActionType.CameraMove;
        Order = order;
        cameraMoveType = CameraMoveType.MoveToCharacter;
        CharacterName = string.Empty;
        BlockNum = 0;
    }
}

[System.Serializable]
public class CharacterAction : OneAction
{
    public UniversalCharacterAction universalCharacterAction;
    public string Actor;
    public MovemontDirection MoveDirection;
    public MovemontDirection FaceToDirection;

    /// <summary>
    /// A new character step defaults to LookArround with no actor, with both directions set to
    /// MoveDown.
    /// </summary>
    public CharacterAction(int order) : base(order)
    {
        Order = order;
        actionType = ActionType.CharacterAction;
        Actor = string.Empty;
        universalCharacterAction = UniversalCharacterAction.LookArround;
        MoveDirection = MovemontDirection.MoveDown;
        FaceToDirection = MovemontDirection.MoveDown;
    }
}

/// <summary>
/// The tag read by RemoveTheLastAction to decide which list an action belongs to.
/// </summary>
public enum ActionType
{
    Dialogue,
    Expression,
    CameraMove,
    CharacterAction
}

public enum CameraMoveType
{
    MoveToCharacter,
    MoveToBlock,
    MoveToZero
}

public enum UniversalCharacterAction
{
    LookArround,
    Move,
    FaceTo,
    GreedyHideCD,
    GreedyShowCD,
    GreedyJump
}
