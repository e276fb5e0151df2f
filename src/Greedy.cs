/*
 * Drives a character that fills a 2x2 square of board blocks. It uses the block number of its
 * lower-left cell as the anchor, and rows are seven numbers apart. Move checks both blocks on the
 * leading edge, waits briefly for them to empty, slides the sprite along a curve, then registers
 * all four cells again; each completed step lowers a countdown shown on child TextMesh objects.
 * When the countdown reaches zero and no character is moving, SkillCrasher pushes every character
 * touching the square one block outward and resets the countdown. RecordCharacterStat and Recall,
 * hooked to GameManager events in OnEnable, push and pop anchor-and-countdown snapshots so a step
 * can be undone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class Greedy : Character
{
    /// <summary>
    /// Block numbers of the four occupied cells, derived from NowPosition by CaculatePosNum. They
    /// must be current before any edge check, leave call or register call uses them.
    /// </summary>
    protected int LeftDownPos;
    protected int LeftUpPos;
    protected int RightDownPos;
    protected int RightUpPos;
    /// <summary>
    /// Prefab created as a child of each character the skill pushes.
    /// </summary>
    [SerializeField]
    protected GameObject Stars;

    /// <summary>
    /// Every TextMesh under this object; all of them show the same countdown value.
    /// </summary>
    private TextMesh[] CDTexts;
    /// <summary>
    /// True while the countdown sits on the Default sorting layer. UpdateCDText reads it to reveal
    /// the text on the next change.
    /// </summary>
    private bool TextIsHide;
    /// <summary>
    /// Steps left before the skill fires. It starts at 10, drops by one per completed step, is set
    /// back to 10 after the skill, and is restored from snapshots by Recall.
    /// </summary>
    private int CD;

    private void Awake()
    {
        // World units per frame, not scaled by Time.deltaTime, so the speed of a step follows the
        // frame rate.
        moveSpeed = 0.15f;
        CharacterIsMoving = false;
        sr = GetComponent<SpriteRenderer>();
        CDTexts = GetComponentsInChildren<TextMesh>();
    }

    private void OnEnable()
    {
        CharacterList.Add(this);
        // Only the anchor is set here. The other three cells are filled in by SetCharacter in
        // Start, once NowPosition is known.
        LeftDownPos = PositionNum;
        // The countdown restarts at 10 on every enable.
        CD = 10;
        // Subscribed on every enable; Character's OnDisable removes both.
        GameManager.Instance.OnStepRecallEvent += Recall;
        GameManager.Instance.CharacterMoveStart += RecordCharacterStat;
    }

    private void Start()
    {
        // PositionNum must already be a key of Block.BlockDictionary when Start runs.
        NowPosition = Block.BlockDictionary[PositionNum];
        SetCharacter();
        // TextIsHide is still false at this point, so UpdateCDText only writes the value.
        // CDTextHide then moves the text to the Default layer and sets the flag.
        UpdateCDText();
        CDTextHide();
    }

    /// <summary>
    /// Up is minus seven and right is plus one. For anchor 15 the cells are 15 (lower left), 8
    /// (upper left), 16 (lower right) and 9 (upper right).
    /// </summary>
    private void CaculatePosNum()
    {
        LeftDownPos = NowPosition.BlockNum;
        LeftUpPos = NowPosition.BlockNum - 7;
        RightDownPos = NowPosition.BlockNum + 1;
        RightUpPos = LeftUpPos + 1;
    }

    private void RejestAllBlocks()
    {
        // Registers this character on all four cells, then snaps the sprite to ZeroPosition within
        // its current parent.
        Block.BlockDictionary[LeftDownPos].CharacterRejest(this);
        Block.BlockDictionary[LeftUpPos].CharacterRejest(this);
        Block.BlockDictionary[RightUpPos].CharacterRejest(this);
        Block.BlockDictionary[RightDownPos].CharacterRejest(this);

        SetPos();
    }

    private void SetPos()
    {
        transform.localPosition = ZeroPosition;
    }
    protected override void SetCharacter()
    {
        CaculatePosNum();
        RejestAllBlocks();
    }

    /// <summary>
    /// Checks only the two cells on the leading edge, because the other two move into cells the
    /// square already holds. Both neighbours must exist for the step to go ahead.
    /// </summary>
    private bool IsNextDirectionExist(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveDown:
                Block rd = Block.BlockDictionary[RightDownPos];
                Block ld = Block.BlockDictionary[LeftDownPos];
                if (rd.NextBlock(direction) != null && ld.NextBlock(direction) != null)
                {
                    return true;
                }
                return false;

            case MovemontDirection.MoveUp:
                Block ru = Block.BlockDictionary[RightUpPos];
                Block lu = Block.BlockDictionary[LeftUpPos];
                if (ru.NextBlock(direction) != null && lu.NextBlock(direction) != null)
                {
                    return true;
                }
                return false;

            case MovemontDirection.ToLeft:
                Block ld1 = Block.BlockDictionary[LeftDownPos];
                Block lu1 = Block.BlockDictionary[LeftUpPos];
                if (ld1.NextBlock(direction) != null && lu1.NextBlock(direction) != null)
                {
                    return true;
                }
                return false;
            case MovemontDirection.ToRight:
                Block ru1 = Block.BlockDictionary[RightUpPos];
                Block rd1 = Block.BlockDictionary[RightDownPos];
                if (ru1.NextBlock(direction) != null && rd1.NextBlock(direction) != null)
                {
                    return true;
                }
                return false;
            default:
                Debug.LogError("somethingWrong");
                return false;
        }
    }

    /// <summary>
    /// Reads NextBlock of the leading edge with no null check, so it is only valid after
    /// IsNextDirectionExist returned true. A cell counts as clear only when its ContiansCharacter
    /// list is empty.
    /// </summary>
    private bool IsNextDirectionClear(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveDown:
                Block rd = Block.BlockDictionary[RightDownPos];
                Block ld = Block.BlockDictionary[LeftDownPos];
                if (rd.NextBlock(direction).ContiansCharacter.Count == 0 && ld.NextBlock(direction).ContiansCharacter.Count == 0)
                {
                    return true;
                }
                return false;
            case MovemontDirection.MoveUp:
                Block ru = Block.BlockDictionary[RightUpPos];
                Block lu = Block.BlockDictionary[LeftUpPos];
                if (ru.NextBlock(direction).ContiansCharacter.Count == 0 && lu.NextBlock(direction).ContiansCharacter.Count == 0)
                {
                    return true;
                }
                return false;
            case MovemontDirection.ToLeft:
                Block ld1 = Block.BlockDictionary[LeftDownPos];
                Block lu1 = Block.BlockDictionary[LeftUpPos];
                if (lu1.NextBlock(direction).ContiansCharacter.Count == 0 && ld1.NextBlock(direction).ContiansCharacter.Count == 0)
                {
                    return true;
                }
                return false;
            case MovemontDirection.ToRight:
                Block ru1 = Block.BlockDictionary[RightUpPos];
                Block rd1 = Block.BlockDictionary[RightDownPos];
                if (ru1.NextBlock(direction).ContiansCharacter.Count == 0 && rd1.NextBlock(direction).ContiansCharacter.Count == 0)
                {
                    return true;
                }
                return false;
            default:
                Debug.LogError("somethingWrong");
                return false;
        }
    }

    /// <summary>
    /// Unregisters the two trailing cells that the square no longer covers after a step in this
    /// direction; the leading cells stay registered. For MoveDown that is the upper pair.
    /// </summary>
    private void CharacterLeaveBlocks(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveDown:
                Block.BlockDictionary[LeftUpPos].CharacterLeve(this);
                Block.BlockDictionary[RightUpPos].CharacterLeve(this);
                break;
            case MovemontDirection.MoveUp:
                Block.BlockDictionary[LeftDownPos].CharacterLeve(this);
                Block.BlockDictionary[RightDownPos].CharacterLeve(this);
                break;
            case MovemontDirection.ToLeft:
                Block.BlockDictionary[RightUpPos].CharacterLeve(this);
                Block.BlockDictionary[RightDownPos].CharacterLeve(this);
                break;
            case MovemontDirection.ToRight:
                Block.BlockDictionary[LeftDownPos].CharacterLeve(this);
                Block.BlockDictionary[LeftUpPos].CharacterLeve(this);
                break;
        }
    }

    public override IEnumerator Move(MovemontDirection direction)
    {
        // The sprite turns even when the step is then blocked.
        ChangeDirection(direction);

        if (IsNextDirectionExist(direction))
        {
            float timer1 = 0.1f;
            float time1 = 0;
            float timer2 = 0.015f;
            float time2 = 0;
            // The anchor's neighbour, which becomes the new anchor when the step completes.
            Block Next = NowPosition.NextBlock(direction);
            // Waits up to 0.1 s of frame time for the destination cells to empty. If they stay
            // occupied, it shakes, clears the moving flag and exits without reaching the countdown
            // check at the end.
            while (!IsNextDirectionClear(direction))
            {
                time1 += Time.deltaTime;
                if (time1 >= timer1)
                {
                    yield return StartCoroutine(CharacterShake());
                    CharacterIsMoving = false;
                    yield break;
                }
                yield return null;
            }
            Vector3 TargetPosition = Next.transform.position;
            Vector3 TargetVector = TargetPosition - NowPosition.transform.position;
            Vector3 originPos = this.transform.position;
            float originDistance = Vector3.Distance(TargetPosition, NowPosition.transform.position);
            float x = 0;
            bool isSkillCount = false;
            // Stops when the travelled distance is within two frames of the full step and the
            // snap below has run, which a long frame could otherwise skip. Frame-rate based slack
            // keeps the last increment from overshooting and looping forever.
            while (!(Vector3.Distance(originPos, transform.position) > originDistance - (2 * Time.deltaTime * moveSpeed)) || NowPosition != Next)
            {
                CharacterIsMoving = true;
                time2 += Time.deltaTime;
                // From 0.015 s on, the trailing cells are unregistered on every frame, not just
                // once.
                if (time2 >= timer2)
                {
                    CharacterLeaveBlocks(direction);
                }
                float derivatives = DerivativesOfTheCurve(x, originDistance);
                // When the curve value turns negative, the destination block is asked to set this
                // character's layer.
                if (derivatives < 0)
                {
                    Next.CharacterSetLayer(this);
                }
                // Moves only while more than three frames' worth of distance remains. Each frame
                // takes a straight step along TargetVector plus a sideways offset of derivatives
                // times moveSpeed: to the left for vertical moves and upward for horizontal ones,
                // which bends the path.
                if (Vector3.Distance(originPos, transform.position) < originDistance - (3 * Time.deltaTime * moveSpeed))
                {
                    transform.position += moveSpeed * TargetVector.normalized;
                    if (direction.Equals(MovemontDirection.MoveDown) || direction.Equals(MovemontDirection.MoveUp))
                    {
                        // x is the distance covered along the axis of travel, and it is passed
                        // back to DerivativesOfTheCurve on the next frame.
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).y);
                        this.transform.position += (Vector3)(Vector2.left) * derivatives * moveSpeed;
                    }
                    else
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).x);
                        this.transform.position += (Vector3)(Vector2.up) * derivatives * moveSpeed;
                    }
                    // Within five frames' worth of the end, the step is finished. The countdown
                    // drops once, the trailing cells are left, the anchor becomes Next, and all
                    // four cells register again before the sprite is reparented and snapped.
                    if (Vector3.Distance(originPos, transform.position) > originDistance - (5 * Time.deltaTime * moveSpeed))
                    {
                        if (!isSkillCount)
                        {
                            SkillCounter();
                            isSkillCount = true;
                        }
                        CharacterLeaveBlocks(direction);
                        NowPosition = Next;
                        CaculatePosNum();
                        RejestAllBlocks();
                        PositionNum = NowPosition.BlockNum;
                        transform.SetParent(NowPosition.transform);
                        transform.localPosition = ZeroPosition; ;
                        break;
                    }
                }
                yield return null;
            }
        }
        else
        {
            yield return StartCoroutine(CharacterShake());
        }
        CharacterIsMoving = false;
        // The skill fires after a completed step, or an edge-blocked shake, leaves CD at zero. It
        // waits until GameManager reports that no character is still moving.
        if (CD == 0)
        {
            while (GameManager.Instance.SomeCharacterIsMoving())
            {
                yield return null;
            }
            StartCoroutine(SkillCrasher());
        }
    }

    private void SkillCounter()
    {
        // There is no lower bound here; the skill sets the countdown back to 10 after it fires.
        CD--;
        UpdateCDText();
    }

    private void CDrecover()
    {
        CD = 10;
        UpdateCDText();
    }
    public void CDTextHide()
    {
        foreach(TextMesh CDText in CDTexts)
        {
            // Hiding is done by moving each text's SortingGroup to the Default layer, so every
            // child TextMesh needs a SortingGroup component.
            CDText.GetComponent<SortingGroup>().sortingLayerName = "Default";
        }
        TextIsHide= true;
    }

    public void CDTextShow()
    {
        foreach (TextMesh CDText in CDTexts)
        {
            CDText.GetComponent<SortingGroup>().sortingLayerName = "specialCharacter";
        }
        TextIsHide = false;
    }
    /// <summary>
    /// Writes the new value and, if the text was hidden, reveals it, so the first countdown change
    /// after Start makes it visible.
    /// </summary>
    private void UpdateCDText()
    {
        foreach(TextMesh cdText in CDTexts)
        {
            cdText.text = CD.ToString();
        }

        if (TextIsHide)
        {
            CDTextShow();
        }
    }
    
    public IEnumerator Jump(float acceleration)
    {
        // The arc starts heading up and to the left. Each frame the vector shifts by acceleration
        // times deltaTime toward (1, -1); with acceleration 4, y falls from 1 to -1 in about 0.5
        // s. Per-frame movement is not scaled by deltaTime, and the sprite snaps back to its start
        // at the end.
        Vector3 direction = new Vector3(-1, 1,0);
        Vector3 originPos = transform.position;
        SoundMannager.Instance.PlaySoundAudioByName("跳跃");
        while (direction.y > -1)
        {
            transform.position += direction*moveSpeed*2;
            direction += new Vector3(acceleration*Time.deltaTime,-acceleration*Time.deltaTime);
            yield return null;
        }
        transform.position = originPos;
    }

    public IEnumerator SkillCrasher()
    {
        // This is the blocking form of the skill. It hides the level UI and pauses the game for
        // the whole sequence, then restores both after the camera returns.
        UIManager.Instance.HideAllLevelUIOnMidGame();
        GameManager.Instance.GamePause();
        yield return StartCoroutine(CameraControl.Instance.CameraMove(new Vector3(this.transform.position.x, this.transform.position.y, -10)));
        yield return StartCoroutine(Jump(4));
        StartCoroutine(CameraControl.Instance.CameraShake());
        SoundMannager.Instance.PlaySoundAudioByName("震动");
        // This character is in CharacterList too, but its own block number matches none of the
        // offsets in CheckCharacterPos, so it is never pushed.
        foreach (Character character in CharacterList)
        {
            // This is only a starting value; CheckCharacterPos overwrites it whenever it returns
            // true.
            MovemontDirection direction = MovemontDirection.MoveDown;
            if (CheckCharacterPos(character, ref direction))
            {
                character.DoMove(direction);
                Instantiate(Stars, character.transform);
            }
        }
        CDrecover();
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(CameraControl.Instance.MoveBackToOrigin());
        UIManager.Instance.ShowLevelUiOnMidGame();
        GameManager.Instance.GameContinue();
    }
    /// <summary>
    /// Performs the same push as SkillCrasher with a jump acceleration of 3 instead of 4. It does
    /// no UI hiding, pausing or camera return, so the caller must handle those.
    /// </summary>
    public IEnumerator SkillCrasherAction()
    {
        yield return StartCoroutine(CameraControl.Instance.CameraMove(new Vector3(this.transform.position.x, this.transform.position.y, -10)));
        yield return StartCoroutine(Jump(3));
        StartCoroutine(CameraControl.Instance.CameraShake());
        SoundMannager.Instance.PlaySoundAudioByName("震动");
        foreach (Character character in CharacterList)
        {
            MovemontDirection direction = MovemontDirection.MoveDown;
            if (CheckCharacterPos(character, ref direction))
            {
                character.DoMove(direction);
                Instantiate(Stars, character.transform);
            }
        }
        CDrecover();
        yield return new WaitForSeconds(1);
    }
    /// <summary>
    /// 方向是技能生效的方向
    /// </summary>
    private bool CheckCharacterPos(Character character,ref MovemontDirection direction)
    {
        // Matches the other character's block against the eight cells bordering the square, two
        // per side. With anchor 15: left is 14 or 7, up is 1 or 2, down is 22 or 23, and right is
        // 17 or 10. The direction is set to that side's outward direction, so the neighbour is
        // pushed away from the square.
        Block pos = character.GetNowPosition;
        if (pos.BlockNum == NowPosition.BlockNum - 1||
            pos.BlockNum == NowPosition.BlockNum - 8)//左边
        {
            direction = MovemontDirection.ToLeft;
            return true;
        }
        else if(pos.BlockNum == NowPosition.BlockNum - 14||//上边
                pos.BlockNum == NowPosition.BlockNum - 13)
        {
            direction = MovemontDirection.MoveUp;
            return true;
        }
        else if (pos.BlockNum == NowPosition.BlockNum + 7 ||//下边
                 pos.BlockNum == NowPosition.BlockNum + 8)
        {
            direction = MovemontDirection.MoveDown;
            return true;
        }
        else if (pos.BlockNum == NowPosition.BlockNum + 2 || //右边
                 pos.BlockNum == NowPosition.BlockNum - 5)
        {
            direction = MovemontDirection.ToRight;
            return true;
        }
        return false;
    }
    protected override void RecordCharacterStat()
    {
        // Runs at the start of any character's move and stores the anchor block and countdown for
        // Recall.
        Recorder recorder = new Recorder(NowPosition.BlockNum, CD);
        RecorderStack.Push(recorder);
    }

    protected override void Recall()
    {
        // Each recall event pops one snapshot. If the anchor has not changed, the method returns
        // without restoring CD.
        if (RecorderStack.Count > 0)
        {
            Recorder recorder = RecorderStack.Pop();
            if (recorder.BlockNum == NowPosition.BlockNum)
            {
                return;
            }
            CD = recorder.CD;
            UpdateCDText();
            //包含判断方向
            MovemontDirection direction = MovemontDirection.MoveDown;
            int nowPos = NowPosition.BlockNum;
            int originPos = recorder.BlockNum;
            if (nowPos - 1 == originPos)
            {
                direction = MovemontDirection.ToLeft;
            }
            else if (nowPos + 7 == originPos)
            {
                direction = MovemontDirection.MoveDown;
            }
            else if (nowPos - 7 == originPos)
            {
                direction = MovemontDirection.MoveUp;
            }
            else if (nowPos + 1 == originPos)
            {
                direction = MovemontDirection.ToRight;
            }
            CharacterLeaveBlocks(direction);

            NowPosition = Block.BlockDictionary[recorder.BlockNum];
            CaculatePosNum();
            RejestAllBlocks();
            transform.SetParent(NowPosition.transform);
            transform.localPosition = ZeroPosition;
        }
    }

}
