/*
 * Each Block is one cell of a grid numbered row by row from 1, with BlocksWide cells per row; for
 * example, with width 7, cell 8 starts the second row. Enabled blocks register in the static
 * BlockDictionary under their BlockNum, and drop out when disabled or destroyed, so neighbour
 * lookups in NextBlock only ever see enabled cells. Blocks also record which characters stand on
 * them through CharacterRejest and CharacterLeve, and give a character a sprite sorting order
 * derived from the cell number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Block : MonoBehaviour
{
    //用字典存储所有的block
    public static Dictionary<int, Block> BlockDictionary = new Dictionary<int, Block>();
    /// <summary>
    /// Read by SetBlock to decide both visibility (alpha 0 or 1) and membership in BlockDictionary.
    /// </summary>
    public BlockStat Stat;
    [HideInInspector]
    public Blocks blocks;

    [HideInInspector]
    public List<Character> ContiansCharacter = new List<Character>();

    protected SpriteRenderer image;
    public int BlockNum;

    private void Awake()
    {
        image = GetComponent<SpriteRenderer>();
        // Takes the first Blocks object in the scene; IsEdge and NextBlock need its BlocksWide.
        blocks = FindObjectOfType<Blocks>();
    }

    private void OnEnable()
    {
        // Runs on every enable, so re-enabling a block re-registers it and forgets any characters
        // it held.
        SetBlock();
        ContiansCharacter.Clear();
    }

    [ContextMenu("SetBlockInEditor")]
    void SetBlockInEditor()
    {
        // Editor helper that sets appearance on every Block in the scene, as SetBlock does, but
        // leaves BlockDictionary untouched.
        Block[] allBlocks = FindObjectsOfType<Block>();
        for (int i = 0; i < allBlocks.Length; i++)
        {
            allBlocks[i].GetComponent<SpriteRenderer>().sortingLayerName = "Blocks";
            switch (allBlocks[i].Stat)
            {
                case BlockStat.Disable:
                    allBlocks[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                    break;
                case BlockStat.Enable:
                    allBlocks[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    break;
            }
        }
    }

    // 将这个block的状态改变为你所选择的状态，并将实例添加或者移除出字典
    protected void SetBlock()
    {
        GetComponent<SpriteRenderer>().sortingLayerName = "Blocks";
        switch (Stat)
        {
            case BlockStat.Disable:
                // A disabled cell is hidden and unregistered, so NextBlock treats it the same as a
                // missing cell.
                if (BlockDictionary.ContainsKey(BlockNum))
                {
                    BlockDictionary.Remove(BlockNum);
                }
                image.color = new Color(1, 1, 1, 0);
                break;
            case BlockStat.Enable:
                image.color = new Color(1, 1, 1, 1);
                // If another block already holds this BlockNum, that first block stays registered
                // and this one is not added.
                if (!BlockDictionary.ContainsKey(BlockNum))
                {
                    BlockDictionary.Add(BlockNum, this);
                }
                break;
        }
    }

    public void CharacterLeve(Character character)
    {
        if (ContiansCharacter.Contains(character))
        {
            ContiansCharacter.Remove(character);
        }
        // Logs an error if more than one character is still listed after the removal.
        if (ContiansCharacter.Count > 1)
        {
            Debug.LogError("SomeThingWrongInHere");
        }
    }

    public void CharacterRejest(Character character)
    {
        // Registering the same character twice has no further effect.
        if (!ContiansCharacter.Contains(character))
        {
            ContiansCharacter.Add(character);
        }
    }

    public void CharacterSetLayer(Character character)
    {
        // The column is derived from a fixed width of 7. Column 7 gives 42 + row, which equals (7
        // − 1) * 7 + row, so in effect layer = (column − 1) * 7 + row. For example, block 9 is
        // column 2, row 1, giving layer 8, and block 14 gives 43.
        int heng = BlockNum % 7;
        int Shu = (BlockNum - 1) / 7;
        int layer;
        if (heng != 0)
        {
            layer = (heng - 1) * 7 + Shu;
        }
        else
        {
            layer = 42 + Shu;
        }
        character.GetComponent<SpriteRenderer>().sortingOrder = layer;
    }

    protected bool IsEdge(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.ToLeft:
                // With width 7, block 8 gives 8 % 7 = 1 (left edge) and block 14 gives 0 (right
                // edge). Up and down need no edge test because out-of-range numbers are simply
                // absent from the dictionary.
                if (BlockNum % blocks.BlocksWide == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case MovemontDirection.ToRight:
                if (BlockNum % blocks.BlocksWide == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            default:
                return false;
        }
    }

    public Block NextBlock(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveDown:
                // The cell below is one full row later. Null is returned when it is missing or
                // disabled.
                int Down = BlockNum + blocks.BlocksWide;
                if (BlockDictionary.ContainsKey(Down))
                {
                    return BlockDictionary[Down];
                }
                else
                {
                    return null;
                }
            case MovemontDirection.MoveUp:
                int Up = BlockNum - blocks.BlocksWide;
                if (BlockDictionary.ContainsKey(Up))
                {
                    return BlockDictionary[Up];
                }
                else
                {
                    return null;
                }

            case MovemontDirection.ToLeft:
                int Left = BlockNum - 1;
                // The edge test stops a leftward move from cell 8 wrapping to cell 7 at the end of
                // the row above; the rightward case is symmetric.
                if (BlockDictionary.ContainsKey(Left) && !IsEdge(direction))
                {
                    return BlockDictionary[Left];
                }
                else
                {
                    return null;
                }
            case MovemontDirection.ToRight:
                int Right = BlockNum + 1;
                if (BlockDictionary.ContainsKey(Right) && !IsEdge(direction))
                {
                    return BlockDictionary[Right];
                }
                else
                {
                    return null;
                }
            default:
                return null;
        }
    }

    private void OnDestroy()
    {
        // The dictionary is static and outlives this object, so destroyed blocks are removed from
        // it here.
        if (BlockDictionary.ContainsKey(BlockNum))
        {
            BlockDictionary.Remove(BlockNum);
        }
    }
}

public enum BlockStat
{
    Enable,
    Disable
}
