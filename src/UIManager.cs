/*
 * Drives the in-level HUD and overlay panels by starting UIAnimation fade coroutines on serialized
 * elements and toggling panels, while reading the current level and pause state from GameManager.
 * Other scripts reach it through the static Instance that Awake sets. LevelStart fades the HUD in
 * and fills the level title texts. Mid-level interruptions pair HideAllLevelUIOnMidGame with
 * ShowLevelUiOnMidGame, which share a set of saved visibility flags. LevelWin opens the win panel,
 * fades the HUD out and restores MP and recall counts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first UIManager to wake; a later instance leaves it unchanged.
    /// </summary>
    public static UIManager Instance;
    //UI Component
    [SerializeField] private GameObject Canvas;
    [SerializeField] private GameObject ButtonCanvas;
    [SerializeField] private GameObject LevelUICanvas; //情景UI
    [SerializeField] private GameObject SettingPanel;//设置面板
    [SerializeField] private Button ResetButton;
    [SerializeField] private Button RecallButton;
    [SerializeField] private GameObject WinPanel;
    [SerializeField] private Text[]  LevelText;
    [SerializeField] private MpBar mpbar;
    [SerializeField] private Button SettingButton;
    [SerializeField] private GameObject LosePanel;
    [SerializeField] private Button SkipButton;
    /// <summary>
    /// Indexed by level minus one, so entry 0 names level 1, and the list needs as many entries as
    /// the highest level passed to LevelStart or NextLevel.
    /// </summary>
    public List<string> LevelNameList;
    [SerializeField] private HintPanel HintPanel;
    [SerializeField] private GameObject HintButton;
    [SerializeField] private GameObject MpRecover;
    [SerializeField] private Text RemaindText;
    [SerializeField] private GameObject Level1tips;
    [SerializeField] private GameObject Level9tips;
    [SerializeField] private GameObject Credits;
    [SerializeField] private GameObject EasyModeText;
    
    /// <summary>
    /// Visibility snapshot written by HideAllLevelUIOnMidGame and read by ShowLevelUiOnMidGame; all
    /// start false, so restoring without a prior snapshot fades nothing in.
    /// </summary>
    private bool recallButtonactiveSelf ;
    private bool ResetButtonactiveSelf;
    private bool mpbaractiveSelf;
    private bool SettingButtonactiveSelf;
    private bool TextsActiveself ;
    private bool HintButtonActiveSelf;
    private bool EasyModeTextactiveSelf;
    private void Awake() 
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Fades out each HUD element that is currently active and removes the level tip overlay. The
    /// whole LevelText array is treated as one unit using its first entry's state, so an empty
    /// array throws.
    /// </summary>
    public void HideAllLevelUI() //进入新关卡隐藏UI
    {
        if (RecallButton.gameObject.activeSelf)
        {
            StartCoroutine(RecallButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (ResetButton.gameObject.activeSelf)
        {
            StartCoroutine(ResetButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (mpbar.gameObject.activeSelf)
        {
            StartCoroutine(mpbar.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (SettingButton.gameObject.activeSelf)
        {
            StartCoroutine(SettingButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (LevelText[0].gameObject.activeSelf)
        {
            foreach (var t in LevelText)
            {
                StartCoroutine(t.GetComponent<UIAnimation>().FadeOut(1f));
            }
        }

        if (HintButton.activeSelf)
        {
            StartCoroutine(HintButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        // FindGameObjectWithTag returns a single active object, so one tagged tip is destroyed per
        // call.
        var tips = GameObject.FindGameObjectWithTag("LevelTips");
        if (tips != null)
        {
            Destroy(tips);
        }

        if (EasyModeText.activeSelf)
        {
            StartCoroutine(EasyModeText.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    /// <summary>
    /// Runs the same fades as HideAllLevelUI, but first records which elements were visible, and it
    /// leaves the level tips in place.
    /// </summary>
    public void HideAllLevelUIOnMidGame() //游戏中UI需交互 难以获取状态
    {
        // The snapshot is taken before any fade coroutine is started.
        recallButtonactiveSelf = RecallButton.gameObject.activeSelf;
        ResetButtonactiveSelf = ResetButton.gameObject.activeSelf;
        mpbaractiveSelf = mpbar.gameObject.activeSelf;
        SettingButtonactiveSelf = SettingButton.gameObject.activeSelf;
        TextsActiveself = LevelText[0].gameObject.activeSelf;
        HintButtonActiveSelf = HintButton.activeSelf;
        EasyModeTextactiveSelf = EasyModeText.activeSelf;
        
        if (RecallButton.gameObject.activeSelf)
        {
            StartCoroutine(RecallButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (ResetButton.gameObject.activeSelf)
        {
            StartCoroutine(ResetButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (mpbar.gameObject.activeSelf)
        {
            StartCoroutine(mpbar.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (SettingButton.gameObject.activeSelf)
        {
            StartCoroutine(SettingButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        if (LevelText[0].gameObject.activeSelf)
        {
            foreach (var t in LevelText)
            {
                StartCoroutine(t.GetComponent<UIAnimation>().FadeOut(1f));
            }
        }

        if (HintButton.activeSelf)
        {
            StartCoroutine(HintButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
        
        if (EasyModeText.activeSelf)
        {
            StartCoroutine(EasyModeText.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    /// <summary>
    /// Fades back in exactly the elements recorded by the last HideAllLevelUIOnMidGame call.
    /// </summary>
    public void ShowLevelUiOnMidGame()
    {
        if (recallButtonactiveSelf)
        {
            StartCoroutine(RecallButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (ResetButtonactiveSelf)
        {
            StartCoroutine(ResetButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (mpbaractiveSelf)
        {
            StartCoroutine(mpbar.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (SettingButtonactiveSelf)
        {
            StartCoroutine(SettingButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (TextsActiveself)
        {
            foreach (var t in LevelText)
            {
                StartCoroutine(t.GetComponent<UIAnimation>().FadeIn(1f));
            }
        }

        // The hint button is restored only from level 4 on, matching the rule in LevelStart.
        if (HintButtonActiveSelf && GameManager.Instance.CurrentLevel >= 4)
        {
            StartCoroutine(HintButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (EasyModeTextactiveSelf)
        {
            StartCoroutine(EasyModeText.GetComponent<UIAnimation>().FadeIn(1f));
        }
    }

    /// <summary>
    /// These show and hide helpers check activeSelf first, so a fade only starts when the element
    /// is not already in the target state.
    /// </summary>
    public void HideRecallButton()
    {
        if (RecallButton.gameObject.activeSelf)
        {
            StartCoroutine(RecallButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    public void HideReSetButton()
    {
        if (ResetButton.gameObject.activeSelf)
        {
            StartCoroutine(ResetButton.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    public void ShowRecallButton()
    {
        if (!RecallButton.gameObject.activeSelf)
        {
            StartCoroutine(RecallButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
    }

    public void ShowResetButton()
    {
        if (!ResetButton.gameObject.activeSelf)
        {
            StartCoroutine(ResetButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
    }

    public void ShowAllButton()
    {
        ButtonCanvas.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opening the settings also pauses the game through GameManager.
    /// </summary>
    public void OpenSettingPanel()
    {
        SettingPanel.SetActive(true);
        GameManager.Instance.GamePause();
    }

    public void CloseSettingPanel()
    {
        SettingPanel.SetActive(false);
    }
    
    /// <summary>
    /// Sets up the HUD for a new 1-based level. For level 3, the LevelTitle text becomes "Level3"
    /// and the LevelText text becomes LevelNameList[2]. Texts are only rewritten while they are
    /// hidden, so a call with the texts already visible leaves them unchanged.
    /// </summary>
    public void LevelStart(int level)
    {
        if (!LevelUICanvas.activeSelf)
        {
            LevelUICanvas.SetActive(true);
        }
        if (!mpbar.gameObject.activeSelf)
        {
            StartCoroutine(mpbar.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (!SettingButton.gameObject.activeSelf)
        {
            StartCoroutine(SettingButton.GetComponent<UIAnimation>().FadeIn(1f));
        }
        if (!LevelText[0].gameObject.activeSelf)
        {
            foreach (var t in LevelText)
            {
                StartCoroutine(t.GetComponent<UIAnimation>().FadeIn(1f));
                
                // Entries are told apart by tag: LevelTitle gets the number and LevelText gets the
                // name, set on both the text and its child text.
                if (t.tag == "LevelTitle")
                {
                    t.text = "Level" + level.ToString();
                    t.GetComponentInChildren<Text>().text = "Level"+level.ToString();
                }

                if (t.tag == "LevelText")
                {
                    t.text = LevelNameList[level-1];
                    t.GetComponentInChildren<Text>().text = LevelNameList[level-1];
                }
            }
        }
        // Hint visibility and the tip prefabs depend on GameManager.CurrentLevel, not on the level
        // argument.
        if (!HintButton.gameObject.activeSelf && GameManager.Instance.CurrentLevel >= 4)
        {
            StartCoroutine(HintButton.GetComponent<UIAnimation>().FadeIn(1f));
        }

        // Levels 1 and 9 get an extra tip prefab instantiated under Canvas each time this runs.
        if (GameManager.Instance.CurrentLevel==1)
        {
           Instantiate(Level1tips, Canvas.transform);
        }

        if (GameManager.Instance.CurrentLevel==9)
        {
            Instantiate(Level9tips, Canvas.transform);
        }
    }

    /// <summary>
    /// Updates only the title and name texts for the given 1-based level, with no fades and no
    /// change to child texts.
    /// </summary>
    public void NextLevel(int level)
    {
        foreach (var t in LevelText)
        {
                
            if (t.tag == "LevelTitle")
            {
                t.text = "Level" + level.ToString();
            }

            if (t.tag == "LevelText")
            {
                t.text = LevelNameList[level-1];
            }
        }
    }

    /// <summary>
    /// Loads the level settings XML from a path relative to the working directory on every call;
    /// with XmlResolver null, external resources referenced by the document are not resolved.
    /// </summary>
    XmlDocument ReadLevelSettingXml()
    {
       XmlDocument xmlDoc = new XmlDocument();
       xmlDoc.XmlResolver = null;

       xmlDoc.Load(@"Assets/Resources/XML/LevelSetting");
       
       return xmlDoc;
    }

    /// <summary>
    /// Scans every Level element and parses its LevelNo attribute with int.Parse, which throws on a
    /// missing or non-numeric value. It returns the text of the first match's LevelName child; with
    /// no match it logs an error and returns an empty string.
    /// </summary>
    string GetLevelName(int level)
    {
      var xmlDoc=   ReadLevelSettingXml();
      var xmlNodeLists =  xmlDoc.SelectNodes("//Level");
        foreach (XmlNode levelListItem in xmlNodeLists)
        {
            XmlElement levelItem = (XmlElement)levelListItem;
            int levelNo = int.Parse(levelItem.GetAttribute("LevelNo"));
            if (levelNo ==level )
            {
                return levelListItem.SelectSingleNode("LevelName").InnerText;
            }
        }
      Debug.LogError("GetLevelNameWrong");
      return string.Empty;
    }

    /// <summary>
    /// A loss only shows the floating low-MP message; no panel opens and the HUD stays.
    /// </summary>
    public void LevelLose()
    {
        ShowRemainText("MP不足啦！");
    }

    /// <summary>
    /// The win panel is activated before the HUD fades out; then MP and recall counts are restored,
    /// the music stops and the win sound plays by name.
    /// </summary>
    public void LevelWin()
    {
        WinPanel.gameObject.SetActive(true);
        HideAllLevelUI();
        ResetMpAndRecallTimes();
        SoundMannager.Instance.StopMusic();
        SoundMannager.Instance.PlaySoundAudioByName("游戏胜利");
    }

    /// <summary>
    /// The RecallTimes lookup tolerates its absence, but the MP bar is always refilled.
    /// </summary>
    public void ResetMpAndRecallTimes()
    {
        var recallTimes = FindObjectOfType<RecallTimes>();
        if (recallTimes!=null)
        {
            recallTimes.OnLoadLevel();
        }
        mpbar.RecoverMp();
    }

    /// <summary>
    /// The skip button fades in half the time of the other elements, 0.5 seconds.
    /// </summary>
    public void ShowSkipButton()
    {
        if (!SkipButton.gameObject.activeSelf)
        {
            StartCoroutine(SkipButton.GetComponent<UIAnimation>().FadeIn(0.5f));
        }
        
    }

    public void HideSkipButton()
    {
         if (SkipButton.gameObject.activeSelf)
        {
            StartCoroutine(SkipButton.GetComponent<UIAnimation>().FadeOut(0.5f));
        }
    }

    /// <summary>
    /// Pauses first, then passes true to SetPanel when the current level is listed in
    /// EasyLevelStat, and false otherwise.
    /// </summary>
    public void OpenHintPanel()
    {
        GameManager.Instance.GamePause();
        if (GameManager.Instance.EasyLevelStat.Contains(GameManager.Instance.CurrentLevel))
        {
            HintPanel.SetPanel(true);
        }
        else
        {
            HintPanel.SetPanel(false);
        }
    }

    public void ShowMpRecover()
    {
        if (!MpRecover.activeSelf)
        {
            StartCoroutine(MpRecover.GetComponent<UIAnimation>().FadeIn(1f));
        }
    }

    public void HideMpRecover()
    {
        if (MpRecover.activeSelf)
        {
            StartCoroutine(MpRecover.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    /// <summary>
    /// Each call instantiates a fresh copy of the text prefab under Canvas, so repeated calls stack
    /// separate messages.
    /// </summary>
    public void ShowRemainText(string str)
    {
        var go = Instantiate(RemaindText, Canvas.transform);
        go.text = str;
    }

    public void CloseCredits()
    {
        Credits.SetActive(false);
    }

    public void HideEasyModeText()
    {
        if (EasyModeText.activeSelf)
        {
            StartCoroutine(EasyModeText.GetComponent<UIAnimation>().FadeOut(1f));
        }
    }

    public void ShowEasyModeText()
    {
        if (!EasyModeText.activeSelf)
        {
            StartCoroutine(EasyModeText.GetComponent<UIAnimation>().FadeIn(1f));
        }
    }

}
