using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

// Jobs 1-6, 19 and 21: loading, the start menu and its tower, opening a level with its intro
// scene, skip, back to the menu and quit; then the rules of the menu's touches and of the intro.
public class StartTests
{
    // Runs frames until the condition holds, at most the given seconds; says whether it held.
    private static bool Until(Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
        {
            Engine.Frame();
        }
        return condition();
    }

    private static string Text(string name)
    {
        return Play.Find(name)?.GetComponent<Text>().text;
    }

    private static string Picture(string name)
    {
        GameObject g = Play.Find(name);
        return (g?.GetComponent<SpriteRenderer>()?.sprite ?? g?.GetComponent<Image>()?.sprite)?.name;
    }

    // Runs frames until the line is typed in full and "点击继续" shows, as a player waits to tap.
    private static bool Line(string content)
    {
        return Until(() => Text("Content") == content && Play.Find("ClickerContinue").GetComponent<CanvasGroup>().alpha >= 1);
    }

    private static Vector3 At(string name)
    {
        return Play.Find(name).transform.position;
    }

    private static string Tap(Vector3 at)
    {
        return FormattableString.Invariant($"tap {at.x} {at.y}");
    }

    // The centre of level n's icon on the menu.
    private static Vector3 Icon(int level)
    {
        return LevelIcon.LevelIconList.First(i => i.Level == level).Center.transform.position;
    }

    // Through the menu to level n's icon, tapped: its intro starts.
    private static string TapIcon(Play play, int level)
    {
        play.Run("wait 5", "tap 0 -1", "wait 9");
        return play.Run(Tap(Icon(level)));
    }

    // How far the tower segments rise in a frame (the largest: a recycled one drops).
    private static float Rise()
    {
        Transform[] towers = UnityEngine.Object.FindObjectsOfType<Tower>().Select(t => t.transform).ToArray();
        float[] before = towers.Select(t => t.position.y).ToArray();
        Engine.Frame();
        return towers.Select((t, i) => t.position.y - before[i]).Max();
    }

    [Fact]
    public void LoadingBarClimbsToFullThenOpensTheGame()
    {
        using (Play play = new Play())
        {
            Text percent = Play.Find("Percent").GetComponent<Text>();
            RectTransform bar = Play.Find("Bar").GetComponent<RectTransform>();
            List<int> shown = new List<int>();
            Assert.True(Until(() =>
            {
                shown.Add(int.Parse(percent.text.TrimEnd('%')));
                return Play.Find("Percent") == null;
            }, 5));
            // From 0 to 100 by a percent or two a frame, never back; the bar's right edge with it.
            Assert.Equal(0, shown.First());
            Assert.Equal(100, shown.Last());
            Assert.All(shown.Zip(shown.Skip(1), (a, b) => b - a), step => Assert.InRange(step, 0, 2));
            Assert.Equal(0, bar.offsetMax.x, 2);
            Assert.NotNull(Play.Find("GameManager"));
            Assert.NotNull(Play.Find("开始按钮"));
        }
    }

