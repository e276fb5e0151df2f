/*
 * Tests the level-editing commands and the neighbour rules for blocks. The first test sends
 * context commands to named objects through the host after opening level 1. The other two build an
 * Action or a Blocks grid directly and call their methods, so no menu is needed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 22, level making in the editor, and the block rules that moves rest on.
public class EditorTests
{
    [Fact]
    public void ContextMenuItemsEditTheLevelOnScreen()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            Action action = Object.FindObjectOfType<Action>();
            play.Run("context Level1(Clone) AddDialogue", "context Level1(Clone) RemoveTheLastAction", "context Level1(Clone) AddCameraMovement");
            // ActionNum ends at 14 after one add, one removal and one add, so level 1 starts with
            // 13 actions and the camera move takes number 14.
            Assert.Equal(14, action.ActionNum);
            Assert.IsType<CameraMoveAction>(action.ActionsDic[14]);
            play.Run("context GameManager SetLevelToOne", "context Row1 SetRow", "context Block5 SetBlockInEditor", "context Slime SetBlockInEditor");
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
            // SetLevelToOne writes 1 to CurrentLevel, and the set commands leave Block5 under Row1
            // and the slime under Block3.
            Assert.Equal("Row1", Play.Find("Block5").transform.parent.name);
            Assert.Equal("Block3", Play.Find("Slime").transform.parent.name);
        }
    }

    [Fact]
    public void ActionsAreAddedRemovedAndSortedByOrder()
    {
        using (Play play = new Play())
        {
            // This Action is built outside any level, so all its lists start empty and its
            // numbering starts at 1.
            Action action = new GameObject("Director").AddComponent<Action>();
            action.AddDialogue();
            action.AddExpression();
            action.AddCameraMovement();
            action.AddCharacterAction();
            // Each add puts the action into the list for its type and into ActionsDic under the
            // next number, here 1 to 4.
            Assert.Equal(new[] { ActionType.Dialogue, ActionType.Expression, ActionType.CameraMove, ActionType.CharacterAction },
                action.ActionsDic.Values.Select(a => a.actionType));

            // Removing the last action drops it from its typed list and from the dictionary, and
            // it lowers the count to 3.
            action.RemoveTheLastAction();
            Assert.Equal(3, action.ActionNum);
            Assert.Empty(action.CharacterActionList);
            Assert.False(action.ActionsDic.ContainsKey(4));

            action.DialogueActionList[0].Order = 3;
            action.CameraMoveActionList[0].Order = 1;
            // SetActionDic rebuilds the keys from each action's Order, so orders 3 for the
            // dialogue and 1 for the camera move give keys 1, 2 and 3 with the dialogue at 3.
            action.SetActionDic();
            Assert.Equal(new[] { 1, 2, 3 }, action.ActionsDic.Keys);
            Assert.IsType<DialogueAction>(action.ActionsDic[3]);

            // Clearing everything empties the count, the dictionary and the typed lists.
            action.RemoveAllAction();
            Assert.Equal(0, action.ActionNum);
            Assert.Empty(action.ActionsDic);
            Assert.Empty(action.DialogueActionList);
        }
    }

    [Fact]
    public void NextBlockStopsAtRowEdgesAndDisabledOrMissingBlocks()
    {
        using (Play play = new Play())
        {
            GameObject grid = new GameObject("Grid");
            // The grid is kept inactive until all 14 blocks are in place, and then it is switched
            // on in one step.
            grid.SetActive(false);
            grid.AddComponent<Blocks>().BlocksWide = 7;
            foreach (int n in Enumerable.Range(1, 14))
            {
                GameObject g = new GameObject("Block" + n);
                g.transform.SetParent(grid.transform);
                g.AddComponent<SpriteRenderer>();
                Block b = g.AddComponent<Block>();
                b.BlockNum = n;
                b.Stat = n == 10 ? BlockStat.Disable : BlockStat.Enable;
            }
            grid.SetActive(true);

            // With 7 blocks per row, blocks 1 to 7 form one row and blocks 8 to 14 the next, so
            // block 7 has no right neighbour and block 8 no left one.
            Assert.Null(Block.BlockDictionary[7].NextBlock(MovemontDirection.ToRight));
            Assert.Null(Block.BlockDictionary[8].NextBlock(MovemontDirection.ToLeft));
            // Up and down move by 7: block 3's lower neighbour would be block 10, which is
            // disabled, block 2 has none above it, and block 9's would be block 16, which does not
            // exist.
            Assert.Null(Block.BlockDictionary[3].NextBlock(MovemontDirection.MoveDown));
            Assert.Null(Block.BlockDictionary[11].NextBlock(MovemontDirection.ToLeft));
            Assert.Null(Block.BlockDictionary[2].NextBlock(MovemontDirection.MoveUp));
            Assert.Null(Block.BlockDictionary[9].NextBlock(MovemontDirection.MoveDown));
            Assert.Equal(14, Block.BlockDictionary[7].NextBlock(MovemontDirection.MoveDown).BlockNum);
            Assert.Equal(9, Block.BlockDictionary[8].NextBlock(MovemontDirection.ToRight).BlockNum);
            Assert.Equal(1, Block.BlockDictionary[8].NextBlock(MovemontDirection.MoveUp).BlockNum);
        }
    }
}
