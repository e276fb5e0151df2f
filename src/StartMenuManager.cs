/*
 * Runs the level menu on the start screen. Tapping the start button fires StartButtonClickEvent;
 * Towers later calls ShowLevelIcon, which stacks one icon per unlocked level, turns their
 * colliders on and, if the stack is tall, scrolls to the newest level and sets MenuIsReady. After
 * that a vertical drag moves the tower, damped past either end and pulled back at 20 units per
 * second once released, and a touch that starts and ends on a level icon loads that level.
 * TurnToMenu rebuilds the icons on return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyTool;

public class StartMenuManager : MonoBehaviour
{
    public static StartMenuManager Instance;
    //菜单
    [SerializeField]
    private GameObject MenuObject;
    [SerializeField]
    private Transform StartButton;
    [SerializeField]
    private GameObject LevelIconStart;
    [SerializeField]
    private GameObject LevelIconLeft;
    [SerializeField]
    private GameObject LevelIconRight;
    [SerializeField]
    private Transform LevelStartPos;
    [SerializeField]
    private GameObject tower;
    [SerializeField]
    private GameObject BlackCurtain;
    [SerializeField]
    private GameObject Canvas;
    [SerializeField]
    private GameObject GameZone;
    [SerializeField]
    private GameObject MenuCursur;
    /// <summary>
    /// Gates dragging and the end-of-range checks in Update; it is set only when the top icon is
    /// still above y 2 after the icons are built, and cleared one second after a level starts
    /// loading.
    /// </summary>
    private bool MenuIsReady;
    //当前关卡图标
    private LevelIcon current;
    //开始界面的图标
    private LevelIcon startIcon;


    public delegate void StartButtonIsClicked();
    /// <summary>
    /// Invoked directly in Update, so it needs at least one subscriber, such as TitleAndButton or
    /// Towers, before the start button is touched.
    /// </summary>
    public event StartButtonIsClicked StartButtonClickEvent;

    /// <summary>
    /// World position of the pointer at the previous sample; each drag frame moves the tower by the
    /// vertical change since then.
    /// </summary>
    private Vector2 BasMousePos;

    private Vector3 startIconOriginPos;

    private bool isBeyondLimit;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    private void OnEnable()
    {
        MenuIsReady = false;
        isBeyondLimit = false;
        startIconOriginPos = LevelStartPos.transform.position;
        beyondLimitTime = 0;
        isTouchOnLevelIcon = false;
        OnlyClickOnce = true;
    }

    /// <summary>
    /// Seconds spent dragging past the range; it grows the damping divisor and is cleared once the
    /// tower is back inside.
    /// </summary>
    private float beyondLimitTime;

    /// <summary>
    /// Lets the start button fire only once per enable of this component.
    /// </summary>
    private bool OnlyClickOnce;

    private bool isTouchOnLevelIcon;

    void Update()
    {
        if (Input.touchCount > 0)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Each touch starts unmarked, so an earlier press on an icon cannot open a level
                // for a later touch that only ends on one.
                isTouchOnLevelIcon = false;
                if (MyTool.RayCaster.CheckClickCollider() != null)
                {
                    //点中开始的game兴奋
                    if (MyTool.RayCaster.CheckClickCollider().gameObject.name == "开始按钮")
                    {
                        if (OnlyClickOnce)
                        {
                            StartButtonClickEvent();
                            SoundMannager.Instance.PlayMusicByName("等待界面");
                            SoundMannager.Instance.PlayComfirmSound();

                            UIManager.Instance.CloseCredits();
                            OnlyClickOnce = false;
                        }

                    }//点中关卡图标兴奋
                    else if (MyTool.RayCaster.CheckClickCollider().gameObject.name == "关卡符号")
                    {
                        isTouchOnLevelIcon = true;
                    }
                }

                if (MenuIsReady)
                {
                    BasMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                }
            }

            if (MenuIsReady)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (isBeyondLimit == false)
                    {
                        //注意位置换算
                        Vector2 tempNewMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        var MoveVector = tempNewMousePos - BasMousePos;
                        
                        BasMousePos = tempNewMousePos;

                        tower.transform.position += new Vector3(0, MoveVector.y, 0);
                    }
                    else
                    {
                        Vector2 tempNewMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        var MoveVector = tempNewMousePos - BasMousePos;

                        BasMousePos = tempNewMousePos;

                        beyondLimitTime += Time.deltaTime;

                        // Past an end the drag is divided by 1 + beyondLimitTime * 1000; after
                        // 0.01 s beyond, that is 11, so a 1-unit drag moves the tower about 0.09
                        // units.
                        tower.transform.position += new Vector3(0, (MoveVector.y / (1 + beyondLimitTime * 1000)), 0);
                    }

                }
            }
            //松开的时候,直接进入游戏
            if(Input.GetTouch(0).phase== TouchPhase.Ended)
            {
                // The level comes from the icon under the finger at release, which may not be the
                // icon that was pressed.
                if (isTouchOnLevelIcon)
                {
                    if(MyTool.RayCaster.CheckClickCollider() != null)
                    {
                        if (MyTool.RayCaster.CheckClickCollider().gameObject.name == "关卡符号")
                        {

                            SoundMannager.Instance.PlayComfirmSound();

                            LoadGame(MyTool.RayCaster.CheckClickCollider().GetComponentInParent<LevelIcon>().Level);
                        }
                    }
                }
            }
        }

        if (MenuIsReady)
        {
            //检查是否超过终止距离
            if (!CheckLevelIconPos())
            {
                isBeyondLimit = true;
            }
            else
            {
                // The damping starts again only once the tower is back within its ends.
                beyondLimitTime = 0;
                isBeyondLimit = false;
            }
            //移回触底
            if (Input.touchCount == 0 && isBeyondLimit)
            {
                // Each pull runs at 20 units per second: the first lifts the tower until the
                // newest level icon reaches y 2, the second lowers it until the start icon is back
                // at its original height.
                if (current.transform.position.y < 2)
                {
                    tower.transform.position += Vector3.up * Time.deltaTime * 20;
                }
                if (startIcon.transform.position.y > startIconOriginPos.y)
                {
                    tower.transform.position -= Vector3.up * Time.deltaTime * 20;
                }
            }
        }

    }

    //是否移动过远,并且关卡超过一关
    private bool CheckLevelIconPos()
    {
        // Returns true only when the newest level's icon (current) is at or above y 2 and the
        // start icon is not above the position saved in OnEnable.
        if (current.transform.position.y < 2f)//最上面的关卡
        {
            return false;
        }
        if (startIcon.transform.position.y > startIconOriginPos.y)//最下面的关卡
        {
            return false;
        }
        return true;
    }

    public void ShowLevelIcon()
    {
        StartCoroutine(DoShowLevelIcon());
    }

    IEnumerator DoShowLevelIcon()
    {
        // Defaults to 1, so a new player still gets the start icon; each pass of the loop adds one
        // icon 0.1 seconds after the last.
        int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);


        //控制炮塔左右方向
        bool isToRight = true;
        LevelIcon now = null;

        for (int i = 0; i < currentLevel; i++)
        {
            if (i == 0)
            {
                GameObject go = Instantiate(LevelIconStart, LevelStartPos);
                current = go.GetComponent<LevelIcon>();
                startIcon = current;
                current.SetLevelIcon(i + 1, false);
                StartCoroutine(current.ShowIconAnimation());

            }
            else if (i == 1)
            {
                GameObject go = Instantiate(LevelIconRight, LevelStartPos);
                now = go.GetComponent<LevelIcon>();
                LevelIcon.MatchLevelIcon(current, now);
                current = now;
                current.SetLevelIcon(i + 1, false);
                now = null;
                StartCoroutine(current.ShowIconAnimation());

            }
            else
            {
                // The side flips at i = 4, 7, 10 and so on, so levels 2 to 4 use the right prefab,
                // 5 to 7 the left and 8 to 10 the right again.
                if ((i - 1) % 3 == 0)
                {
                    isToRight = !isToRight;
                }
                if (isToRight)
                {
                    GameObject go = Instantiate(LevelIconRight, LevelStartPos);
                    now = go.GetComponent<LevelIcon>();
                    LevelIcon.MatchLevelIcon(current, now);
                    current = now;
                    current.SetLevelIcon(i + 1, false);
                    now = null;
                    StartCoroutine(current.ShowIconAnimation());
                }
                else if (isToRight == false)
                {
                    GameObject go = Instantiate(LevelIconLeft, LevelStartPos);
                    now = go.GetComponent<LevelIcon>();
                    LevelIcon.MatchLevelIcon(current, now);
                    current = now;
                    current.SetLevelIcon(i + 1, false);
                    now = null;
                    StartCoroutine(current.ShowIconAnimation());
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        // After the loop, current holds the last icon built, so the cursor goes under the highest
        // unlocked level.
        Instantiate(MenuCursur, current.IconPos1.transform);
        // Colliders are turned on only after every icon exists, for all entries of
        // LevelIcon.LevelIconList.
        SetLevelIconCol();
        // If the stack ends at or below y 2, MenuIsReady stays false: there is no dragging and no
        // range check, though tapping icons still loads levels.
        if (current.transform.position.y > 2f)
        {
            MenuIsReady = true;
            yield return StartCoroutine(MoveToTopLevel());
        }
    }

    void SetLevelIconCol()
    {
        foreach (var i in LevelIcon.LevelIconList)
        {
            i.SetColActive(true);
        }
    }

    IEnumerator MoveToTopLevel()
    {
        //下降一格
        while (current.transform.position.y > 2.1)
        {
            tower.transform.Translate(Vector3.down * 1);
            yield return null;
        }
    }

    void LoadGame(int level)
    {
        // The menu is hidden and MenuIsReady cleared one second later, while the curtain and
        // GameManager.LoadGame start in this same frame.
        StartCoroutine(SetActiveFalse());
        ShowBlackCurtain();
        GameManager.Instance.LoadGame(level);
    }

    public void ShowBlackCurtain()
    {
        Instantiate(BlackCurtain, Canvas.transform);
    }
    public void TurnToMenu()
    {
        MenuObject.gameObject.SetActive(true);
        if (LevelStartPos.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // stable while this loop walks them.
            for (int i = 0; i < LevelStartPos.childCount; i++)
            {
                Destroy(LevelStartPos.GetChild(i).gameObject);
            }
        }
        ShowLevelIcon();
    }

    IEnumerator SetActiveFalse()
    {
        yield return new WaitForSeconds(1);
        MenuIsReady = false;
        MenuObject.gameObject.SetActive(false);
    }

}