    [Fact]
    public void MenuAtRestSlidesTheTitleInAndDriftsWhileTheTowerRises()
    {
        using (Play play = new Play())
        {
            // Seeded, so the drift is the same on every run.
            UnityEngine.Random.InitState(3);
            Assert.True(Until(() => Play.Find("TitleAndButton") != null));
            Transform title = Play.Find("TitleAndButton").transform;
            SpriteRenderer button = Play.Find("开始按钮").GetComponent<SpriteRenderer>();
            Assert.Equal(-5, title.position.y, 2);
            Assert.Equal(0, button.color.a, 2);
            // While it slides in, the button takes no tap.
            play.Run("wait 1");
            Assert.InRange(title.position.y, -4, -1);
            Assert.DoesNotContain("♪", play.Run(Tap(button.transform.position)));
            Assert.True(Until(() => title.position.y == 0, 1));
            Assert.True(button.color.a >= 1);

            string[] drifters = { "CloudLeft", "CloudRight", "MenuIcon", "Island" };
            Vector3[] origin = { new Vector3(-4, 3, 0), new Vector3(4, 2, 0), new Vector3(3, -4, 0), new Vector3(-3, -4, 0) };
            float[] far = new float[4];
            Transform[] towers = { Play.Find("Tower1").transform, Play.Find("Tower2").transform, Play.Find("Tower3").transform };
            int recycled = 0;
            for (int frame = 0; frame < 20 * 60; frame++)
            {
                float[] before = towers.Select(t => t.position.y).ToArray();
                Engine.Frame();
                for (int i = 0; i < 3; i++)
                {
                    // Each segment rises 0.1 a frame; every 5.5 s the top one goes under the lowest.
                    float dy = towers[i].position.y - before[i];
                    Assert.True(Math.Abs(dy - 0.1f) < 1e-3 || Math.Abs(dy + 89.9f) < 1e-3, "dy " + dy);
                    recycled += dy < 0 ? 1 : 0;
                }
                for (int i = 0; i < 4; i++)
                {
                    far[i] = Math.Max(far[i], Vector3.Distance(At(drifters[i]), origin[i]));
                }
            }
            Assert.Equal(3, recycled);
            float[] ys = towers.Select(t => t.position.y).OrderBy(y => y).ToArray();
            Assert.Equal(30, ys[1] - ys[0], 2);
            Assert.Equal(30, ys[2] - ys[1], 2);
            // Clouds, the icon and the island drift about their place, up to a unit off.
            Assert.All(far, f => Assert.InRange(f, 0.2f, 1.01f));
            Assert.Equal(3, At("MenuIcon").x);
            Assert.Equal(-3, At("Island").x);
        }
    }

    [Fact]
    public void StartFliesTheTitleAwayStopsTheTowerAndBuildsAnIconPerUnlockedLevel()
    {
        using (Play play = new Play(3))
        {
            play.Run("wait 5");
            Transform title = Play.Find("Title").transform;
            Assert.Equal(0.1f, Rise(), 3);
            string shown = play.Run("tap 0 -1");
            Assert.Contains("♪ 等待界面", shown);
            Assert.Contains("♪ 决定音3", shown);
            Assert.Null(Play.Find("Credits"));
            play.Run("wait 0.5");
            Assert.True(title.position.y > 5);
            play.Run("wait 1");
            Assert.Null(Play.Find("TitleAndButton"));
            Assert.True(Rise() > 0.8f);
            Assert.True(At("CloudLeft").x < -5 && At("CloudRight").x > 5);

            // The tower stops on the ground; one icon a level, up the column, the cursor on the last.
            play.Run("wait 8");
            Assert.Equal(0, Rise());
            Assert.NotNull(Play.Find("Ground(Clone)"));
            Assert.Equal(new[] { 1, 2, 3 }, LevelIcon.LevelIconList.Select(i => i.Level));
            Assert.Equal(new[] { "1", "2", "3" }, LevelIcon.LevelIconList.Select(i => i.GetComponentInChildren<TextMesh>().text));
            Assert.Equal(new[] { new Vector3(0, -3, 0), new Vector3(-2.25f, -1, 0), new Vector3(-0.75f, 1, 0) }, LevelIcon.LevelIconList.Select(i => i.Center.transform.position));
            Assert.All(LevelIcon.LevelIconList, i => Assert.Equal(1.2f, i.Center.transform.localScale.x, 3));
            Transform cursor = Play.Find("MenuCursor(Clone)").transform;
            Assert.Same(LevelIcon.LevelIconList[2].IconPos1.transform, cursor.parent);
            float y = cursor.position.y;
            play.Run("wait 0.2");
            Assert.NotEqual(y, cursor.position.y);
        }
    }

