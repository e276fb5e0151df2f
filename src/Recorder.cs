// 制作保存方块角色状态的结构体
public struct Recorder
{
    public int BlockNum;
    public int CD;

    public Recorder(int blocknum)
    {
        this.BlockNum = blocknum;
        CD = 0;
    }
    /// <summary>
    /// Also stores a CD value; the one-argument constructor sets CD to zero.
    /// </summary>
    public Recorder(int blocknum, int CD) {
        this.BlockNum = blocknum;
        this.CD = CD;
    }
}
