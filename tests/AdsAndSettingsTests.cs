/*
 * Each test drives the game through Play, which starts the host with a fresh temporary save folder
 * and returns what the commands printed. The tests open a level through the menu, send press,
 * swipe and wait commands, and then check which named objects can be found, the MP text, the undo
 * sprite, the mute prefs and gamesave.save. TGSDK.FinishNextAd and TGSDK.AdReady decide how the
 * next rewarded ad ends, so they are set before the button that shows the ad is pressed. Printed
 * lines that start with ♪ are the sounds played.
 */
using System.IO;
using System.Linq;
using Together;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 15 to 18: the hint panel, easy mode and MP recovery through rewarded ads, the settings;
// then the rules of the save file and of the mute flags.
public class AdsAndSettingsTests
{
    /// <summary>
    /// True when a lookup by exact name finds an object; a panel that cannot be found counts as not
    /// shown.
    /// </summary>
    private static bool Shown(string name)
    {
        return Play.Find(name) != null;
    }

    private static string Mp()
    {
        return Play.Find("Mp").GetComponent<Text>().text;
    }

    /// <summary>
    /// Reads the file from the folder Play created, so it throws if the game has not written a save
    /// yet.
    /// </summary>
    private static string SaveFile(Play play)
    {
        return File.ReadAllText(Path.Combine(play.Folder, "gamesave.save"));
    }