    [Fact]
    public void DraggingATallTowerScrollsItDampedPastItsEndsAndSpringsBack()
    {
        using (Play play = new Play(5))
        {
            play.Run("wait 5", "tap 0 -1", "wait 10");
            // Five icons reach past the top: the tower is lowered until the top one sits at y 2.
            Assert.Equal(2, Icon(5).y, 1);
            Assert.Equal(-6, Icon(1).y, 1);

            // Within the ends the tower follows the finger.
            play.Run("drag 2");
            Assert.Equal(-4, Icon(1).y, 1);
            // Past the lower end it hardly moves, the less the longer it is there, then springs
            // back to rest.
            play.Run("drag 10");
            Assert.InRange(Icon(1).y, -2.5f, -2.3f);
            play.Run("wait 1");
            Assert.InRange(Icon(1).y, -3.4f, -3f);
            // Past the upper end too.
            play.Run("drag -8");
            Assert.InRange(Icon(5).y, 1f, 2f);
            play.Run("wait 1");
            Assert.InRange(Icon(5).y, 2f, 2.4f);
        }
    }

    [Fact]
    public void TappingAnIconPlaysTheLevelsIntroThenShowsItsInterface()
    {
        using (Play play = new Play())
        {
            string shown = TapIcon(play, 1);
            Assert.Contains("♪ 决定音3", shown);
            Assert.NotNull(Play.Find("BlackCurtain(Clone)"));
            // The rows come in one after another from below.
            Assert.True(Play.Find("Row1").transform.localPosition.y < -40);
            Assert.Null(Play.Find("Row2"));

            // Each line is typed into the speaker's box with the portrait sliding in; a tap goes on.
            Assert.True(Until(() => Text("Content") == "今天"));
            Assert.True(Line("今天天气真好。"));
            Assert.Equal("史莱姆", Text("Name"));
            Assert.NotNull(Play.Find("DialogueBox(Clone)"));
            Assert.Equal("SlimeNormal", Picture("PortraitSlime(Clone)"));
            Assert.Equal(-400, Play.Find("PortraitSlime(Clone)").GetComponent<RectTransform>().anchoredPosition.x);
            Assert.Equal(0, Play.Find("Row2").transform.localPosition.y);
            Assert.Null(Play.Find("BlackCurtain(Clone)"));
            Assert.Null(Play.Find("Menu"));
            Assert.NotNull(Play.Find("Skip"));
            shown = play.Run("tap 0 0");
            Assert.True(Line("小史莱姆，你要去哪里？"));
            Assert.Equal("小女巫", Text("Name"));
            Assert.NotNull(Play.Find("DialogueBoxRight(Clone)"));
            Assert.Equal("WitchNormal", Picture("PortraitWitch(Clone)"));
            Assert.Null(Play.Find("PortraitSlime(Clone)"));
            play.Run("tap 0 0");
            Assert.True(Line("去塔顶！"));
            Assert.NotNull(Play.Find("AmazingDialogueBox(Clone)"));
            Assert.Equal("SlimeSurprised", Picture("PortraitSlime(Clone)"));
            shown += play.Run("tap 0 0");

            // Every emote over the slime: the mark rises, the sweat drops, the notes swap.
            Assert.True(Until(() => Play.Find("ExclamatoryMark(Clone)")?.transform.localPosition.y > 1));
            Assert.True(Until(() => Picture("Music(Clone)") == "Music2"));
            Assert.True(Until(() => Play.Find("Sweat(Clone)") != null));
            Assert.Null(Play.Find("AmazingDialogueBox(Clone)"));
            Assert.True(Until(() => Play.Find("Sweat(Clone)").transform.localPosition.y < 1));
            // The camera goes to the slime, to block 5, back to the middle.
            Transform camera = Camera.main.transform;
            Assert.True(Until(() => Vector3.Distance(camera.position, new Vector3(-1, 1.3f, -10)) < 0.06f));
            Assert.True(Until(() => Vector3.Distance(camera.position, new Vector3(1, 1, -10)) < 0.06f));
            Assert.True(Until(() => camera.position.Equals(new Vector3(0, 0, -10))));
            // The slime looks around, ends facing down, then turns left.
            Assert.True(Until(() => Picture("Slime") != "SlimeDown"));
            Assert.True(Until(() => Picture("Slime") == "SlimeDown"));
            Assert.True(Until(() => Picture("Slime") == "SlimeLeft"));

            // The interface fades in with the level's title and name, and level 1's tip.
            Assert.True(Until(() => Text("LevelTitle") == "Level1"));
            Assert.Equal("初次见面", Text("LevelName"));
            Assert.NotNull(Play.Find("Level1tips(Clone)"));
            Assert.Equal("滑动屏幕，所有角色一起移动", Text("Tip"));
            Assert.Null(Play.Find("Skip"));
            shown += play.Run("wait 2");
            foreach (string sound in new[] { "♪ 打字声", "♪ m-art_PeacefulDays", "♪ 提示音", "♪ 灯泡声", "♪ 汗滴", "♪ m-art_Betrayal" })
            {
                Assert.Contains(sound, shown);
            }
        }
    }

