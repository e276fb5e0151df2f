/*
 * Shows a chest that starts closed and, after any character move, opens if its parent Block then
 * holds exactly one character and that character is the hero. The sprite and the local offset
 * change together, and the move listener is removed on disable.
 */
using UnityEngine;

public enum TreasureStat
{
    Open,
    Closed
}

public class TreasureChest : MonoBehaviour
{
    protected TreasureStat treasure;

    public Sprite OpenImage;
    public Sprite CloseImage;

    protected Block FatherBlock;


    protected Vector3 LocalPositionWhileOpen = new Vector3(-0.39f, 0.29f, 0);
    protected Vector3 LocalPositionWhileClosed = new Vector3(-0.15f, 0.17f, 0);

    private void Start()
    {
        treasure = TreasureStat.Closed;
        transform.localPosition = LocalPositionWhileClosed;         
        GetComponent<SpriteRenderer>().sprite = CloseImage;
        FatherBlock = GetComponentInParent<Block>();
        GameManager.Instance.CharacterMoveOver += CheckChestStat;
    }

    public void CheckChestStat()
    {
        // A hero sharing the block with any other character does not open the chest.
        if (FatherBlock.ContiansCharacter.Count == 1 && FatherBlock.ContiansCharacter[0].characterType.Equals(CharacterType.Hero))
        {

            ChestOpen();
        }
    }

    protected void ChestOpen()
    {
        GetComponent<SpriteRenderer>().sprite = OpenImage;
        treasure = TreasureStat.Open;
        transform.localPosition = LocalPositionWhileOpen;
    }

    private void OnDisable()
    {
        GameManager.Instance.CharacterMoveOver -= CheckChestStat;
    }
}
