/*
 * Runs play for a level-based puzzle. It reads one-finger swipes and moves every character the
 * same way, raises events when moves start and end, checks the stair win rule, and loads levels as
 * prefabs from Resources. Level progress is kept in PlayerPrefs under CurrentLevel. Levels played
 * in easy mode are written to a comma-separated save file. Rewarded ads from the ad SDK unlock
 * easy mode and MP recovery through a close callback set in Awake. Swipes and move events are
 * handled only while gameStat is Running, which GameBeggin and GameContinue set and TurnToMainMenu
 * clears.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    #region Parameters
    public static GameManager Instance;

    public int TotalLevel;
    [HideInInspector]
    public int CurrentLevel; //当前关卡 ---> 具体数字

    /// <summary>
    /// Screen position where the current touch began; every swipe is measured from here.
    /// </summary>
    protected Vector2 OriginVector;

    /// <summary>
    /// Minimum swipe length in screen pixels, along the longer axis, before a move is made.
    /// </summary>
    [SerializeField]
    protected float MaxDistanceDelta;

    /// <summary>
    /// Parent of the levels spawned by LoadGame(int) and LoadLevel. Awake finds it by name, so the
    /// scene needs an object named GameZone.
    /// </summary>
    protected GameObject gameZone;

    /// <summary>
    /// ResetGame clears both on every load and recall; while either is set, Update ignores swipes.
    /// </summary>
    protected bool isWin;
    protected bool isLose;

    [HideInInspector]
    private GameStat gameStat = GameStat.Stop;

    public delegate void OnStepRecall();
    /// <summary>
    /// Raised by ReCall once a step back is allowed.
    /// </summary>
    public event OnStepRecall OnStepRecallEvent;

    //记录在简单模式下的关卡
    public List<int> EasyLevelStat = new List<int>();

    private bool isBegginToMove; //是否已经开始划动手指

    //人物开始移动和停止移动的事件
    public delegate void CharacterMoving();
    public event CharacterMoving CharacterMoveStart;
    public event CharacterMoving CharacterMoveOver;
    /// <summary>
    /// Raised right after CharacterMoveOver in the same frame, so its handlers run after every
    /// CharacterMoveOver handler has returned.
    /// </summary>
    public event CharacterMoving CharacterMoveOverLate;

    private bool someCharacterWasMoving;

    public delegate void SkipDialogue();
    /// <summary>
    /// Raised by Skip, which hides the skip button only when someone is subscribed.
    /// </summary>
    public event SkipDialogue SkipDialogueEvent;

    //广告SDK的应用与场景标识
    private const string AppKey = "YOUR_TGSDK_APP_KEY";
    /// <summary>
    /// Scene ids passed to the ad SDK; the close callback compares against them to decide which
    /// reward to give.
    /// </summary>
    private const string EasyModeScene = "YOUR_EASYMODE_SCENE_ID";
    private const string RecoverScene = "YOUR_RECOVER_SCENE_ID";
    private const string ChapinScene = "YOUR_CHAPIN_SCENE_ID";
    #endregion

    #region 创造并初始化APP
    protected void Awake()
    {
        gameZone = GameObject.Find("GameZone");
        // Only the first GameManager to wake becomes Instance.
        if (Instance == null)
        {
            Instance = this;
        }

        //初始化广告SDK
        Together.TGSDK.Initialize(AppKey);
        // PreloadAd installs its own logging AdCloseCallback, so the reward callback below must be
        // assigned after it. Calling PreloadAd again later would put the logging one back.
        PreloadAd();

        //广告的代理
        Together.TGSDK.AdCloseCallback =
            delegate (string scene, string name, bool award)
            {
                // An easy-mode reward swaps the current level for its easy version, and a
                // RecoverScene reward refills MP. Any other scene gets no reward here.
                if (scene == EasyModeScene)
                {
                    if (award)
                    {
                        LoadEasyLevel();
                    }
                    else
                    {
                        Debug.Log("WatchAdsNotSucceed");
                    }
                }
                else if (scene == RecoverScene)
                {
                    if (award)
                    {
                        FindObjectOfType<MpBar>().RecoverMp();
                    }
                    else
                    {
                        Debug.Log("WatchAdsNotSucceed");
                    }
                }

            };
    }
    #endregion
    #region 游戏开始的动作
    /// <summary>
    /// 游戏开始的动作
    /// </summary>
    protected void Start()
    {
        // Calls the parameterless overload, which only reads the easy-mode save file and loads no
        // level.
        LoadGame();

        for (int i = 0; i < this.EasyLevelStat.Count; i++)
        {
            Debug.Log("i:" + i + "value:" + this.EasyLevelStat[i].ToString());
        }

    }
    #endregion

    #region 游戏中的操作
    /// <summary>
    /// 逻辑：手指滑动的起始点减去终点得到一个方向向量
    /// 判断向量到底是4个方向的那一个
    /// 角色向其移动
    /// </summary>
    protected void Update()
    {
        //手机版游戏中的操作
        if (this.gameStat.Equals(GameStat.Running) && Input.touchCount > 0 && !this.isWin && !this.isLose && !this.SomeCharacterIsMoving())
        {
            // Only touch index 0 is read. A touch that begins while characters move, or after a
            // win or loss, never records a Began here.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                this.OriginVector = Input.GetTouch(0).position;
                this.isBegginToMove = true;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Moved && this.isBegginToMove)
            {
                //x距离 > y距离  ----> 左右走
                if (Mathf.Abs(Input.GetTouch(0).position.x - this.OriginVector.x) > Mathf.Abs(Input.GetTouch(0).position.y - this.OriginVector.y))
                {
                    if (Input.GetTouch(0).position.x - this.OriginVector.x > 0)
                    {
                        if (Mathf.Abs(Input.GetTouch(0).position.x - this.OriginVector.x) > MaxDistanceDelta)
                        {
                            this.MoveCharacterToRight();
                            // Clearing the flag makes one swipe give one move; further Moved
                            // phases are ignored until the next Began.
                            this.isBegginToMove = false;
                        }
                    }
                    if (Input.GetTouch(0).position.x - this.OriginVector.x < 0)
                    {
                        if (Mathf.Abs(Input.GetTouch(0).position.x - this.OriginVector.x) > MaxDistanceDelta)
                        {
                            this.MoveCharacterToLeft();
                            this.isBegginToMove = false;
                        }
                    }
                }

                //y距离 > x距离 ---> 上下走
                else
                {
                    if (Input.GetTouch(0).position.y - this.OriginVector.y > 0)
                    {
                        if (Mathf.Abs(Input.GetTouch(0).position.y - this.OriginVector.y) > MaxDistanceDelta)
                        {
                            this.MoveCharacterToUp();
                            this.isBegginToMove = false;
                        }

                    }
                    if (Input.GetTouch(0).position.y - this.OriginVector.y < 0)
                    {
                        if (Mathf.Abs(Input.GetTouch(0).position.y - this.OriginVector.y) > MaxDistanceDelta)
                        {
                            this.MoveCharacterToDown();
                            this.isBegginToMove = false;
                        }
                    }
                }
            }
        }

        //监听人物是否开始移动和结束移动
        if (gameStat == GameStat.Running)
        {
            // someCharacterWasMoving keeps the previous frame's moving state, so start and end
            // events fire once per move rather than every frame.
            if (this.SomeCharacterIsMoving() && !this.someCharacterWasMoving)
            {
                SoundMannager.Instance.PlaySoundAudioByName("跳跃", 0.5f);
                if (this.CharacterMoveStart != null)
                {
                    this.CharacterMoveStart();
                }
                this.someCharacterWasMoving = !this.someCharacterWasMoving;
            }
            else if (!this.SomeCharacterIsMoving() && this.someCharacterWasMoving)
            {
                this.someCharacterWasMoving = !this.someCharacterWasMoving;
                // IsWin is called for its side effects as well: on a win it sets isWin and shows
                // the win UI, and neither move-over event is raised.
                if (!this.IsWin())
                {
                    //获得胜利之后会禁用梯子，因此不用判断结束，只发送开始
                    if (this.CharacterMoveOver != null)
                    {
                        this.CharacterMoveOver();
                    }
                    if (this.CharacterMoveOverLate != null)
                    {
                        this.CharacterMoveOverLate();
                    }
                }
            }
        }
    }
    #endregion
    #region 关于关卡
    /// <summary>
    /// Starts a level without the leave animation. It clears GameZone, spawns Levels/Level{level}
    /// and then runs the opening actions. The LevelDirector is looked up only after the old level
    /// was destroyed at once, so the old level's director cannot be found.
    /// </summary>
    public void LoadGame(int level)
    {
        this.CurrentLevel = level;
        this.LoadLevelOnStart(level);

        //游戏开始时，执行关卡开始对话
        LevelDirector levelDirector = FindObjectOfType<LevelDirector>();
        StartCoroutine(levelDirector.ActionBeggin());
    }

    /// <summary>
    /// 在加载新的关卡后，重置角色胜负状态
    /// </summary>
    protected void ResetGame()
    {
        this.isLose = false;
        this.isWin = false;
    }

    /// <summary>
    /// 加载下一关
    /// </summary>
    public void NextLevel()
    {
        // At the last level, where CurrentLevel equals TotalLevel, nothing happens. Example: with
        // saved progress 5, going from 3 to 4 leaves the save at 5, because the saved value only
        // rises.
        if (this.CurrentLevel < this.TotalLevel)
        {
            this.CurrentLevel++;            //加载下一关

            // LoadLevel runs as a coroutine, so the UI change and sound below start while the old
            // blocks are still leaving.
            StartCoroutine(LoadLevel(CurrentLevel));  //进行过度
            SoundMannager.Instance.PlayComfirmSound(); //播放按钮声音

            //UI模块加载下一关
            UIManager.Instance.NextLevel(CurrentLevel);

            //PlayerPrefs
            if (PlayerPrefs.GetInt("CurrentLevel") < CurrentLevel)
            {
                PlayerPrefs.SetInt("CurrentLevel", CurrentLevel);
            }
        }
    }

    /// <summary>
    /// 加载下一关的核心方法
    /// </summary>
    protected void LoadLevelOnStart(int level)
    {
        //清楚地图 --> 由于关卡添加和删除非常少，因此不必采用对象池
        if (gameZone.transform.childCount > 0)
        {
            // Children are destroyed from the last index down, because DestroyImmediate removes
            // each one at once and would shift the indices of a forward loop.
            for (int i = gameZone.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(gameZone.transform.GetChild(i).gameObject);
            }
        }

        //加载地图
        Object levelPrefab = Resources.Load("Levels/Level" + level.ToString());
        GameObject levelObject = Instantiate(levelPrefab) as GameObject;
        levelObject.transform.SetParent(gameZone.transform);
        levelObject.transform.localPosition = Vector3.zero;

        //角色
        this.ResetGame();
    }

    /// <summary>
    /// Same steps as LoadLevelOnStart, with the blocks' leave animation before clearing and the
    /// level's opening actions after. The yield waits for BlocksLeave to finish, so the old map
    /// stays until then.
    /// </summary>
    protected IEnumerator LoadLevel(int level)
    {
        //清空旧关卡
        Blocks blocks = FindObjectOfType<Blocks>();
        if (blocks != null)
        {
            Debug.Log("LoadLevelIsWorking");
            yield return StartCoroutine(blocks.BlocksLeave()); //检测格子是否存在再调用 BlocksLeave !!!! 否则会影响到优化
        }

        //清除地图 --> 由于关卡添加和删除非常少，因此不必采用对象池
        if (gameZone.transform.childCount > 0)
        {
            for (int i = gameZone.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(gameZone.transform.GetChild(i).gameObject);
            }
        }

        //加载下一关卡
        Object levelPrefab = Resources.Load("Levels/Level" + level.ToString());
        GameObject levelObject = Instantiate(levelPrefab) as GameObject;
        levelObject.transform.SetParent(gameZone.transform);
        levelObject.transform.localPosition = Vector3.zero;

        //角色
        this.ResetGame();

        //执行新关卡对话
        LevelDirector ld = FindObjectOfType<LevelDirector>();
        StartCoroutine(ld.ActionBeggin());
    }


    public void LastLevel()
    {
        // Without the saved key this only logs an error, even when CurrentLevel is above 1.
        if (PlayerPrefs.HasKey("CurrentLevel"))
        {
            // Steps back from the level being played, never below level 1. The level loaded
            // becomes CurrentLevel, and the saved progress, as in NextLevel, is never lowered.
            int currentLevel = this.CurrentLevel;
            if (currentLevel > 1)
            {
                this.CurrentLevel = currentLevel - 1;
                StartCoroutine(LoadLevel(currentLevel - 1));

                //保存关卡进度
                if (PlayerPrefs.GetInt("CurrentLevel") < currentLevel - 1)
                {
                    PlayerPrefs.SetInt("CurrentLevel", currentLevel - 1);
                }
            }
        }
        else
        {
            Debug.LogError("PlayerPrefs.HasKeyError");
        }
    }

    /// <summary>
    /// 生成胜负画面(在场的人物都停止移动时且可以触发)
    /// </summary>
    /// <returns></returns>
    protected bool IsWin()
    {
        // A stair counts only when its tile holds exactly one character and that one is the Hero.
        // Example: with two such stairs the count reaches 2 on the second pass and the level is
        // won. With no stairs the loop never runs and false is returned.
        int stairsWithHero = 0;
        foreach (Stairs s in Stairs.StairList)
        {
            if (s.PlaceOn.ContiansCharacter.Count == 1)  //观察触碰格子的是不是只有角色
            {
                if (s.PlaceOn.ContiansCharacter[0].characterType.Equals(CharacterType.Hero))  //观察角色是否是男主角
                {
                    stairsWithHero++;
                }
            }

            // Checked inside the loop, so a win can be found at the last stair at the earliest,
            // and the win UI is shown at most once per call.
            if (stairsWithHero == Stairs.StairList.Count)   //观察是不是已经有所有的阶梯数的格子都接触了男主角
            {
                this.isWin = true;
                UIManager.Instance.LevelWin();
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// 执行Lose逻辑
    /// </summary>
    public void Lose()
    {
        // isLose stays set, blocking swipes, until ResetGame runs on the next load, reset or
        // recall.
        this.isLose = true;
        UIManager.Instance.LevelLose();
    }
    #endregion

    #region 角色移动
    /// <summary>
    /// 是否有角色正在移动
    /// </summary>
    public bool SomeCharacterIsMoving()
    {
        // True if any registered character is mid-move. Update uses it both to block input and to
        // find where a move starts and stops.
        foreach (Character c in Character.CharacterList)
        {
            if (c.CharacterIsMoving)
            {
                return true;
            }
        }
        return false;
    }

    public void MoveCharacterToUp()
    {
        // Every character gets the same direction in one pass. The guard drops the call while any
        // of them is still moving, as in the other three move methods.
        if (!this.SomeCharacterIsMoving())
        {
            foreach (Character c in Character.CharacterList)
            {
                c.DoMove(MovemontDirection.MoveUp);
            }
        }
    }

    public void MoveCharacterToDown()
    {
        if (!this.SomeCharacterIsMoving())
        {
            foreach (Character c in Character.CharacterList)
            {
                c.DoMove(MovemontDirection.MoveDown);
            }
        }
    }

    public void MoveCharacterToLeft()
    {
        if (!this.SomeCharacterIsMoving())
        {
            foreach (Character c in Character.CharacterList)
            {
                c.DoMove(MovemontDirection.ToLeft);
            }
        }
    }

    public void MoveCharacterToRight()
    {
        if (!this.SomeCharacterIsMoving())
        {
            foreach (Character c in Character.CharacterList)
            {
                c.DoMove(MovemontDirection.ToRight);
            }
        }
    }
    #endregion

    #region 游戏状态
    public void GamePause()
    {
        // Only Running is checked in Update, so Pause and Stop both stop swipes and move events.
        this.gameStat = GameStat.Pause;
    }

    public void GameContinue()
    {
        this.gameStat = GameStat.Running;
    }

    public void GameBeggin()
    {
        this.gameStat = GameStat.Running;
    }

    /// <summary>
    /// 重新加载当前关卡
    /// </summary>
    public void ResetTheLevel()
    {
        // Works on the objects tagged OnlyLevel and TotlaLevel rather than GameZone. The tagged
        // level is replaced with Resources/Levels/OnlyLevels/OnlyLevel{CurrentLevel}, the
        // easy-mode text is hidden, and EasyLevelStat keeps its entries.
        DestroyImmediate(GameObject.FindGameObjectWithTag("OnlyLevel"));
        Object onlyLevel = Resources.Load("Levels/OnlyLevels/OnlyLevel" + this.CurrentLevel);
        GameObject levelObject = Instantiate(onlyLevel, GameObject.FindGameObjectWithTag("TotlaLevel").transform) as GameObject;
        levelObject.transform.localPosition = Vector3.zero;

        UIManager.Instance.ResetMpAndRecallTimes();
        UIManager.Instance.HideEasyModeText();
        this.ResetGame();
    }

    /// <summary>
    /// Appears in the component's context menu in the Inspector and sets saved progress back to
    /// level 1.
    /// </summary>
    [ContextMenu("SetLevelToOne")]
    private void SetLevelToOne()
    {
        PlayerPrefs.SetInt("CurrentLevel", 1);
    }
    #endregion

    #region 新主题 ---> 人物简单表达式
    public void TextExpression()
    {
        // Starts an exclamation mark over each character named RedHair; if there is none, nothing
        // happens.
        foreach (var t in Character.CharacterList)
        {
            if (t.CharacterName == "RedHair")
            {
                StartCoroutine(ExpressionAndAction.Instance.ShowExpression(ExpressionType.ExclamatoryMark, t.transform));
            }
        }
    }
    #endregion
    #region 新增加人物跳过对话功能
    public void Skip()
    {
        if (this.SkipDialogueEvent != null)
        {
            SkipDialogueEvent();

            //隐藏Skip按钮
            UIManager.Instance.HideSkipButton();
        }
    }
    #endregion
    #region 新增加回步功能
    /// <summary>
    /// 回步功能中判断当前关卡是否有回步次数，若有，则可以调用该方法
    /// </summary>
    public void ReCall()
    {
        //回步次数消耗的逻辑
        RecallTimes recallTimes = FindObjectOfType<RecallTimes>();
        MpBar mpbar = FindObjectOfType<MpBar>();
        // Recall runs first, and because of short-circuiting the MP test is reached only when it
        // returns true. The step back happens only when MP is also below its maximum.
        if (recallTimes.Recall(this.CurrentLevel) && mpbar.GetCurrentMp < mpbar.GetMaxMp)
        {
            this.OnStepRecallEvent();
            this.ResetGame();
        }
    }
    #endregion
    #region 关于简单模式
    /// <summary>
    /// 播放进入简单模式的广告
    /// </summary>
    public void ShowEasyLevelAds()
    {
        // On success the outcome arrives later through the AdCloseCallback set in Awake, which
        // loads the easy level only when award is true.
        if (Together.TGSDK.CouldShowAd(EasyModeScene))
        {
            Together.TGSDK.ShowAd(EasyModeScene);
        }
        else
        {
            UIManager.Instance.ShowRemainText("广告播放失败了，请稍后再试。");
        }
    }

    /// <summary>
    /// 播放恢复体力
    /// </summary>
    public void ShowRecoverAds()
    {
        if (Together.TGSDK.CouldShowAd(RecoverScene))
        {
            Together.TGSDK.ShowAd(RecoverScene);
        }
        else
        {
            UIManager.Instance.ShowRemainText("广告播放失败了，请稍后再试。");
        }
    }

    /// <summary>
    /// 播放 有章节 的广告 ---> 暂时没用
    /// </summary>
    public void ShowChapinAds()
    {
        if (Together.TGSDK.CouldShowAd(ChapinScene))
        {
            // The close callback has no branch for this scene, so closing it gives nothing.
            Together.TGSDK.ShowAd(ChapinScene);
        }
        else
        {
            Debug.Log("AdsNotReady");
        }
    }

    /// <summary>
    /// 预加载一次所有广告
    /// </summary>
    public void PreloadAd()
    {
        Together.TGSDK.PreloadAdSuccessCallback =
        delegate (string msg)
        {
            Debug.Log("PreloadAdSuccessCallback : " + msg);
        };

        Together.TGSDK.PreloadAdFailedCallback =
        delegate (string msg)
        {
            Debug.Log("PreloadAdFailedCallback : " + msg);
        };

        Together.TGSDK.InterstitialLoadedCallback =
        delegate (string msg)
        {
            Debug.Log("InterstitialLoadedCallback : " + msg);
        };

        Together.TGSDK.InterstitialVideoLoadedCallback =
        delegate (string msg)
        {
            Debug.Log("InterstitialVideoLoadedCallback : " + msg);
        };

        Together.TGSDK.AwardVideoLoadedCallback =
        delegate (string msg)
        {
            Debug.Log("AwardVideoLoadedCallback : " + msg);
        };

        Together.TGSDK.AdShowSuccessCallback =
        delegate (string scene, string msg)
        {
            Debug.Log("AdShow : " + scene + " SuccessCallback : " + msg);
        };

        Together.TGSDK.AdShowFailedCallback =
        delegate (string scene, string msg, string err)
        {
            Debug.Log("AdShow : " + scene + " FailedCallback : " + msg + ", " + err);
        };

        Together.TGSDK.AdCloseCallback =
        delegate (string scene, string msg, bool award)
        {
            Debug.Log("AdClose : " + scene + " Callback : " + msg + " Award : " + award);
        };

        Together.TGSDK.AdClickCallback =
        delegate (string scene, string msg)
        {
            Debug.Log("AdClick : " + scene + " Callback : " + msg);
        };

        // The callbacks above only log, so load success or failure shows up only in the log.
        Together.TGSDK.PreloadAd();
    }

    /// <summary>
    /// Replaces the tagged level with Resources/Levels/EasyLevels/EasyLevel{CurrentLevel} under
    /// TotlaLevel. It then resets MP and step-backs and shows the easy-mode text.
    /// </summary>
    public void LoadEasyLevel()
    {
        //清除旧关卡
        DestroyImmediate(GameObject.FindGameObjectWithTag("OnlyLevel"));

        //加载简单模式下的本关卡
        Object easyLevel = Resources.Load("Levels/EasyLevels/EasyLevel" + this.CurrentLevel);
        GameObject levelObject = Instantiate(easyLevel, GameObject.FindGameObjectWithTag("TotlaLevel").transform) as GameObject;
        levelObject.transform.localPosition = Vector3.zero;

        //Reset回步次数和Mp值，并显示简单模式的Text
        UIManager.Instance.ResetMpAndRecallTimes();
        UIManager.Instance.ShowEasyModeText();

        //角色
        this.ResetGame();

        // Contains keeps each level once, and the file is rewritten only when the list grows.
        if (!this.EasyLevelStat.Contains(this.CurrentLevel))
        {
            this.EasyLevelStat.Add(this.CurrentLevel);

            //保存关卡信息
            this.SaveGame();
        }
    }
    #endregion
    #region 存档系统
    /// <summary>
    /// 判断是否第一次打开游戏
    /// </summary>
    /// <returns></returns>
    protected bool OpenGameForTheFirstTime()
    {
        // Returns true only the first time it is called on a device, because the key is written
        // before returning. Every later call, even in the same session, returns false.
        if (!PlayerPrefs.HasKey("GamePlayForTheFirstTime"))
        {
            PlayerPrefs.SetInt("GamePlayForTheFirstTime", 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 保存游戏
    /// </summary>
    private void SaveGame()
    {
        Save save = this.CreatSaveObject();

        List<string> values = new List<string>();
        foreach (int v in save.EasyLevelStat)
        {
            values.Add(v.ToString());
        }

        // Example: EasyLevelStat [3, 7] is written as the text 3,7, and the whole file is replaced
        // each time.
        File.WriteAllText(Application.persistentDataPath + "/gamesave.save", string.Join(",", values.ToArray())); //保存到文件
    }

    /// <summary>
    /// 加载游戏
    /// </summary>
    private void LoadGame()
    {

        // Cleared first, so a missing file leaves the list empty.
        this.EasyLevelStat.Clear();
        
        if (File.Exists(Application.persistentDataPath + "/gamesave.save"))  //保存的文件夹在那里？
        {
            // Entries that are not integers are skipped. An empty file splits into one empty
            // string, which fails TryParse and adds nothing.
            string[] values = File.ReadAllText(Application.persistentDataPath + "/gamesave.save").Split(',');

            //在这里初始化人物没通关的关卡列表
            this.EasyLevelStat.Clear();
            
            foreach (string s in values)
            {
                int v;
                if (int.TryParse(s, out v))
                {
                    this.EasyLevelStat.Add(v);
                }
            }
        }
        else
        {
            Debug.Log("No game saved!");
        }
    }

    private Save CreatSaveObject()
    {
        Save save = new Save();
        
        // The Save list is emptied, then filled with each level number of EasyLevelStat in order.
        save.EasyLevelStat.Clear();
        
        foreach (int v in this.EasyLevelStat)
        {
            save.EasyLevelStat.Add(v);
        }
        return save;
    }
    #endregion

    #region 主题3 - UI逻辑
    public void TurnToMainMenu()
    {
        //进入黑色幕布
        StartMenuManager.Instance.ShowBlackCurtain();

        //停止游戏的逻辑
        this.gameStat = GameStat.Stop;
        // Stop is set before the delay, so swipes are ignored while the curtain covers the screen.
        StartCoroutine(DoTurnToMainMenu());

        //隐藏EasyModeText
        UIManager.Instance.HideEasyModeText();

        //播放菜单音乐
        SoundMannager.Instance.PlayMusicByName("等待界面");
    }

    private IEnumerator DoTurnToMainMenu()
    {
        // The one-second wait runs behind the curtain before the level UI is hidden and the menu
        // is shown.
        yield return new WaitForSeconds(1);
        //初始化菜单UI
        UIManager.Instance.HideAllLevelUI();
        
        //初始化主菜单界面
        StartMenuManager.Instance.TurnToMenu();
    }

    //退出游戏
    public void Quit()
    {
        Application.Quit();
    }
    #endregion

    public void Text()
    {
        // Loads the easy version of the current level directly, with no ad shown.
        this.LoadEasyLevel();
    }
}

/// <summary>
/// GameManager tests only for Running, so Stop and Pause act the same there.
/// </summary>
public enum GameStat
{
    Stop,
    Running,
    Pause
}