    [Fact]
    public void LevelNineScrolledIntoViewShowsItsOwnTip()
    {
        using (Play play = new Play(16))
        {
            play.OpenLevel(9);
            Assert.Equal("Level9", Text("LevelTitle"));
            Assert.NotNull(Play.Find("Level9tips(Clone)"));
            Assert.Null(Play.Find("Level1tips(Clone)"));
            Assert.Equal("走错了？按撤回退回一步", Text("Tip"));
            play.Run("press Tip", "wait 0.5");
            Assert.Null(Play.Find("Level9tips(Clone)"));
        }
    }

    [Fact]
    public void IntroMovesACharacter()
    {
        using (Play play = new Play(2))
        {
            TapIcon(play, 2);
            Assert.True(Line("我又迷路了……"));
            Assert.Equal("Block1", Play.Find("Slime").transform.parent.name);
            Assert.Contains("♪ 跳跃", play.Run("tap 0 0"));
            Assert.True(Until(() => Play.Find("Slime").transform.parent.name == "Block8"));
            Assert.Equal("SlimeDown", Picture("Slime"));
        }
    }

    [Fact]
    public void IntroShowsAndHidesGreedysCountdownThenJumps()
    {
        using (Play play = new Play(5))
        {
            TapIcon(play, 5);
            Assert.True(Line("这些都是我的！"));
            SortingGroup cd = Play.Find("CD").GetComponent<SortingGroup>();
            Assert.Equal("Default", cd.sortingLayerName);
            play.Run("tap 0 0");
            Assert.True(Line("再走十步，我就跳过去！"));
            Assert.Equal("specialCharacter", cd.sortingLayerName);
            Assert.Equal("10", Play.Find("CD").GetComponent<TextMesh>().text);
            Assert.Equal("GreedyHappy", Picture("PortraitGreedy(Clone)"));
            play.Run("tap 0 0");
            Assert.Equal("Default", cd.sortingLayerName);

            // The camera goes to Greedy, it jumps and lands, and the slime beside it is pushed away.
            Vector3 greedy = At("Greedy");
            Transform camera = Camera.main.transform;
            Assert.True(Until(() => Vector3.Distance(camera.position, greedy + new Vector3(0, 0, -10)) < 0.06f));
            Assert.True(Until(() => At("Greedy").y > greedy.y + 0.5f));
            Assert.True(Until(() => At("Greedy").Equals(greedy)));
            Assert.Contains("♪ 震动", play.Run("wait 0.1"));
            Assert.NotNull(Play.Find("Stars(Clone)"));
            Assert.True(Until(() => Play.Find("Slime").transform.parent.name == "Block18"));
            Assert.True(Until(() => Text("LevelTitle") == "Level5"));
        }
    }

    [Fact]
    public void SkipEndsTheIntroAndStartsTheLevel()
    {
        using (Play play = new Play())
        {
            TapIcon(play, 1);
            Assert.True(Until(() => Text("Content") == "今天"));
            play.Run("press Skip");
            // Typing stops, no other line, emote or camera move comes; the level starts.
            Assert.False(Until(() => Text("Content") == "今天天气真好。" || Play.Find("DialogueBoxRight(Clone)") != null
                || Play.Find("ExclamatoryMark(Clone)") != null || Camera.main.transform.position.x != 0, 3));
            Assert.Null(Play.Find("Skip"));
            Assert.Null(Play.Find("DialogueBox(Clone)"));
            Assert.True(Until(() => Text("LevelTitle") == "Level1", 1));
            Assert.Contains("♪ m-art_Betrayal", play.Run());
        }
    }

