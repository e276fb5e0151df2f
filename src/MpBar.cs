/*
 * Tracks the player's MP, starting at 35, spending one point whenever GameManager raises
 * CharacterMoveOverLate and giving one back on OnStepRecallEvent. Each change moves the bar's
 * right edge in proportion and writes the value to both labels, and the spent amount decides which
 * of the recall, reset and MP-recover buttons UIManager shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class MpBar : MonoBehaviour {

    /// <summary>
    /// 目前的mp
    /// getter读取当前mp
    /// </summary>
    public int GetCurrentMp
    {
        get { return CurrentMp; }
    }

    public int GetMaxMp
    {
        get { return MaxMp; }
    }
    
    private int CurrentMp;
    private int MaxMp;

    public Image mpBar;
    private float width;

    private float OriginRight;



    [SerializeField]
    private Text MpText1, MpText2;

    void Start()
    {
        GetWidth();
        MaxMp = 35;
        CurrentMp = MaxMp;
        GameManager.Instance.CharacterMoveOverLate += MpChange;
        GameManager.Instance.OnStepRecallEvent += Recall;
    }

    void GetWidth()
    {
        width = 681;
        OriginRight = mpBar.GetComponent<RectTransform>().offsetMax.x;
    }

    public void SetMpBarPos()
    {
        float proportion = (CurrentMp * 1.0f / MaxMp * 1.0f);
        // At full MP the edge stays at OriginRight; at zero it lands at -width, e.g. 0 of 35 gives
        // OriginRight - (681 + OriginRight) = -681.
        float offset = OriginRight - (width + OriginRight) * (1 - proportion);
        Vector2 tempMax = mpBar.GetComponent<RectTransform>().offsetMax;
        tempMax.x = offset;
        mpBar.GetComponent<RectTransform>().offsetMax = tempMax;
        UpdateMpText();
    }

    public void RecoverMp()
    {
        CurrentMp = MaxMp;
        UIManager.Instance.HideRecallButton();
        UIManager.Instance.HideReSetButton();
        UIManager.Instance.HideMpRecover();
        SetMpBarPos();
    }

    public void Recall()
    {
        if (CurrentMp < MaxMp)
        {
            CurrentMp++;
            if (CurrentMp == MaxMp)
            {
                UIManager.Instance.HideRecallButton();
            }
            // Reset is hidden once spent MP is back to exactly 10, the point below which MpChange
            // no longer shows it.
            if (MaxMp - CurrentMp == 10)
            {
                UIManager.Instance.HideReSetButton();
            }
            SetMpBarPos();
        }
     }

    public void MpChange()
    {
        // With one point left, a further move loses the level, so CurrentMp never goes below 1
        // here.
        if(CurrentMp > 1)
        {
            // Checked before the step is taken off, so the first step of a level shows it too.
            if (CurrentMp <= MaxMp)
            {
                UIManager.Instance.ShowRecallButton();
            }
            // The thresholds use the amount spent before this step: reset appears from 24
            // remaining down, MP recovery from 14 down.
            if (MaxMp - CurrentMp > 10)
            {
                UIManager.Instance.ShowResetButton();
            }
            if (MaxMp - CurrentMp > 20)
            {
                UIManager.Instance.ShowMpRecover();
            }
            CurrentMp--;
            SetMpBarPos();
        }
        else
        {
            GameManager.Instance.Lose();
        }
    }

    void UpdateMpText()
    {
        MpText1.text = CurrentMp.ToString();
        MpText2.text = CurrentMp.ToString();

    }

}
