/*
 * Plays a level's scripted intro as a coroutine, then hands control to the player. ActionBeggin
 * pauses the game, hides the level UI and raises the blocks. It then walks the Action component's
 * entries in key order, sends each to the dialogue, expression, camera or character systems by its
 * type, and waits for each to finish. The skip event only sets a flag, which the loop checks
 * before every entry and while waiting for a tap after dialogue. Played out or skipped, the
 * sequence ends by closing the dialogue, returning the camera, resuming the game, starting the
 * level UI and switching the music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 第一关导演控制器总脚本
public class LevelDirector : MonoBehaviour
{
    /// <summary>
    /// Component on the same GameObject whose ActionsDic supplies the scripted entries.
    /// </summary>
    private Action AllAction;  // 所有动作类
    /// <summary>
    /// Set by OnSkip from the GameManager skip event and cleared when the loop acts on it, so the
    /// next play starts unskipped.
    /// </summary>
    private bool isSkip;

    private void Awake() {
        AllAction = GetComponent<Action>(); // 获取类
    }

    private void Start() 
    { 
        isSkip = false; // 重置为没跳过
        GameManager.Instance.SkipDialogueEvent += OnSkip;
    }


    // 计划播放的剧情动画
    public IEnumerator ActionBeggin()
    {
        // 得到方块管理
        Blocks blocks = FindObjectOfType<Blocks>();

        // 动画开始时暂停整个游戏
        GameManager.Instance.GamePause();

        UIManager.Instance.HideAllLevelUI();

        SoundMannager.Instance.PlayMusicByName("m-art_PeacefulDays");
        // 方块弹出
        yield return StartCoroutine(blocks.BlocksShowUp());
        yield return new WaitForSeconds(0.3f);

        // 剧情进行
        for (int i = 0; i < AllAction.ActionsDic.Count; i++)
        {
            if(isSkip) {
                isSkip = !isSkip;
                break;
            }
            // Keys are read as 1 to Count, so ActionsDic must use consecutive keys starting at 1.
            // With three entries the loop reads keys 1, 2 and 3.
            OneAction action = AllAction.ActionsDic[i + 1];
            switch (action.actionType)
            {
                // 动画类型为对话
                case ActionType.Dialogue:
                UIManager.Instance.ShowSkipButton();
                DialogueAction _DA = action as DialogueAction;
                    yield return StartCoroutine(DialogueManager.Instance.DoDialogue(_DA.Speaker, _DA.Content,
                                                                                _DA.CharacterPortrait, _DA.IsAmazingBox));
                    // After the line is shown, the sequence holds until a new touch begins or a
                    // skip arrives. Breaking out here lets the check at the top of the next pass
                    // end the whole loop.
                    while (CheckTouch() == false) {
                        if(isSkip) {
                           break;
                        }
                        yield return null;
                    }
                    break;

                // 动画类型为角色表情
                case ActionType.Expression:
                    UIManager.Instance.HideSkipButton();

                    ExpressionAction _EA = action as ExpressionAction;
                    yield return StartCoroutine(DialogueManager.Instance.DialogueEnd());

                    // Every enabled character with this name and the "Actor" tag shows the
                    // expression in turn, not just the first match.
                    foreach (Character character in Character.CharacterList)
                    {
                        if ((character.CharacterName == _EA.ExpressionCharacterName)
                            && (character.tag == "Actor"))
                        {
                            yield return StartCoroutine(ExpressionAndAction.Instance.ShowExpression(_EA.expressionName,
                                                                                    character.transform));
                        }
                    }
                    break;

                // 动画类型为相机移动
                case ActionType.CameraMove:
                    UIManager.Instance.HideSkipButton();

                    CameraMoveAction _CA = action as CameraMoveAction;
                    yield return StartCoroutine(DialogueManager.Instance.DialogueEnd());

                    // Camera targets take x and y from the character or block and keep z at -10.
                    // MoveToCharacter stops at the first tagged match and MoveToBlock at the first
                    // key equal to BlockNum. An unmatched name or number moves nothing.
                    if (_CA.cameraMoveType.Equals(CameraMoveType.MoveToCharacter))
                    {
                        foreach (Character character in Character.CharacterList)
                        {
                            if (character.CharacterName.Equals(_CA.CharacterName)
                            && (character.tag == "Actor"))
                            {
                                yield return StartCoroutine(
                                                        CameraControl.Instance.CameraMove(
                                                                new Vector3(character.transform.position.x,
                                                                character.transform.position.y, -10)));

                                break;
                            }
                        }
                    }
                    else if (_CA.cameraMoveType.Equals(CameraMoveType.MoveToBlock))
                    {
                        foreach (var item in Block.BlockDictionary)
                        {
                            if (item.Key == _CA.BlockNum)
                            {
                                yield return StartCoroutine(CameraControl.Instance.CameraMove(
                                                                new Vector3(item.Value.transform.position.x,
                                                                item.Value.transform.position.y, -10)));
                                break;
                            }
                        }
                    }

                    else if (_CA.cameraMoveType.Equals(CameraMoveType.MoveToZero))
                    {
                        yield return StartCoroutine(CameraControl.Instance.MoveBackToOrigin());
                    }
                    break;

                // 动画类型为角色动作
                case ActionType.CharacterAction:

                    UIManager.Instance.HideSkipButton();

                    CharacterAction _CharA = action as CharacterAction;
                    // These cases find the actor through GetCharacter, which ignores the tag. The
                    // name must match an enabled character, and the three Greedy cases also need
                    // that character to be a Greedy.
                    switch (_CharA.universalCharacterAction)
                    { // 匹配动作类型

                        // 观察四周
                        case UniversalCharacterAction.LookArround:
                            yield return StartCoroutine(ExpressionAndAction.Instance.LookArround(
                                                                  GetCharacter(_CharA.Actor)));
                            break;

                        // 移动
                        case UniversalCharacterAction.Move:

                            SoundMannager.Instance.PlaySoundAudioByName("跳跃", 0.5f);
                            // Calls Move directly, not DoMove, so DoMove's guard against
                            // overlapping moves is bypassed. The sequence waits for the full hop
                            // or shake.
                            yield return StartCoroutine(GetCharacter(_CharA.Actor).Move(_CharA.MoveDirection));
                            break;

                        // 角色转身
                        case UniversalCharacterAction.FaceTo:
                            GetCharacter(_CharA.Actor).ChangeDirection(_CharA.FaceToDirection);
                            yield return new WaitForSeconds(0.1f);
                            break;

                        // 贪的CD隐藏
                        case UniversalCharacterAction.GreedyHideCD:
                            ((Greedy)GetCharacter(_CharA.Actor)).CDTextHide();
                            break;

                        // 贪的CD显示
                        case UniversalCharacterAction.GreedyShowCD:
                            ((Greedy)GetCharacter(_CharA.Actor)).CDTextShow();
                            break;

                        // 贪跳跃穿墙技能施放
                        case UniversalCharacterAction.GreedyJump:
                            yield return StartCoroutine(((Greedy)GetCharacter(_CharA.Actor)).SkillCrasherAction());
                            break;

                        // 当下不会出现其他动作类型
                        default:
                            Debug.LogError("Not finish yet");
                            break;
                    }
                    break;

                default:
                    break;

            }
        }

        // Reached both at the natural end of the list and after a skip.
        UIManager.Instance.HideSkipButton();

        // 转场结束关闭对话框
        yield return StartCoroutine(DialogueManager.Instance.DialogueEnd());
        // 转场结束镜头回到原点
        yield return StartCoroutine(CameraControl.Instance.MoveBackToOrigin());

        // 剧情结束游戏开始运行
        GameManager.Instance.GameBeggin();

        UIManager.Instance.LevelStart(GameManager.Instance.CurrentLevel);

        SoundMannager.Instance.PlayMusicByName("m-art_Betrayal");
    }

    // 状态机选择角色
    protected virtual Character GetCharacter(string CharacterName)
    {
        // Returns the first enabled character whose name matches, regardless of tag. With no match
        // it logs an error and returns null.
        foreach (var character in Character.CharacterList)
        {
            if (character.CharacterName.Equals(CharacterName))
            {
                return character;
            }
        }
        Debug.LogError("dont have this character");
        return null;
    }

    public void OnSkip() {
        isSkip = true;
    }
    
    bool CheckTouch() {
        // Only the first touch counts, and only in the frame it begins, so a finger that stays
        // down does not advance the dialogue again.
        if(Input.touchCount > 0) {
            if(Input.GetTouch(0).phase == TouchPhase.Began) {
                return true;
            }
        }
        return false;
    }
    private void OnDisable()
    {
        // Removes the handler added in Start.
        GameManager.Instance.SkipDialogueEvent -= OnSkip;
    }
}
