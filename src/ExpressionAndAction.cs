/*
 * Plays short emote animations and a look-around routine on characters, as coroutines that callers
 * start. ShowExpression copies the template in ExpressionList that matches the requested type
 * under the character. It then fades the copy in, plays a sound or sprite swaps depending on the
 * type, fades it out and destroys it. Movement and timing values are set in the Inspector and read
 * through the static Instance, which the first instance to wake claims.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpressionAndAction : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only while still null, so a second instance leaves the first as Instance.
    /// </summary>
    public static ExpressionAndAction Instance;

    [Header("存放表情的List")]
    public List<Expression> ExpressionList;

    [Header("表情移动的方向")]
    public Vector3 ExpressionDirection;

    [Header("表情移动的速度")]
    public float ExpressionSpeed;

    [Header("四周看的间隔")]
    public float LookArroudDeltaTime;

    [Header("四周看的持续时间")]
    public float LookArroundTime;

    [Header("跳跃的速度")]
    public float JumpSpeed;

    [Header("滞空时间")]
    public float HangTime;

	[Header("角色死亡抛物线的a")]
	public float a;

	[Header("角色死亡抛物线的b")]
	public float b;

	[Header("角色死亡的deltaX(坐标沿水平方向移动的速度)")]
	public float DeltaX;

    protected void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// 弹出感叹号（或者其他表情）的动作
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowExpression(ExpressionType name, Transform character)
    {
        // If several list entries share the name, each is instantiated and only the last is
        // animated; the rest stay on the character. If none match, expression stays null and the
        // next line throws.
        Expression expression = null;
        foreach (var t in this.ExpressionList)
        {
            if (t.expressionName.Equals(name))
            {
                expression = Instantiate(t,character);
                expression.transform.localPosition = expression.OriginLocalPos;
            }
        }

        // Alpha is set to zero before any branch runs, so every emote fades in from invisible
        // whatever alpha its template had.
        Color color = expression.GetComponent<SpriteRenderer>().color;
        color.a = 0;
        expression.GetComponent<SpriteRenderer>().color = color;

        switch (expression.expressionName)
        {
            case ExpressionType.FlashLight: //灯泡只需要出现和淡出即可
                // Fade-in at 10 per second takes about 0.1 s; fade-out at 5 per second takes about
                // 0.2 s.
                while (color.a < 1)
                {
                    color.a += Time.deltaTime * 10;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }

				//播放灯泡亮了的声音
				SoundMannager.Instance.PlaySoundAudioByName("灯泡声");

                yield return new WaitForSeconds(0.1f);

                while (color.a > 0)
                {
                    color.a -= Time.deltaTime * 5;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }
                break;

            case ExpressionType.Chains: //锁链是缓慢淡出，停留更长而已
                while (color.a < 1)
                {
                    color.a += Time.deltaTime * 5;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }
                yield return new WaitForSeconds(0.1f);

                while (color.a > 0)
                {
                    color.a -= Time.deltaTime * 1.5f;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }
                break;

            case ExpressionType.Music: //只是加了个播放音乐
                while (color.a < 1)
                {
                    color.a += Time.deltaTime * 5;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }
                float time = 0;
                // The sprite swaps about every 0.3 s until the counter reaches 0.9, so the notes
                // flicker for roughly 0.9 s between the fade-in and the fade-out.
                while (time < 0.9f)
                {
                    time = time + 0.3f;
                    expression.Music();
                    yield return new WaitForSeconds(0.3f);
                }

                while (color.a > 0)
                {
                    color.a -= Time.deltaTime * 1.5f;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    yield return null;
                }
                break;

            default:                    //其余表情都是向上移动 ---> 但是注意  Sweat 是向下移动的
                // The template's position is used as the start offset, and the move direction is
                // normalized, so only ExpressionSpeed sets the distance.
                Vector3 direction = ExpressionDirection;

                if (expression.expressionName.Equals(ExpressionType.Sweat))
                {
                    direction = -direction;
                }

                while (color.a < 1)
                {
                    color.a += Time.deltaTime * 10;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    // Example: with ExpressionSpeed 1, the fade-in at 10 per second lasts about
                    // 0.1 s and moves about 0.5 units.
                    expression.transform.localPosition += direction.normalized * ExpressionSpeed * Time.deltaTime * 5;

                    yield return null;
                }

				//高聚焦提示音效一般指：尴尬时的汗滴（Sweat）和惊呆时的感叹号（ExclamationMark）
				if (expression.expressionName.Equals(ExpressionType.Sweat))
				{
					SoundMannager.Instance.PlaySoundAudioByName("汗滴");
				}
				else
				{
					//播放高聚焦提示音效 ---> 惊叹号
					SoundMannager.Instance.PlaySoundAudioByName("提示音");
				}


                yield return new WaitForSeconds(0.1f);

                while (color.a > 0)
                {
                    color.a -= Time.deltaTime * 1.5f;
                    expression.GetComponent<SpriteRenderer>().color = color;
                    // The fade-out lasts about 0.67 s at 1.5 per second but moves at a tenth of
                    // the fade-in rate. With ExpressionSpeed 1 it adds about 0.33 units, so the
                    // emote drifts slowly while it vanishes.
                    expression.transform.localPosition += direction.normalized * ExpressionSpeed * Time.deltaTime * 0.5f;
                    yield return null;
                }
                break;
        }
        // Each call makes its own instance, so it goes once it has faded out.
        Destroy(expression.gameObject);
    }

    /// <summary>
    /// 角色四处张望
    /// </summary>
    /// <returns></returns>
    public IEnumerator LookArround(Character character)
    {
        // Example: with LookArroundTime 2 and LookArroudDeltaTime 0.5, time goes 0.5, 1, 1.5, 2,
        // which gives four direction changes over about 2 s.
        float time = 0;
        while (time < this.LookArroundTime)
        {
            character.ChangeAnotherDirection();

            time += this.LookArroudDeltaTime;
            yield return new WaitForSeconds(this.LookArroudDeltaTime);
        }

        // Whatever direction the last change left, the character ends facing down.
        character.ChangeDirection(MovemontDirection.MoveDown);
    }

    public IEnumerator CharacterJump()
    {
        Debug.LogError("Not Finish yet");

        yield return null;
    }
}
