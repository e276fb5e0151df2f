/*
 * Moves a character across the board in up to two back-to-back hops per call. Each hop sets the
 * facing image and local offset for the direction, waits up to 0.1 s for the neighbouring block to
 * empty, travels along a bowed path, and then transfers registration and parenting to the new
 * block. Move makes the first hop and then awaits MoveTheSecondTime, unless it left early because
 * the neighbour stayed occupied. The inherited NowPosition advances at each landing.
 * CharacterIsMoving is raised during travel and is false again once the sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
public class SlimeKnight : Character
{
    /// <summary>
    /// Local offsets from the parent block, one per facing. Every turn and every landing snaps the
    /// character to one of these.
    /// </summary>
    [SerializeField]
    protected Vector3 FaceDownPosition;
    [SerializeField]
    protected Vector3 FaceUpPosition;
    [SerializeField]
    protected Vector3 FaceLeftPosition;
    [SerializeField]
    protected Vector3 FaceRightPosition;

    /// <summary>
    /// A yield break inside this method skips the second hop entirely. A shake at a missing
    /// neighbour does not skip it, so MoveTheSecondTime finds no neighbour again and shakes a
    /// second time.
    /// </summary>
    public override IEnumerator Move(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                transform.localPosition = FaceUpPosition;
                // Recomputed after the snap, so the recorded world offset from the current block
                // matches the new facing offset.
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.MoveDown:
                sr.sprite = ToDownImage;
                transform.localPosition = FaceDownPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.ToLeft:
                sr.sprite = ToLeftImage;
                transform.localPosition = FaceLeftPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.ToRight:
                sr.sprite = ToRightImage;
                transform.localPosition = FaceRightPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
        }

        // With no neighbouring block in that direction, the character only shakes in place.
        if (NowPosition.NextBlock(direction) != null)
        {
            // timer1 bounds the wait on an occupied neighbour at 0.1 s. timer2 delays
            // unregistering from the departed block by 0.015 s.
            float timer1 = 0.1f;
            float time1 = 0f;
            float timer2 = 0.015f;
            float time2 = 0f;
            Block Next = NowPosition.NextBlock(direction);
            // Waiting frame by frame gives a character already on the target block time to leave.
            // If it is still there after 0.1 s, the move is cancelled with a shake.
            while (Next.ContiansCharacter.Count != 0)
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

            // The target keeps the character's offset from its block. With the block at (0,0), the
            // neighbour at (1,0) and the character at (0.2,0.5), the target is (1.2,0.5).
            Vector3 TargetPosition = Next.transform.position - NowPosition.transform.position + transform.position;
            Vector3 TargetVector = TargetPosition - transform.position;
            // The straight-line length of the hop, passed with x to DerivativesOfTheCurve on every
            // frame.
            float originDistance = Vector3.Distance(TargetPosition, transform.position);

            // x accumulates distance covered along the hop's main axis and is the curve position
            // whose slope is read each frame.
            float x = 0f;
            // The loop stops once the remaining distance is under two frames' worth of travel and
            // the handover below has run, which a long frame could otherwise skip.
            while (!(Vector3.Distance(TargetPosition, transform.position) < 2f * Time.deltaTime * moveSpeed) || NowPosition != Next)
            {
                CharacterIsMoving = true;
                time2 += Time.deltaTime;
                // At 60 frames per second one frame adds about 0.0167 s, so the departed block
                // usually releases this character on the first travel frame.
                if (time2 >= timer2 && NowPosition.ContiansCharacter.Contains(this))
                {
                    NowPosition.CharacterLeve(this);
                }
                float derivatives = DerivativesOfTheCurve(x, originDistance);
                // While the slope is negative, the next block's CharacterSetLayer is called for
                // this character on every such frame.
                if (derivatives < 0)
                {
                    Next.CharacterSetLayer(this);
                }

                // While more than 100 frames of travel, and at least one step, remain, the step is a
                // fixed moveSpeed per frame plus a sideways offset from the slope.
                if (Vector3.Distance(TargetPosition, transform.position) > Mathf.Max(100f * Time.deltaTime, 1f) * moveSpeed)
                {
                    // A far step adds a whole moveSpeed along the hop direction, not scaled by
                    // Time.deltaTime, so a hop takes a fixed number of frames rather than a fixed
                    // time.
                    transform.position += moveSpeed * TargetVector.normalized;
                    if (direction.Equals(MovemontDirection.MoveDown) || direction.Equals(MovemontDirection.MoveUp))
                    {
                        // Vertical hops count x along y and bow along negative x. Horizontal hops
                        // count along x and bow along positive y, so the slope's sign picks which
                        // side the path bends to.
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).y);
                        transform.position += (Vector3)Vector2.left * derivatives * moveSpeed;
                    }
                    else
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).x);
                        transform.position += (Vector3)(Vector2.up * derivatives * moveSpeed);
                    }
                }
                else if (Vector3.Distance(TargetPosition, transform.position) < Mathf.Max(100f * Time.deltaTime, 1f) * moveSpeed)
                {
                    // Near the target the position closes by at most moveSpeed per frame and never
                    // overshoots it.
                    transform.position = Vector3.MoveTowards(transform.position, TargetPosition, moveSpeed);
                    // Handover fires within five frames' worth of travel. For example, moveSpeed
                    // 0.05 at 60 fps gives 5 × 0.0167 × 0.05 ≈ 0.0042 units.
                    if (Vector3.Distance(TargetPosition, transform.position) < 5f * Time.deltaTime * moveSpeed)
                    {
                        // Repeats the exit from the old block in case the timed release above has
                        // not run yet.
                        if (NowPosition.ContiansCharacter.Contains(this))
                        {
                            NowPosition.CharacterLeve(this);
                        }
                        // NowPosition must change before registering with Next and reparenting, so
                        // that SetParent and the facing snap use the new block.
                        NowPosition = Next;
                        Next.CharacterRejest(this);
                        transform.SetParent(NowPosition.transform);
                        // Snapping to the facing offset under the new parent drops any sideways
                        // bow or small remainder left from the curved travel.
                        switch (direction)
                        {
                            case MovemontDirection.MoveUp:
                                sr.sprite = ToUpImage;
                                transform.localPosition = FaceUpPosition;
                                break;
                            case MovemontDirection.MoveDown:
                                sr.sprite = ToDownImage;
                                transform.localPosition = FaceDownPosition;
                                break;
                            case MovemontDirection.ToLeft:
                                sr.sprite = ToLeftImage;
                                transform.localPosition = FaceLeftPosition;
                                break;
                            case MovemontDirection.ToRight:
                                sr.sprite = ToRightImage;
                                transform.localPosition = FaceRightPosition;
                                break;
                        }
                        // Leaves the travel loop directly, so this hop ends on the same frame as
                        // the handover.
                        break;
                    }
                }
                yield return null;
            }
        }
        else if (NowPosition.NextBlock(direction) == null)
        {
            // Reached when the neighbour is null; the second hop still follows.
            yield return StartCoroutine(CharacterShake());
        }

        //第二次移动用于触发下一次移动时碰到角色后的移动效果
        // Awaited, so that DoMove takes no new input until both attempts have ended.
        yield return StartCoroutine(MoveTheSecondTime(direction));


    }

    /// <summary>
    /// Makes the follow-up hop from wherever the first one ended, playing a jump clip once per hop.
    /// Unlike Move, it does not raise CharacterIsMoving during travel. Both of its exits leave
    /// CharacterIsMoving false, which ends the whole two-hop sequence.
    /// </summary>
    IEnumerator MoveTheSecondTime(MovemontDirection direction)
    {

        switch (direction)
        {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                transform.localPosition = FaceUpPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.MoveDown:
                sr.sprite = ToDownImage;
                transform.localPosition = FaceDownPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.ToLeft:
                sr.sprite = ToLeftImage;
                transform.localPosition = FaceLeftPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
            case MovemontDirection.ToRight:
                sr.sprite = ToRightImage;
                transform.localPosition = FaceRightPosition;
                ZeroWorldPosition = transform.position - NowPosition.transform.position;
                break;
        }

        // If the first hop found no neighbour, NowPosition is unchanged and this branch is skipped
        // again.
        if (NowPosition.NextBlock(direction) != null)
        {
            float timer1 = 0.1f;
            float time1 = 0f;
            float timer2 = 0.015f;
            float time2 = 0f;
            Block Next = NowPosition.NextBlock(direction);
            // Same 0.1 s wait as the first hop. A neighbour that stays occupied ends the sequence
            // here with a shake.
            while (Next.ContiansCharacter.Count != 0)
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

            // Built from the position after the first hop's landing snap, so both hops are
            // measured from a facing offset.
            Vector3 TargetPosition = Next.transform.position - NowPosition.transform.position + transform.position;
            Vector3 TargetVector = TargetPosition - transform.position;
            float originDistance = Vector3.Distance(TargetPosition, transform.position);

            float x = 0f;
            // Limits the jump clip to a single play, on the first frame of the travel loop.
            bool IsSoundPlay = false;
            while (!(Vector3.Distance(TargetPosition, transform.position) < 2f * Time.deltaTime * moveSpeed) || NowPosition != Next)
            {
                if (!IsSoundPlay)
                {
                    // The clip is loaded by name and played at half volume through the shared
                    // effect source.
                    SoundMannager.Instance.PlaySoundAudioByName("跳跃", 0.5f);
                    IsSoundPlay = true;
                }
                time2 += Time.deltaTime;
                if (time2 >= timer2 && NowPosition.ContiansCharacter.Contains(this))
                {
                    NowPosition.CharacterLeve(this);
                }
                // The slope is read from x and originDistance exactly as in the first hop, so both
                // hops trace the same bow.
                float derivatives = DerivativesOfTheCurve(x, originDistance);
                if (derivatives < 0)
                {
                    Next.CharacterSetLayer(this);
                }

                if (Vector3.Distance(TargetPosition, transform.position) > Mathf.Max(100f * Time.deltaTime, 1f) * moveSpeed)
                {
                    transform.position += moveSpeed * TargetVector.normalized;
                    if (direction.Equals(MovemontDirection.MoveDown) || direction.Equals(MovemontDirection.MoveUp))
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).y);
                        transform.position += (Vector3)Vector2.left * derivatives * moveSpeed;
                    }
                    else
                    {
                        x += Mathf.Abs((moveSpeed * TargetVector.normalized).x);
                        transform.position += (Vector3)(Vector2.up * derivatives * moveSpeed);
                    }
                }
                else if (Vector3.Distance(TargetPosition, transform.position) < Mathf.Max(100f * Time.deltaTime, 1f) * moveSpeed)
                {
                    // Same capped approach as the first hop: at most moveSpeed per frame, without
                    // overshoot.
                    transform.position = Vector3.MoveTowards(transform.position, TargetPosition, moveSpeed);
                    if (Vector3.Distance(TargetPosition, transform.position) < 5f * Time.deltaTime * moveSpeed)
                    {
                        if (NowPosition.ContiansCharacter.Contains(this))
                        {
                            NowPosition.CharacterLeve(this);
                        }
                        // Updates the shared block reference so any later Move starts from the
                        // landing block.
                        NowPosition = Next;
                        Next.CharacterRejest(this);
                        transform.SetParent(NowPosition.transform);
                        switch (direction)
                        {
                            case MovemontDirection.MoveUp:
                                sr.sprite = ToUpImage;
                                transform.localPosition = FaceUpPosition;
                                break;
                            case MovemontDirection.MoveDown:
                                sr.sprite = ToDownImage;
                                transform.localPosition = FaceDownPosition;
                                break;
                            case MovemontDirection.ToLeft:
                                sr.sprite = ToLeftImage;
                                transform.localPosition = FaceLeftPosition;
                                break;
                            case MovemontDirection.ToRight:
                                sr.sprite = ToRightImage;
                                transform.localPosition = FaceRightPosition;
                                break;
                        }
                        break;
                    }
                }
                yield return null;
            }
        }
        else if (NowPosition.NextBlock(direction) == null)
        {
            yield return StartCoroutine(CharacterShake());
        }
        // Also reached after a shake, so a blocked or edge-of-board attempt still frees the
        // character for new input.
        CharacterIsMoving = false;
    }
}
