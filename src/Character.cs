/*
 * Moves a character one block at a time across a board of Block objects. Each step is animated as
 * a hop along a parabola, and the character shakes when the way is blocked or off the edge. A
 * character registers with the block it stands on, is parented to that block's transform and sits
 * at ZeroPosition inside it, so block ownership changes hands whenever a move completes or a step
 * is undone. Input enters through DoMove, which starts Move only when no move is running. On each
 * GameManager move-start event every enabled character pushes its block number onto its own stack,
 * and the recall event pops one entry to put it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string CharacterName;
    public CharacterType characterType;
    
    // 出生点的本地坐标信息
    public Vector3 ZeroPosition;

    /// <summary>
    /// Awake overwrites this with 0.15. Both movement steps apply it once per frame, not scaled by
    /// deltaTime.
    /// </summary>
    [SerializeField] protected float moveSpeed;

    // 角色所在出生方块的编号
    [SerializeField] protected int PositionNum;

    // 移动过程
    protected Block NowPosition;
    [HideInInspector] public bool CharacterIsMoving;
    // True from the start of a Move to its end, its wait for a block and its shake included.
    protected bool MoveIsRunning;

    public Sprite ToDownImage;
    public Sprite ToUpImage;
    public Sprite ToLeftImage;
    public Sprite ToRightImage;

    // 存储角色静态信息的单元
    [HideInInspector] public Stack<Recorder> RecorderStack = new Stack<Recorder>();
    /// <summary>
    /// Holds every enabled character, added in OnEnable and removed in OnDisable. LevelDirector
    /// looks actors up by name here.
    /// </summary>
    public static List<Character> CharacterList = new List<Character>();

    // 跳跃抛物线的a取值
    [Tooltip("跳跃抛物线的a取值")]
    [SerializeField] protected float a;
    protected SpriteRenderer sr;

    /// <summary>
    /// World-space offset from the block's origin to the character, captured once in SetCharacter.
    /// Move adds it to the next block's position so the character lands at the same relative spot.
    /// </summary>
    protected Vector3 ZeroWorldPosition;

    // 角色撞墙后震动持续时间
    [Tooltip("角色撞墙后震动持续时间")]
    [SerializeField] protected float ShakeTime;
    // 角色的振幅
    [Tooltip("角色的振幅")]
    [SerializeField] protected float ShakeAmount;
    protected MovemontDirection CurrentDirection;
    
    #region Propties
    public Block GetNowPosition
    {
        get { return NowPosition; }
    }
    #endregion
    private void Awake()
    {
        moveSpeed = 0.15f;
        CharacterIsMoving = false;
        sr = GetComponent<SpriteRenderer>();
    }



    private void OnEnable()
    {
        CharacterList.Add(this);
        // Subscribed on every enable and removed in OnDisable, so a re-enabled character still
        // records and undoes its steps.
        GameManager.Instance.OnStepRecallEvent += Recall;
        GameManager.Instance.CharacterMoveStart += RecordCharacterStat;
    }
    private void Start()
    {
        SetCharacter();
    }

    // 在角色初始化方框时让角色贴合方框
    protected virtual void SetCharacter()
    {
        // This runs from Start, so the dictionary must already hold an entry for PositionNum by
        // then.
        NowPosition = Block.BlockDictionary[PositionNum];

        // 在初始方框进行注册
        NowPosition.CharacterRejest(this);
        // 设置父类id
        transform.SetParent(NowPosition.transform);
        // 对齐到方框
        transform.localPosition = ZeroPosition;

        ZeroWorldPosition = transform.position - NowPosition.transform.position;

        CurrentDirection = MovemontDirection.MoveDown;
    }

    // 编辑器里对齐方框
    [ContextMenu("SetBlockInEditor")]
    protected virtual void SetCharacterInEditor()
    {
        // Uses the first block whose BlockNum matches. It only parents and places the transform,
        // without registering with the block or setting NowPosition.
        Block[] blocks = FindObjectsOfType<Block>();

        for (int i = 0; i < blocks.Length; i++)
        {
            if (blocks[i].BlockNum == PositionNum)
            {
                transform.SetParent(blocks[i].transform);
                transform.localPosition = ZeroPosition;
                break;
            }
        }
    }

    // 对外接口
    public void DoMove(MovemontDirection direction)
    {
        // Ignores input while a move is running. Move sets CharacterIsMoving only once it is
        // travelling, so MoveIsRunning also covers its wait and its shake.
        if (!CharacterIsMoving && !MoveIsRunning)
        {
            StartCoroutine(RunMove(direction));
        }
    }

    private IEnumerator RunMove(MovemontDirection direction)
    {
        MoveIsRunning = true;
        yield return StartCoroutine(Move(direction));
        MoveIsRunning = false;
    }

    // 动画计算，返回动画的导数
    protected virtual float DerivativesOfTheCurve(float x, float distance)
    {
        // With b = -a·distance, the curve a·x² + b·x is zero at x = 0 and at x = distance, so this
        // slope changes sign at the midpoint. For a = 2 and distance = 1 it gives -2 at x = 0, 0
        // at 0.5 and 2 at 1.
        float b = - a * distance;
        return (2 * a * x + b);
    }

    // 震动
    protected virtual IEnumerator CharacterShake()
    {
        float time = 0;
        Vector3 originPos = transform.position;

        while (time < ShakeTime)
        {         
            // Each frame the character jumps to a fresh random offset within ShakeAmount of the
            // start point, rather than drifting from the last offset.
            transform.position = originPos + Random.insideUnitSphere * ShakeAmount;
            time += Time.deltaTime;
            yield return null;
        }

        transform.position = originPos;
    }

    // 角色移动过程
    public virtual IEnumerator Move(MovemontDirection direction)
    {
        // 改变朝向
        ChangeDirection(direction);
        // 当处于非边界位置
        if (NowPosition.NextBlock(direction) != null)
        {
            // timer1 caps, in seconds, the wait for an occupied target block to clear. timer2 is
            // how long the character stays registered on its starting block once it starts
            // travelling.
            float timer1 = 0.1f;
            float time1 = 0;

            float timer2 = 0.015f;
            float time2 = 0;
            
            // 移动值
            Block Next = NowPosition.NextBlock(direction);

            // 检测目标是否有角色 防止撞角色
            while (Next.ContiansCharacter.Count != 0)
            {
                // If Next still holds a character after 0.1 seconds, the move ends with a shake
                // and the character stays registered where it is.
                time1 += Time.deltaTime;
                if (time1 >= timer1)
                {
                    yield return StartCoroutine(CharacterShake());
                    CharacterIsMoving = false;
                    yield break;
                }
                yield return null;
            }

            Vector3 TargetPosition = Next.transform.position + ZeroWorldPosition;       //目标位置
            Vector3 TargetVector = TargetPosition - transform.position;                 //向量

            // 跳起角色抛物线初始距离
            float originDistance = Vector3.Distance(TargetPosition, transform.position);
            // 下落距离
            float x = 0;

            // 判断是否到达目标位置
            // Also loops until the handover below, which a long frame could otherwise skip.
            while (Vector3.Distance(TargetPosition, transform.position) >=
                   2 * Time.deltaTime * moveSpeed || NowPosition != Next)
            {
                CharacterIsMoving = true;

                time2 += Time.deltaTime;
                // The Contains check keeps this to a single CharacterLeve call, made 0.015 seconds
                // into the travel.
                if (time2 >= timer2 && NowPosition.ContiansCharacter.Contains(this))
                {
                    NowPosition.CharacterLeve(this);
                }

                // 导数
                float derivatives = DerivativesOfTheCurve(x, originDistance);  // 求导

                // This runs on every frame the slope is negative. With a positive a that is the
                // first half of the hop; with a negative a it is the second half.
                if (derivatives < 0) {
                    Next.CharacterSetLayer(this);
                }

                // 向量值大于边长值
                // The far step needs at least one step's length left, so short frames cannot
                // overshoot.
                if (Vector3.Distance(TargetPosition, transform.position)
                    > Mathf.Max(100 * Time.deltaTime, 1) * moveSpeed)
                {
                    // 均速运动
                    transform.position += moveSpeed * TargetVector.normalized;
                    // x tracks distance covered along the travel axis. The hop offset is
                    // perpendicular to that axis: vertical moves are pushed along -x and
                    // horizontal ones along +y. Because the offset follows the slope, it rises and
                    // then falls back to roughly zero as x goes from 0 to originDistance.
                    if(direction.Equals(MovemontDirection.MoveDown) 
                        || direction.Equals(MovemontDirection.MoveUp)) {
                        // 下落距离
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).y);
                        // 添加抛物线
                        transform.position += (Vector3)Vector2.left * derivatives * moveSpeed;
                    } else {
                        // 下落距离
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).x);
                        // 添加抛物线
                        transform.position += (Vector3)(Vector2.up * derivatives * moveSpeed);
                    }
                }

                // 然后慢速运动接近目标位置
                else if (Vector3.Distance(TargetPosition, transform.position)
                    < Mathf.Max(100 * Time.deltaTime, 1) * moveSpeed)
                {
                    // Example at 60 frames per second with moveSpeed 0.15: the near threshold is
                    // 0.25 and the snap threshold is 0.005. With 0.2 left, this frame leaves 0.05,
                    // and the next frame lands exactly on the target and hands over.
                    transform.position = Vector3.MoveTowards(transform.position, TargetPosition, moveSpeed);

                    // 判断离目标位置足够近
                    if (Vector3.Distance(TargetPosition, transform.position)
                    < 2 * Time.deltaTime * moveSpeed)
                    {
                        // 先判断原始位置是否认识角色，再移除
                        if (NowPosition.ContiansCharacter.Contains(this))
                        {
                            // The old block is left before the character registers with Next.
                            // Reparenting and the ZeroPosition snap then remove any drift left by
                            // the hop.
                            NowPosition.CharacterLeve(this);
                        }

                        // 当前角色所在块为下一个块所在块
                        NowPosition = Next;

                        // 在经过的方框进行注册
                        Next.CharacterRejest(this);
                        PositionNum = Next.BlockNum;
                        // 将父类id设置为当前方框
                        transform.SetParent(NowPosition.transform);
                        // 本地坐标设置
                        transform.localPosition = ZeroPosition;
                        // 退出移动过程
                        break;
                    }
                }
                yield return null;
            }
        }
        // 不可移动情形震动
        else if (NowPosition.NextBlock(direction) == null)   //边界条件
        {
            yield return StartCoroutine(CharacterShake());
        }

        // 移动过程完成后不处于移动状态
        CharacterIsMoving = false;
    }

    /// <summary>
    /// Any value outside the four cases leaves both the sprite and CurrentDirection unchanged.
    /// </summary>
    public void ChangeDirection(MovemontDirection direction) {
        // 切片转换
        switch (direction) {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                CurrentDirection = MovemontDirection.MoveUp;
                break;
            case MovemontDirection.MoveDown:
                sr.sprite = ToDownImage;
                CurrentDirection = MovemontDirection.MoveDown;
                break;
            case MovemontDirection.ToLeft:
                sr.sprite = ToLeftImage;
                CurrentDirection = MovemontDirection.ToLeft;
                break;
            case MovemontDirection.ToRight:
                sr.sprite = ToRightImage;
                CurrentDirection = MovemontDirection.ToRight;
                break;
            default:
                break;
        }
    }

    public void ChangeAnotherDirection() {
        // The draw starts from MoveDown. If the character faces any other way, the loop is skipped
        // and the result is MoveDown. Only when it faces down does it draw randomly until it gets
        // one of the other three.
        MovemontDirection d = MovemontDirection.MoveDown;
        while(d.Equals(CurrentDirection)) {
            MovemontDirection[] values = System.Enum.GetValues(typeof(MovemontDirection)) as MovemontDirection[];
            System.Random v = new System.Random ();
            d = values [v.Next (values.Length)];
        }
        ChangeDirection(d);
    }

    private void OnDisable()
    {
        CharacterList.Remove(this);
        GameManager.Instance.OnStepRecallEvent -= Recall;
        GameManager.Instance.CharacterMoveStart -= RecordCharacterStat;
    }

    // 记录角色状态
    protected virtual void RecordCharacterStat()
    {
        // Only the block number is stored. Characters enabled throughout push one entry per
        // move-start event, so their stacks stay the same depth and undo together.
        Recorder recorder = new Recorder(NowPosition.BlockNum);
        RecorderStack.Push(recorder);
    }

    // 恢复角色状态
    protected virtual void Recall()
    {
        // An empty stack does nothing. An entry equal to the current block is popped but changes
        // nothing.
        if (RecorderStack.Count > 0)
        {
            Recorder recorder = RecorderStack.Pop();
            if (recorder.BlockNum == NowPosition.BlockNum)
            {
                return;
            }
            // Uses the same leave, register, reparent and snap sequence as the end of Move, so
            // block registration follows the character.
            NowPosition.CharacterLeve(this);
            NowPosition = Block.BlockDictionary[recorder.BlockNum];
            NowPosition.CharacterRejest(this);
            transform.SetParent(NowPosition.transform);
            transform.localPosition = ZeroPosition;
        }
    }
}

public enum MovemontDirection
{
    MoveUp,
    MoveDown,
    ToLeft,
    ToRight
}

public enum CharacterType
{
    Hero,
    LuciSlime,
    SlimeKnight,
    YellowHair,
    Greedy
}
