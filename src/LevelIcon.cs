/*
 * Drives one level icon on a level-selection path. SetLevelIcon fills in the number, optionally
 * adds a dialogue badge, shrinks the center to nothing, hides the connecting line on every type
 * but Start, and turns the click collider off. ShowIconAnimation then grows the center past its
 * rest size and settles it at 1.2, fading the line in while it grows, and SetColActive turns the
 * collider back on. MatchLevelIcon chains icons together, and every enabled icon sits in a static
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡图标
/// </summary>
public class LevelIcon : MonoBehaviour
{
    [HideInInspector] public int Level;
    [SerializeField] private TextMesh levelText;

    public GameObject IconPos1;
    public LevelIconType levelIconType;

    public static List<LevelIcon> LevelIconList = new List<LevelIcon>();

    public GameObject DialogueIcon;

    public GameObject HeadPos;
    public GameObject TailPos;
    public GameObject Line;
    public GameObject Center;
    private CircleCollider2D col;




    /// <summary>
    /// Shifts New so its TailPos lands on Current's HeadPos. For a tail at (3, 0) and a head at (5,
    /// 1), New moves by (2, 1).
    /// </summary>
    public static void MatchLevelIcon(LevelIcon Current, LevelIcon New)
    {
        New.transform.position -= New.TailPos.transform.position - Current.HeadPos.transform.position;
    }

    private void Awake() {
        // The collider sits on Center, the object that gets scaled, so it grows and shrinks with
        // the icon.
        col = Center.GetComponent<CircleCollider2D>();
    }

    private void OnEnable() {
        // An icon already in the list is reported rather than added twice.
        if (LevelIconList.Contains(this)) {
            Debug.LogError("somethingWrong");
        } else {
            LevelIconList.Add(this);
        }
    }

    /// <summary>
    /// 设置关卡图标
    /// </summary>
    public void SetLevelIcon(int level, bool isDialogue)
    {
        Level = level;// 设置关卡
        levelText.text = level.ToString();

        if (isDialogue)
        {// 图标1是否设置为包含对话气泡
            Instantiate(DialogueIcon, IconPos1.transform);
        }
        
        Center.transform.localScale = Vector3.zero;

        if(levelIconType.Equals(LevelIconType.Start)) {} else {
            Line.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0); 
        }
        
        col.enabled = false;
    }

    public IEnumerator ShowIconAnimation() {
        if(levelIconType.Equals(LevelIconType.Start)) {
            // At 2 per second per axis, a center starting from zero passes the magnitude of (1.5,
            // 1.5, 1.5) after about 0.75 seconds. The next loop eases it down at 1 per second
            // until it equals 1.2 exactly, which MoveTowards reaches by returning the target once
            // it is within one step.
            while(Center.transform.localScale.magnitude < new Vector3(1.5f, 1.5f, 1.5f).magnitude) {
                    Center.transform.localScale += Vector3.one * Time.deltaTime * 2;
                    yield return null;
            }
            while(!Center.transform.localScale.Equals( new Vector3 (1.2f, 1.2f, 1.2f) )) {
                Center.transform.localScale = Vector3.MoveTowards(Center.transform.localScale,
                                                                     new Vector3(1.2f, 1.2f, 1.2f),
                                                                   Time.deltaTime);
                yield return null;
            }   
        }

        else {
            while(Center.transform.localScale.magnitude < new Vector3(1.5f, 1.5f, 1.5f).magnitude) {
                Center.transform.localScale += Vector3.one * Time.deltaTime * 2;
                
                if(Line.GetComponent<SpriteRenderer>().color.a <= 1) {
                    Color color = Line.GetComponent<SpriteRenderer>().color;
                    color.a += Time.deltaTime;
                    Line.GetComponent<SpriteRenderer>().color = color;
                }
                
                yield return null;
            }
            while(!Center.transform.localScale.Equals( new Vector3 (1.2f, 1.2f, 1.2f) )) {
                Center.transform.localScale = Vector3.MoveTowards(Center.transform.localScale,
                                                                     new Vector3(1.2f, 1.2f, 1.2f),
                                                                   Time.deltaTime);
                yield return null;
            }
        }

    }

    public void SetColActive(bool isActive) {
        col.enabled = isActive;
    }

    private void OnDisable() {
        LevelIconList.Remove(this);
    }



}

public enum LevelIconType
{
    Start,
    Left,
    Right
}
