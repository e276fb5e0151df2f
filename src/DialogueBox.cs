/*
 * Drives one dialogue bubble. SetDialogueBox clears the text and shows a display name. DoWords
 * types the content one character at a time, playing a typing sound on every other character, then
 * fades in the click-to-continue prompt. GameManager's SkipDialogueEvent sets a flag that ends
 * whichever of the two loops sees it first, and clearing the flag there lets the next line run
 * normally.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DialogueBox : MonoBehaviour
{
    public Text Content;
    public Text CharacterName;
    public Text ClickerContinue;
    protected StringBuilder output = new StringBuilder();

    [SerializeField]
    protected float WriteCharacterSpeed;
    [Header("点击继续文字出现的速度")]
    public float ClickerContinueShowspeed;

    private bool isskip;

    void Start()
    {
        isskip = false;
        // Subscribed in Start and removed in OnDisable.
        GameManager.Instance.SkipDialogueEvent += OnSkip;
    }

    public void SetDialogueBox(string characterName)
    {
        Content.text = string.Empty;
        // Known internal names map to Chinese display names; any other name is shown as given.
        switch (characterName)
        {
            case "Slime":
                CharacterName.text = "史莱姆";
                break;
            case "LuciSlime":
                CharacterName.text = "路痴史莱姆";
                break;
            case "SlimeKnight":
                CharacterName.text = "史莱姆骑士";
                break;
            case "Greedy":
                CharacterName.text = "贪欲";
                break;
            case "RedHair":
                CharacterName.text = "红发";
                break;
            case "YellowHair":
                CharacterName.text = "黄毛";
                break;
            case "Witch":
                CharacterName.text = "小女巫";
                break;
            default:
                CharacterName.text = characterName;
                break;
        }
    }

    public IEnumerator DoWords(string content)
    {

        ClickerContinue.GetComponent<CanvasGroup>().alpha = 0;
        for (int i = 0; i < content.Length; i++)
        {
            // A skip leaves the partly typed text on screen and returns without showing the
            // prompt.
            if (isskip)
            {
                isskip = !isskip;
                yield break;
            }
            output.Append(content.Substring(i, 1));
            Content.text = output.ToString();
            // The sound plays on indices 0, 2, 4 and so on, so a five-character line plays it
            // three times.
            if (i % 2 == 0)
            {
                SoundMannager.Instance.PlaySoundAudioByName("打字声");
            }
            // Each character waits 1 / WriteCharacterSpeed seconds; a speed of 20 gives 0.05 s.
            yield return new WaitForSeconds(1 / WriteCharacterSpeed);
        }
        yield return StartCoroutine(ClickerContinueTextShow());
    }

    protected IEnumerator ClickerContinueTextShow()
    {
        while (ClickerContinue.GetComponent<CanvasGroup>().alpha < 1)
        {
            if (isskip)
            {
                isskip = !isskip;
                yield break;
            }
            // Alpha rises by ClickerContinueShowspeed * 3 per second; a speed of 1 fades in fully
            // in about a third of a second.
            ClickerContinue.GetComponent<CanvasGroup>().alpha += ClickerContinueShowspeed * Time.deltaTime * 3;
            yield return null;
        }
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