    [Fact]
    public void MenuButtonDropsTheCurtainHidesTheLevelAndBringsBackTheIcons()
    {
        using (Play play = new Play(2))
        {
            // The menu's music comes even while the level's music is still fading in.
            play.OpenLevel(1, false);
            play.Run("press Skip", "wait 1.25");
            Assert.Equal("Level1", Text("LevelTitle"));
            play.Run("press Setting", "wait 0.5", "press Menu");
            Assert.NotNull(Play.Find("BlackCurtain(Clone)"));
            string shown = play.Run("wait 3");
            Assert.Contains("♪ 等待界面", shown);
            foreach (string hidden in new[] { "LevelTitle", "LevelName", "MpBar", "Setting", "Level1tips(Clone)", "BlackCurtain(Clone)", "SettingPanel" })
            {
                Assert.Null(Play.Find(hidden));
            }
            Assert.NotNull(Play.Find("Menu"));
            Assert.Equal(new[] { 1, 2 }, LevelIcon.LevelIconList.Select(i => i.Level));
            // The icons take taps again.
            play.Run(Tap(Icon(2)), "wait 2");
            Assert.NotNull(Play.Find("Level2(Clone)"));
        }
    }

    [Fact]
    public void QuitButtonEndsTheHost()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            Assert.False(Host.Quit);
            Assert.Contains("Quit", play.Run("press Setting", "wait 0.5", "press Quit"));
            Assert.True(Host.Quit);
        }
    }

    [Fact]
    public void StartFiresOnceAndALevelLoadsOnlyOnPressAndReleaseOnItsIcon()
    {
        using (Play play = new Play(2))
        {
            play.Run("wait 5");
            Assert.Contains("♪ 决定音3", play.Run("tap 0 -1"));
            Assert.NotNull(Play.Find("开始按钮"));
            Assert.DoesNotContain("♪", play.Run("tap 0 -1", "wait 9"));

            Vector2 icon = Icon(1);
            Vector2 away = new Vector2(-3, 3);
            Engine.Frame(new Touch { phase = TouchPhase.Began, position = icon });
            Engine.Frame(new Touch { phase = TouchPhase.Ended, position = away });
            Engine.Frame(new Touch { phase = TouchPhase.Began, position = away });
            Engine.Frame(new Touch { phase = TouchPhase.Ended, position = icon });
            Assert.DoesNotContain("♪", play.Run("wait 2"));
            Assert.Null(Play.Find("Level1(Clone)"));
            Assert.NotNull(Play.Find("Menu"));
            play.Run(Tap(icon), "wait 2");
            Assert.NotNull(Play.Find("Level1(Clone)"));
        }
    }

    [Fact]
    public void IntroWaitsForATapAndLogsAMissingPortraitOrActor()
    {
        using (Play play = new Play())
        {
            // Level 1's intro, made anew with the editor's items: a line, then an action by nobody.
            Action intro = Resources.Load<GameObject>("Levels/Level1").GetComponent<Action>();
            intro.RemoveAllAction();
            intro.AddDialogue();
            intro.AddCharacterAction();
            intro.DialogueActionList[0].Speaker = "Slime";
            intro.DialogueActionList[0].Content = "咦？";
            intro.DialogueActionList[0].CharacterPortrait = "Angry";
            intro.CharacterActionList[0].Actor = "Nobody";

            TapIcon(play, 1);
            Assert.True(Line("咦？"));
            Assert.Null(Play.Find("PortraitSlime(Clone)").GetComponent<Image>().sprite);
            Assert.Contains("Error: PathError", play.Run());
            // Without a tap the line stays and the next action never starts.
            Assert.DoesNotContain("Error", play.Run("wait 20"));
            Assert.Equal("咦？", Text("Content"));
            Assert.Contains("Error: dont have this character", play.Run("tap 0 0", "wait 1"));
        }
    }
}
