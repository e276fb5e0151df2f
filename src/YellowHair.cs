/*
 * Moves a character by at most one block per call. It sets the facing image and local offset,
 * waits up to 0.1 s for the neighbouring block to empty, then travels along a bowed path and
 * transfers registration and parenting from the old block to the new one. Inherited NowPosition is
 * read before any check and advances on landing. Every exit leaves CharacterIsMoving false.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
using System.Linq;


public class YellowHair : Character
{
    /// <summary>
    /// Local offsets from the parent block, one per facing. Turning and landing both snap to these.
    /// </summary>
    [SerializeField]
    protected Vector3 FaceDownPosition;
    [SerializeField]
    protected Vector3 FaceUpPosition;
    [SerializeField]
    protected Vector3 FaceLeftPosition;
    [SerializeField]
    protected Vector3 FaceRightPosition;



    public override IEnumerator Move(MovemontDirection direction)
    {
        switch (direction)
        {
            case MovemontDirection.MoveUp:
                sr.sprite = ToUpImage;
                transform.localPosition = FaceUpPosition;
                // Taken after the snap, so the recorded world offset from the current block
                // matches the new facing.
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
        // A null neighbour skips travel and only shakes.
        if (NowPosition.NextBlock(direction) != null)
        {
            float timer1 = 0.1f;
            float time1 = 0f;
            float timer2 = 0.015f;
            float time2 = 0f;
            Block Next = NowPosition.NextBlock(direction);
            // An occupied neighbour is polled each frame for up to 0.1 s. If it never clears, the
            // character shakes and stops.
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

            // The target keeps the current offset from the block. With the block at (2,0), the
            // neighbour at (2,1) and the character at (2.3,0.4), the target is (2.3,1.4).
            Vector3 TargetPosition = Next.transform.position - NowPosition.transform.position + transform.position;
            Vector3 TargetVector = TargetPosition - transform.position;
            // The hop length that, together with x, feeds DerivativesOfTheCurve each frame.
            float originDistance = Vector3.Distance(TargetPosition, transform.position);

            float x = 0f;
            // Also loops until the handover below, which a long frame could otherwise skip.
            while (!(Vector3.Distance(TargetPosition, transform.position) < 2f * Time.deltaTime * moveSpeed) || NowPosition != Next)
            {
                CharacterIsMoving = true;
                time2 += Time.deltaTime;
                // After 0.015 s, usually the first frame at 60 fps, the departed block releases
                // this character.
                if (time2 >= timer2 && NowPosition.ContiansCharacter.Contains(this))
                {
                    NowPosition.CharacterLeve(this);
                }
                float derivatives = DerivativesOfTheCurve(x, originDistance);
                // While the slope is negative, the next block's CharacterSetLayer is called every
                // frame.
                if (derivatives < 0)
                {
                    Next.CharacterSetLayer(this);
                }

                // A fixed moveSpeed step plus a sideways offset from the slope is used while far
                // from the target, at least one step away; near it, the step snaps towards it.
                if (Vector3.Distance(TargetPosition, transform.position) > Mathf.Max(100f * Time.deltaTime, 1f) * moveSpeed)
                {
                    // Each far step is a whole moveSpeed per frame, not scaled by Time.deltaTime.
                    transform.position += moveSpeed * TargetVector.normalized;
                    if (direction.Equals(MovemontDirection.MoveDown) || direction.Equals(MovemontDirection.MoveUp))
                    {
                        // Vertical hops count x along y and bow along negative x. Horizontal hops
                        // count along x and bow along positive y.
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
                    // Closes by at most moveSpeed per frame without passing the target.
                    transform.position = Vector3.MoveTowards(transform.position, TargetPosition, moveSpeed);
                    // Handover fires within five frames' travel. For moveSpeed 0.05 at 60 fps that
                    // is about 0.0042 units.
                    if (Vector3.Distance(TargetPosition, transform.position) < 5f * Time.deltaTime * moveSpeed)
                    {
                        // Repeats the exit from the old block in case the timed release has not
                        // run yet.
                        if (NowPosition.ContiansCharacter.Contains(this))
                        {
                            NowPosition.CharacterLeve(this);
                        }
                        // NowPosition changes first so that reparenting and the facing snap use
                        // the new block.
                        NowPosition = Next;
                        Next.CharacterRejest(this);
                        transform.SetParent(NowPosition.transform);
                        // Snapping to the facing offset removes any leftover bow from the curved
                        // path.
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
            // Reached when there is no neighbour in that direction.
            yield return StartCoroutine(CharacterShake());
        }
        // Covers both the landing path and the shake path, so the character accepts new moves
        // afterwards.
        CharacterIsMoving = false;
    }
}
