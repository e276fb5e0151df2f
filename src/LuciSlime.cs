/*
 * Moves a one-block character in the direction opposite to the one it is given. Move first plays a
 * search wait that lasts at least FindWayAnimationTime, and keeps waiting while any character not
 * named LuciSlime is moving. It then turns the sprite, gives the target block a short time to
 * empty, slides there along a curve, and hands its block registration over to the new block.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LuciSlime : Character
{
    [Tooltip("角色的寻找方向动画持续时间")]
    [SerializeField]
    protected float FindWayAnimationTime;
    [Tooltip("角色的寻找方向动画间隔时间")]
    [SerializeField]
    protected float FindWayDeltaTime;

    /// <summary>
    /// Skips every character whose CharacterName is LuciSlime, this one and any other slime alike.
    /// </summary>
    protected bool OtherCharacterIsmoving()
    {
        foreach (Character character in Character.CharacterList)
        {
            if (character.CharacterIsMoving && !character.CharacterName.Equals("LuciSlime"))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Picks one of the enum's values at random and only swaps the sprite; position and block
    /// registration stay as they are.
    /// </summary>
    private void RadomChangeCharacterDirection()
    {
        MovemontDirection[] arr = Enum.GetValues(typeof(MovemontDirection)) as MovemontDirection[];
        System.Random rd = new System.Random();
        MovemontDirection direction = arr[rd.Next(0, arr.Length)];
        switch (direction)
        {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                break;
            case MovemontDirection.MoveDown:
                sr.sprite = ToDownImage;
                break;
            case MovemontDirection.ToLeft:
                sr.sprite = ToLeftImage;
                break;
            case MovemontDirection.ToRight:
                sr.sprite = ToRightImage;
                break;
        }
    }
    private IEnumerator FindWayAnimation()
    {
        float time = 0;
        while (time < FindWayAnimationTime || OtherCharacterIsmoving())
        {
            time += FindWayDeltaTime;
            yield return new WaitForSeconds(FindWayDeltaTime);
        }
    }
    /// <summary>
    /// Any value outside the four named directions maps to MoveUp.
    /// </summary>
    private MovemontDirection AntiDirection(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveUp:
                return MovemontDirection.MoveDown;
            case MovemontDirection.MoveDown:
                return MovemontDirection.MoveUp;
            case MovemontDirection.ToLeft:
                return MovemontDirection.ToRight;
            case MovemontDirection.ToRight:
                return MovemontDirection.ToLeft;
        }
        return MovemontDirection.MoveUp;
    }
    public override IEnumerator Move(MovemontDirection direction)
    {

        // Set before the wait so this character counts as moving during it.
        CharacterIsMoving = true;
        yield return StartCoroutine(FindWayAnimation());
        MovemontDirection antiDirection = AntiDirection(direction);
        switch (antiDirection)
        {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                break;
            case MovemontDirection.MoveDown:
                sr.sprite = ToDownImage;
                break;
            case MovemontDirection.ToLeft:
                sr.sprite = ToLeftImage;
                break;
            case MovemontDirection.ToRight:
                sr.sprite = ToRightImage;
                break;
        }
        // With no neighbour in the reversed direction, the slime only shakes.
        if (NowPosition.NextBlock(antiDirection) != null)
        {
            float timer1 = 0.1f;
            float time1 = 0;
            float timer2 = 0.015f;
            float time2 = 0;
            Block Next = NowPosition.NextBlock(antiDirection);
            // Gives the target up to 0.1 s of frame time to empty before shaking and giving up.
            while (Next.ContiansCharacter.Count != 0)
            {
                time1 += Time.deltaTime;
                if (time1>=timer1)
                {
                    yield return StartCoroutine(CharacterShake());
                    CharacterIsMoving = false;
                    yield break;
                }
                yield return null;
            }
            // The target is the block's position offset by ZeroWorldPosition, not the block's bare
            // position.
            Vector3 TargetPosition = Next.transform.position+ZeroWorldPosition;
            Vector3 TargetVector = TargetPosition - this.transform.position;
            float originDistance = Vector3.Distance(TargetPosition, this.transform.position);
            float x = 0;
            // Also loops until the handover below, which a long frame could otherwise skip.
            while (!(Vector3.Distance(TargetPosition, this.transform.position) < 2 * Time.deltaTime * moveSpeed) || NowPosition != Next)
            {
                time2 += Time.deltaTime;
                // After 0.015 s the slime leaves its old block; the Contains check stops later
                // frames from calling CharacterLeve again.
                if (time2 >= timer2)//这里可以想象一下，如果一条点的线斜着穿过，四个角都会遇到
                {
                    if (NowPosition.ContiansCharacter.Contains(this))
                    {
                        NowPosition.CharacterLeve(this);
                    }
                }
                // When the curve value turns negative, the target block is asked to set this
                // character's layer.
                float derivatives = DerivativesOfTheCurve(x, originDistance);
                if (derivatives < 0)
                {
                    Next.CharacterSetLayer(this);
                }
                // Uses curved steps while far away, then MoveTowards for the last 100 frames'
                // worth of distance, and at least one step's, so the final approach lands exactly
                // on the target.
                if (Vector3.Distance(TargetPosition, this.transform.position) > Mathf.Max(100 * Time.deltaTime, 1) * moveSpeed)
                {
                    this.transform.position += moveSpeed * TargetVector.normalized;
                    if (antiDirection.Equals(MovemontDirection.MoveDown) || antiDirection.Equals(MovemontDirection.MoveUp))
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).y);
                        this.transform.position += (Vector3)(Vector2.left) * derivatives * moveSpeed;
                    }
                    else
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).x);
                        this.transform.position += (Vector3)(Vector2.up) * derivatives * moveSpeed;
                    }
                }
                else if (Vector3.Distance(TargetPosition, this.transform.position) < Mathf.Max(100 * Time.deltaTime, 1) * moveSpeed)
                {
                    // MoveTowards never passes the target, so each frame brings the sprite closer
                    // until the handover check below triggers.
                    this.transform.position = Vector3.MoveTowards(this.transform.position, TargetPosition, moveSpeed);
                    if (Vector3.Distance(TargetPosition, this.transform.position) < 2 * Time.deltaTime * moveSpeed)
                    {
                        // Leaves the old block if the timed check above has not done so yet, then
                        // registers only on Next and snaps to ZeroPosition under it.
                        if (NowPosition.ContiansCharacter.Contains(this))
                        {
                            NowPosition.CharacterLeve(this);
                        }
                        NowPosition = Next;
                        Next.CharacterRejest(this);
                        transform.SetParent(NowPosition.transform);
                        transform.localPosition = ZeroPosition; ;
                        break;
                    }
                }
                yield return null;
            }
        }
        else if (NowPosition.NextBlock(antiDirection) == null)
        {
            yield return StartCoroutine(CharacterShake());
        }

        CharacterIsMoving = false;
    }

}