    // Every line that a sound printed.
    private static string[] Sounds(string output)
    {
        // Each line is trimmed first, so a sound line that is indented or ends in a carriage
        // return still counts.
        return output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("♪")).ToArray();
    }

    [Fact]
    public void HintPanelPausesShowsTheLevelsHintAndClosingResumes()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            // The swipe made while the hint panel is open must not move the hero, so MP stays at
            // the 35 it starts with.
            play.Run("press Hint", "wait 1", "swipe right", "wait 1");
            Assert.Equal("35", Mp());
            Assert.True(Shown("OldLevelHint"));
            Assert.True(Shown("AdNotWatchTexts"));
            Assert.False(Shown("AdIsWatchTexts"));
            Assert.False(Shown("NewLevel"));

            // After the panel is closed, the same swipe costs one MP, taking 35 to 34, which shows
            // that play resumed.
            play.Run("press CloseHint", "wait 1", "swipe right", "wait 1");
            Assert.False(Shown("HintPanel"));
            Assert.Equal("34", Mp());

            // A level played in easy mode gets the watched text.
            GameManager.Instance.EasyLevelStat.Add(4);
            // Once the level is in EasyLevelStat, opening the panel again swaps the not-watched
            // text for the watched one.
            play.Run("press Hint", "wait 1");
            Assert.True(Shown("AdIsWatchTexts"));
            Assert.False(Shown("AdNotWatchTexts"));
        }
        // From level 16 on, the new-level hint.
        using (Play play = new Play(16))
        {
            // Play(16) stores 16 in CurrentLevel, so the menu can open level 16.
            play.OpenLevel(16);
            play.Run("press Hint", "wait 1");
            Assert.True(Shown("NewLevelHint"));
            Assert.False(Shown("OldLevel"));
        }
    }

    [Fact]
    public void EasyModeComesOnlyWithAFinishedAdAndIsReadBackAtTheNextStart()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            play.Run("swipe right", "wait 1", "swipe left", "wait 2", "press Recall", "wait 1");
            Image undos = Object.FindObjectOfType<RecallTimes>().GetComponent<Image>();
            // After the two moves and one Recall, MP reads 34 and the undo sprite reads 4, and
            // easy mode later raises each by one.
            Assert.Equal("34", Mp());
            Assert.Equal("4", undos.sprite.name);

            // The viewer leaves the ad early: nothing changes.
            string shown = play.Run("press Hint", "wait 1", "press EasyMode", "wait 1");
            // When no ad has been set to finish, WatchAdsNotSucceed is printed and the level, the
            // MP and the missing save file all stay as they were.
            Assert.Contains("WatchAdsNotSucceed", shown);
            Assert.True(Shown("OnlyLevel4"));
            Assert.False(Shown("EasyModeText"));
            Assert.Equal("34", Mp());
            Assert.False(File.Exists(Path.Combine(play.Folder, "gamesave.save")));

            TGSDK.FinishNextAd();
            // With the next ad finishing, OnlyLevel4 gives way to the EasyLevel4 clone, MP refills
            // to 35, one undo comes back and level 4 is saved.
            shown = play.Run("press EasyMode", "wait 1");
            Assert.DoesNotContain("WatchAdsNotSucceed", shown);
            Assert.True(Shown("EasyLevel4(Clone)"));
            Assert.False(Shown("OnlyLevel4"));
            Assert.Equal("简单模式", Play.Find("EasyModeText").GetComponent<Text>().text);
            Assert.Equal("35", Mp());
            Assert.Equal("5", undos.sprite.name);
            Assert.Equal("4", SaveFile(play));

            TGSDK.AdReady = false;
            // When no ad is ready, a RemainText clone shows the failure message.
            play.Run("press EasyMode", "wait 0.5");
            Assert.Equal("广告播放失败了，请稍后再试。", Play.Find("RemainText(Clone)").GetComponent<Text>().text);

            // The host restarts in the same folder, so the list must come back from the file.
            play.Restart();
            play.Run("wait 5");
            Assert.Equal(new[] { 4 }, GameManager.Instance.EasyLevelStat);
        }
    }

    [Fact]
    public void MpRecoverShowsWhenMpRunsLowAndOnlyAFinishedAdRefillsIt()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // Level 1: the hero steps between blocks 3 and 4, short of the stair.
            for (int i = 0; i < 21; i++)
            {
                play.Run(i % 2 == 0 ? "swipe right" : "swipe left", "wait 1");
            }
            Assert.Equal("14", Mp());
            Assert.False(Shown("MpRecover"));

            // One more step takes MP to 13, and at that value the recover button appears.
            play.Run("swipe left", "wait 2");
            Assert.Equal("13", Mp());
            Assert.True(Shown("MpRecover"));

            // A press without a finished ad prints the failure and keeps MP at 13.
            Assert.Contains("WatchAdsNotSucceed", play.Run("press MpRecover", "wait 1"));
            Assert.Equal("13", Mp());

            TGSDK.FinishNextAd();
            // Only a finished ad refills MP to the full 35, and it also hides the button.
            play.Run("press MpRecover", "wait 1.5");
            Assert.Equal("35", Mp());
            Assert.False(Shown("MpRecover"));
        }
    }

    [Fact]
    public void SettingsPauseAndTheTogglesMuteUntilTheNextStart()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // The settings panel pauses play, so this swipe leaves MP at 35.
            play.Run("press Setting", "wait 1", "swipe right", "wait 1");
            Assert.True(Shown("SettingPanel"));
            Assert.Equal("35", Mp());

            // Muted, then two steps win level 1 and the next level's intro starts its music.
            string shown = play.Run("press Sound", "press Music", "press CloseSetting", "wait 1",
                "swipe right", "wait 1", "swipe right", "wait 4", "press Next", "wait 4");
            // Sound and Music were both toggled off, so no ♪ line is printed during the win or the
            // next intro, and both prefs are stored as 1.
            Assert.False(Shown("SettingPanel"));
            Assert.True(Shown("Level2(Clone)"));
            Assert.Empty(Sounds(shown));
            Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
            Assert.Equal(1, PlayerPrefs.GetInt("BgMusicMute"));

            // After a restart, the stored flags still keep the menu and level 1 silent, and both
            // toggles open already off.
            play.Restart();
            Assert.Empty(Sounds(play.OpenLevel(1)));
            play.Run("press Setting", "wait 1");
            Assert.All(Object.FindObjectsOfType<Toggle>(), t => Assert.False(t.isOn));
        }
    }

    [Fact]
    public void SaveFileJoinsLevelsWithCommasAndLoadSkipsBadEntries()
    {
        using (Play play = new Play(4))
        {
            // When the save is read, the empty entry and the non-numeric entry are dropped, which
            // leaves 3 and 7 in file order.
            File.WriteAllText(Path.Combine(play.Folder, "gamesave.save"), "3,,x,7");
            play.OpenLevel(4);
            Assert.Equal(new[] { 3, 7 }, GameManager.Instance.EasyLevelStat);

            TGSDK.FinishNextAd();
            // Level 4 is appended after the loaded entries, and the list is written back joined by
            // commas with no spaces.
            play.Run("press Hint", "wait 1", "press EasyMode", "wait 1");
            Assert.Equal("3,7,4", SaveFile(play));
        }
    }

    [Fact]
    public void EasyLevelIsSavedOnlyOnce()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            play.Run("press Hint", "wait 1");
            TGSDK.FinishNextAd();
            play.Run("press EasyMode", "wait 1");
            TGSDK.FinishNextAd();
            play.Run("press EasyMode", "wait 1");
            // The second finished ad on level 4 adds nothing, so the file still holds the single
            // entry 4.
            Assert.Equal("4", SaveFile(play));
        }
    }

    [Fact]
    public void MuteFlagsAreReadBackEachForItsOwnSounds()
    {
        using (Play play = new Play())
        {
            // Saved before the game scene wakes: effects muted, music on.
            PlayerPrefs.SetInt("SoundMute", 1);
            PlayerPrefs.SetInt("BgMusicMute", 0);
            // Every sound printed must be one of these three names, which checks that muted
            // effects stay silent while the music still plays.
            string[] sounds = Sounds(play.OpenLevel(1));
            Assert.NotEmpty(sounds);
            Assert.All(sounds, s => Assert.Contains(s, new[] { "♪ 等待界面", "♪ m-art_PeacefulDays", "♪ m-art_Betrayal" }));
        }
    }
}
