/*
 * Turns a block into a pressure switch. While a character stands on this block, the target block
 * is disabled, removed from BlockDictionary and covered by a spawned wall image. Once this block
 * is empty again, the target is re-enabled and re-registered, and the wall is destroyed. The check
 * reruns after every move because ChangeStat is subscribed to GameManager's CharacterMoveOver
 * event in OnEnable and unsubscribed in OnDisable. A Block component must sit on the same object.
 */
using System.Collections.Generic;
using UnityEngine;

//这是用来期中一种道具来做为开关，关闭或者打开某个区块的
public class BlockButton : MonoBehaviour
{
    public int TargetBlockNum;
    public GameObject BlockImage;
    public GameObject BlockButtonImage;
    protected Block targetBlock;
    protected Block thisBlock;
    protected GameObject BlockWallInstance;

    [HideInInspector]
    public BlockButtonStat blockButtonStat;
    void Awake()
    {
        thisBlock = GetComponent<Block>();
    }

    void OnEnable()
    {
        SetBlockButton();
    }

    //获取目标区块并设置区块外观，同时向CharacterMoveOver事件中添加ChangeStat函数
    protected void SetBlockButton()
    {
        // Finds the target only if it is already enabled and registered; otherwise an error is
        // logged and targetBlock stays null until ChangeStat searches the scene.
        if (Block.BlockDictionary.ContainsKey(TargetBlockNum))
        {
            Debug.Log("TargetBlockNumRight");
            targetBlock = Block.BlockDictionary[TargetBlockNum];
        }
        else
        {
            Debug.LogError("TargetBlockNumError");
        }

        // A fresh button image is spawned as a child on every enable.
        GameObject bi = Instantiate(this.BlockButtonImage, transform);
        //相对于母物体的位置设置为中心点位置
        bi.transform.localPosition = Vector3.zero;
        blockButtonStat = BlockButtonStat.Unactived;
        GameManager.Instance.CharacterMoveOver += ChangeStat;
    }

    // 更改这个按钮和目标区块的状态
    public void ChangeStat()
    {
        // A target that started disabled, or enabled after this button, is not yet known.
        if (targetBlock == null)
        {
            targetBlock = System.Array.Find(FindObjectsOfType<Block>(), b => b.BlockNum == TargetBlockNum);
        }
        // Acts as a two-state toggle. Activation needs a character present while the button is
        // off, and deactivation needs it on while the block is empty. Any other combination does
        // nothing, so repeated events never spawn a second wall.
        if (thisBlock.ContiansCharacter.Count > 0 && blockButtonStat.Equals(BlockButtonStat.Unactived))
        {
            Debug.Log("ChangeStatif");
            blockButtonStat = BlockButtonStat.Actived;      //点亮按钮
            // Changing Stat does not rerun SetBlock, which only runs on enable, so the dictionary
            // entry is removed by hand here.
            targetBlock.Stat = BlockStat.Disable;   //改变区块状态
            if (Block.BlockDictionary.ContainsKey(TargetBlockNum))  //在数组里面移除这个字典
            {
                Block.BlockDictionary.Remove(TargetBlockNum);
            }

            GameObject bi = Instantiate(this.BlockImage, thisBlock.blocks.transform);
            // The wall is parented to the Blocks object and placed at the target's local position
            // plus a fixed offset.
            bi.transform.localPosition = targetBlock.transform.localPosition + new Vector3(-2.745f, 1.39f, 0);
            BlockWallInstance = bi;
        }
        else if (blockButtonStat.Equals(BlockButtonStat.Actived) && thisBlock.ContiansCharacter.Count == 0)
        {
            Debug.Log("ChangeStatelse");
            blockButtonStat = BlockButtonStat.Unactived;
            targetBlock.Stat = BlockStat.Enable;
            if (!Block.BlockDictionary.ContainsKey(TargetBlockNum))
            {
                Block.BlockDictionary.Add(TargetBlockNum, targetBlock);
            }
            if (BlockWallInstance != null)
            {
                Destroy(BlockWallInstance);
                BlockWallInstance = null;
            }
        }
    }
    private void OnDisable()
    {
        GameManager.Instance.CharacterMoveOver -= ChangeStat;
    }


}

public enum BlockButtonStat
{
    Unactived,
    Actived
}
