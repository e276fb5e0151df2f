/*
 * Plays dialogue lines as coroutines on a shared panel. DoDialogue first makes sure the speaker's
 * portrait is shown, sliding the previous speaker out if the name changed and a new portrait in
 * from StartRectPos to EndRectPos. It then replaces the previous bubble with a new one chosen by
 * dialogue type and screen side, plays a springy scale-in, and yields until the bubble has
 * finished typing. DialogueEnd removes the bubble and slides the portrait out. Only one portrait
 * and one bubble are tracked at a time, through currentSpeakCharacter and currentDialoguBox.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first DialogueManager to wake; later ones do not replace it.
    /// </summary>
    public static DialogueManager Instance;

    public GameObject DialoguePanel;
    public List<CharacterPortrait> CharacterPortraitList;
    public GameObject NomalDialogueBox;
    public GameObject NomalDialogueBoxRight;
    public GameObject AmazingDialogueBox;
    private bool isskip;


    protected CharacterPortrait currentSpeakCharacter;
    protected DialogueBox currentDialoguBox;

    [Tooltip("用这个来控制角色立绘出现的速度")]
    [SerializeField]
    protected float ShowPortraitSpeed;
    [Tooltip("用这个来控制对话框出现的速度")]
    [SerializeField]
    protected float ShowDialogueBoxSpeed;
    [Tooltip("用这个来控制对话框动画抖动的幅度")]
    [SerializeField]
    protected float DialogueBoxDelayTime;

    [Tooltip("用这个来控制对话框动画抖动的频率")]
    [SerializeField]
    protected float DialogueBoxShakeAttenuation;

    [Tooltip("当DialogueBoxDelayTime小于这个值之后，结束对话框抖动动画")]
    [SerializeField]
    protected float MinTimeDelta;

    [Tooltip("角色立绘移动的速度")]
    [SerializeField]
    protected float CharacterPortraitMoveSpeed;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        isskip = false;
        GameManager.Instance.SkipDialogueEvent += OnSkip;
    }

    protected IEnumerator ShowCharacterPortrait(string CharacterName, string portraitName)
    {
        CharacterPortrait portrait = null;
        // Any old bubble is removed before a new portrait slides in.
        if (currentDialoguBox != null)
        {
            Destroy(currentDialoguBox.gameObject);
        }
        // If several entries share a name, the last one wins.
        foreach (CharacterPortrait item in CharacterPortraitList)
        {
            if (item.PortraitName.Equals(CharacterName))
            {
                portrait = item;
            }
        }
        if (portrait != null)
        {
            CharacterPortrait cp = Instantiate(portrait, DialoguePanel.transform);
            currentSpeakCharacter = cp;
            currentSpeakCharacter.SetCharacterPortait(portraitName);
            RectTransform cprt = cp.GetComponent<RectTransform>();

            //用anchoredPosition进行缓慢移动
            cprt.anchoredPosition = cp.StartRectPos;
            // MoveTowards steps CharacterPortraitMoveSpeed units per frame rather than per second.
            // Because it lands exactly on the target, the Equals test on x and y does eventually
            // end the loop.
            while (!cprt.anchoredPosition.Equals(cp.EndRectPos))
            {
                cprt.anchoredPosition = Vector3.MoveTowards(cprt.anchoredPosition, cp.EndRectPos, CharacterPortraitMoveSpeed);
                yield return null;
            }
        }
        else
        {
            Debug.LogError("PortraitListDontHaveTHisCharacter");
        }
    }

    protected IEnumerator DestroyCurrentPortrait()
    {
        if (currentSpeakCharacter != null)
        {
            RectTransform cprt = currentSpeakCharacter.GetComponent<RectTransform>();
            while (!cprt.anchoredPosition.Equals(currentSpeakCharacter.StartRectPos))
            {
                cprt.anchoredPosition = Vector3.MoveTowards(cprt.anchoredPosition, currentSpeakCharacter.StartRectPos, CharacterPortraitMoveSpeed);
                yield return null;
            }
            Destroy(currentSpeakCharacter.gameObject);
            currentSpeakCharacter = null;

        }
    }

    public IEnumerator DoDialogue(string SpeakCharacterName, string content, string portraitName, bool isAmazingDialogue)
    {
        isskip = false;
        //如果currentSpeakCharacter是空，代表第一次实例化角色立绘，那么就创建一个角色立绘
        if (currentSpeakCharacter == null)
        {
            yield return StartCoroutine(ShowCharacterPortrait(SpeakCharacterName, portraitName));
        }
        //如果currentSpeakCharacter不等于空并且说话角色的名字和currentSpeakCharacter的不同
        //那么先把currentSpeakCharacter的实例删除，再创建一个说话角色立绘的实例
        else if (!SpeakCharacterName.Equals(currentSpeakCharacter.PortraitName))
        {
            if (currentSpeakCharacter != null)
            {
                yield return StartCoroutine(DestroyCurrentPortrait());
            }
            yield return StartCoroutine(ShowCharacterPortrait(SpeakCharacterName, portraitName));
        }
        // The sprite is reloaded even when the speaker is unchanged, so the same portrait can
        // switch expression between lines.
        currentSpeakCharacter.SetCharacterPortait(portraitName);
        GameObject box = null;
        if (currentDialoguBox != null)
        {
            Destroy(currentDialoguBox.gameObject);
        }
        if (isAmazingDialogue)
        {
            box = Instantiate(AmazingDialogueBox, DialoguePanel.transform);
        }
        else
        {
            // The bubble side follows the speaker's list entry: StartRectPos.x at or below 0 picks
            // the left box, anything greater the right. A speaker not in the list leaves X at 0
            // and gets the left box.
            float X = 0;
            foreach (CharacterPortrait item in CharacterPortraitList)
            {
                if (item.PortraitName.Equals(SpeakCharacterName))
                {
                    X = item.StartRectPos.x;
                }
            }
            if (X <= 0)
            {

                box = Instantiate(NomalDialogueBox, DialoguePanel.transform);
            }
            else
            {
                box = Instantiate(NomalDialogueBoxRight, DialoguePanel.transform);
            }
        }
        currentDialoguBox = box.GetComponent<DialogueBox>();
        // Starts at half size so the following loop can grow it past full size.
        box.transform.localScale = Vector3.one * 0.5f;
        currentDialoguBox.SetDialogueBox(SpeakCharacterName);
        Vector3 ChangeScaleVector;
        if (!isAmazingDialogue)
        {
            ChangeScaleVector = Vector3.one * ShowDialogueBoxSpeed;
        }
        else
        {
            ChangeScaleVector = Vector3.one * ShowDialogueBoxSpeed * 1.5f;
        }
        // The box grows by ChangeScaleVector each frame. The first time it passes scale 1 the step
        // drops to 40 %. After staying on one side of 1 for limetTime seconds it reverses
        // direction, and each reversal multiplies limetTime by DialogueBoxShakeAttenuation. The
        // loop ends once limetTime is at or below MinTimeDelta; for example, 0.2 with attenuation
        // 0.5 and minimum 0.03 goes 0.2 → 0.1 → 0.05 → 0.025, which is three reversals.
        float limetTime = DialogueBoxDelayTime;
        bool isBigger = true;
        bool IsBeggenSmall = false;
        float time = 0;
        while (limetTime > MinTimeDelta)
        {
            box.transform.localScale += ChangeScaleVector;
            if (isBigger)
            {
                if (box.transform.localScale.x > 1)
                {
                    time += Time.deltaTime;
                    if (!IsBeggenSmall)
                    {
                        IsBeggenSmall = !IsBeggenSmall;
                        ChangeScaleVector = ChangeScaleVector * 0.4f;
                    }
                    if (time > limetTime)
                    {
                        ChangeScaleVector = -ChangeScaleVector;
                        isBigger = false;
                        time = 0;
                        limetTime = limetTime * DialogueBoxShakeAttenuation;
                    }
                }
            }
            if (!isBigger)
            {
                if (box.transform.localScale.x < 1)
                {
                    time += Time.deltaTime;
                    if (time > limetTime)
                    {
                        ChangeScaleVector = -ChangeScaleVector;
                        isBigger = true;
                        time = 0;
                        limetTime = limetTime * DialogueBoxShakeAttenuation;
                    }
                }
            }
            yield return null;
        }
        box.transform.localScale = Vector3.one;
        // A skip during the scale-in drops the typing entirely, leaving the bubble empty.
        if (isskip)
        {
            isskip = !isskip;
            yield break;
        }
        // Returns only after the text is typed and the prompt has faded in, or a skip ends them.
        yield return StartCoroutine(currentDialoguBox.DoWords(content));
    }

    public IEnumerator DialogueEnd()
    {
        if (currentDialoguBox != null)
        {
            Destroy(currentDialoguBox.gameObject);
        }
        // The bubble vanishes at once, while the portrait slides out before it is destroyed.
        yield return StartCoroutine(DestroyCurrentPortrait());
    }

    public void OnSkip()
    {
        isskip = true;
    }
    private void OnDisable()
    {
        GameManager.Instance.SkipDialogueEvent -= OnSkip;
    }
}
