/*
 * Drives the game through the Play host with scripted commands such as swipes, waits, button
 * presses and taps, then checks where characters stand, the MP text and which objects exist. Each
 * test opens a Play in a using block, opens one level and then reads static game state directly:
 * Character.CharacterList, Block.BlockDictionary and PlayerPrefs. Play.Run carries out its
 * commands in order and returns the text logged meanwhile, which some tests search. The helpers at
 * the end turn that state into sorted block numbers and the MP string, so assertions don't depend
 * on list order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 7 to 14 and 20 played through the host's scene, then the rules that moves rest on.
public class PlayTests
{
    #region Jobs
    [Fact]
    public void SwipeStepsEveryCharacterAtOnceAndBlockedStepsShake()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            play.Run("swipe right", "wait 0.5");
            // One right swipe moves both Slimes and YellowHair one block each (1,8 to 2,9 and 6 to
            // 7) and costs one MP for the whole move: 35 becomes 34.
            Assert.Equal(new[] { 2, 9 }, On("Slime"));
            Assert.Equal(new[] { 7 }, On("YellowHair"));
            Assert.Equal("34", Mp());

            play.Run("swipe left", "wait 0.5");
            Assert.Equal(new[] { 1, 8 }, On("Slime"));
            Assert.Equal(new[] { 6 }, On("YellowHair"));
            // Stepping back still costs: MP falls to 33 while the positions return to the start.
            Assert.Equal("33", Mp());

            // The edge and the disabled block 5: everyone shakes in place, no MP is spent.
            Transform yellow = Play.Find("YellowHair").transform;
            Vector3 rest = yellow.position;
            // A swipe while they shake is ignored.
            play.Run("swipe left");
            // Checked without a wait, so the shake is still going when the next swipe comes in.
            Assert.NotEqual(rest, yellow.position);
            // This right swipe arrives during the shake; had it been taken, the Slimes would end
            // on 2 and 9 and MP would drop to 32.
            play.Run("swipe right", "wait 0.5");
            Assert.Equal(rest, yellow.position);
            Assert.Equal(new[] { 1, 8 }, On("Slime"));
            Assert.Equal(new[] { 6 }, On("YellowHair"));
            Assert.Equal("33", Mp());
        }
    }

    [Fact]
    public void BlockButtonWallsOffItsTargetUntilLeft()
    {
        using (Play play = new Play(2))
        {
            play.OpenLevel(2);
            play.Run("swipe right", "wait 1");
            // LuciSlime moves against the swipe, from 14 to 13; a wall clone appears and block 12
            // leaves BlockDictionary.
            Assert.Equal(new[] { 13 }, On("LuciSlime"));
            Assert.NotNull(Play.Find("BlockWall(Clone)"));
            Assert.False(Block.BlockDictionary.ContainsKey(12));

            play.Run("swipe left", "wait 1");
            Assert.Equal(new[] { 14 }, On("LuciSlime"));
            Assert.Null(Play.Find("BlockWall(Clone)"));
            Assert.True(Block.BlockDictionary.ContainsKey(12));
        }
    }

    [Fact]
    public void ChestOpensWhenTheHeroStepsOnIt()
    {
        using (Play play = new Play(3))
        {
            play.OpenLevel(3);
            SpriteRenderer chest = Play.Find("Chest").GetComponent<SpriteRenderer>();
            Assert.Equal("ChestClosed", chest.sprite.name);
            play.Run("swipe right", "wait 1");
            Assert.Equal(new[] { 9 }, On("Slime"));
            Assert.Equal("ChestOpen", chest.sprite.name);
        }
    }

    [Fact]
    public void GreedyJumpsAfterTenStepsAndPushesTheHeroAway()
    {
        using (Play play = new Play(5))
        {
            play.OpenLevel(5);
            // Five right-left pairs are ten swipes; each pair returns Greedy to where it began.
            for (int i = 0; i < 5; i++)
            {
                play.Run("swipe right", "wait 1", "swipe left", "wait 1");
            }
            // Back on 15 with the hero on 17 beside it: the tenth step sets off the skill.
            play.Run("wait 4");
            // The push moves the hero one block, 17 to 18, and the count shows 10 again after the
            // skill.
            Assert.Equal(new[] { 18 }, On("Slime"));
            Assert.Equal(new[] { 15 }, On("Greedy"));
            Assert.Equal("10", Play.Find("CD").GetComponent<TextMesh>().text);
        }
    }

    [Fact]
    public void WinShowsThePanelSavesProgressAndNextLoadsTheLastLevel()
    {
        using (Play play = new Play(15))
        {
            play.OpenLevel(15);
            play.Run("swipe right", "wait 0.5", "swipe right", "wait 4");
            Assert.NotNull(Play.Find("WinPanel"));
            Assert.Null(Play.Find("LastLevelSign"));

            // Next leads through level 16's intro, ended by Skip, and the saved CurrentLevel
            // becomes 16.
            play.Run("press Next", "wait 5", "press Skip", "wait 6");
            Assert.Equal(16, PlayerPrefs.GetInt("CurrentLevel"));
            Assert.NotNull(Play.Find("Level16(Clone)"));
            Assert.Equal("Level16", Play.Find("LevelTitle").GetComponent<Text>().text);
            Assert.Equal("第16关", Play.Find("LevelName").GetComponent<Text>().text);

            // The last level's win shows its sign, and Next does nothing.
            play.Run("swipe right", "wait 0.5", "swipe right", "wait 4");
            Assert.NotNull(Play.Find("LastLevelSign"));
            // Run returns the host's log, where pressing a button that is not active is reported
            // instead of acting.
            Assert.Contains("No active button Next", play.Run("press Next"));

            // After a restart the menu is reached by the same waits and tap as in the start tests;
            // the saved progress gives one icon per level up to 16.
            play.Restart();
            play.Run("wait 5", "tap 0 -1", "wait 9");
            Assert.Equal(16, LevelIcon.LevelIconList.Count);
        }
    }

    [Fact]
    public void MpRunningOutLosesAndStopsMoves()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // 34 moves from a full 35 leave 1 MP and Slime back on 3, since an even count of
            // up-down moves ends where it began.
            UpAndDown(play, 34);
            Assert.Equal("1", Mp());
            Assert.Null(Play.Find("RemainText(Clone)"));

            // The 35th move still goes through, putting Slime on 10 and MP at 0, and only then
            // does the message appear.
            play.Run("swipe down", "wait 0.5");
            Assert.Equal("MP不足啦！", Play.Find("RemainText(Clone)").GetComponent<Text>().text);
            Assert.Equal(new[] { 10 }, On("Slime"));
            play.Run("swipe up", "wait 0.5");
            Assert.Equal(new[] { 10 }, On("Slime"));
        }
    }

    [Fact]
    public void RecallTakesBackStepsAndMp()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            // Two moves take MP to 33; the first Recall undoes only the left swipe, back to the
            // positions and MP after the right one.
            play.Run("swipe right", "wait 0.5", "swipe left", "wait 1.5");
            play.Run("press Recall", "wait 0.1");
            Assert.Equal(new[] { 2, 9 }, On("Slime"));
            Assert.Equal(new[] { 7 }, On("YellowHair"));
            Assert.Equal("34", Mp());

            // Full MP again: the button goes.
            play.Run("press Recall", "wait 1.1");
            Assert.Equal(new[] { 1, 8 }, On("Slime"));
            Assert.Equal(new[] { 6 }, On("YellowHair"));
            Assert.Equal("35", Mp());
            Assert.Null(Play.Find("Recall"));
        }
    }

    [Fact]
    public void ResetReloadsThePlayPartAndRefillsMpAndUndos()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // 12 moves end on block 3 with 23 MP; one Recall puts Slime back on 10 and turns the
            // counter sprite from 5 to 4.
            UpAndDown(play, 12);
            play.Run("wait 1", "press Recall", "wait 0.1");
            Image undos = Play.Find("RecallTimes").GetComponent<Image>();
            Assert.Equal("4", undos.sprite.name);
            Assert.Equal(new[] { 10 }, On("Slime"));

            // Reset restores start block 3, full MP and all five undos, and the level still takes
            // moves afterwards.
            play.Run("press Reset", "wait 0.1");
            Assert.Equal(new[] { 3 }, On("Slime"));
            Assert.Equal("35", Mp());
            Assert.Equal("5", undos.sprite.name);
            play.Run("swipe right", "wait 0.5");
            Assert.Equal(new[] { 4 }, On("Slime"));
        }
    }

    [Fact]
    public void LastLevelLoadsThePreviousLevel()
    {
        using (Play play = new Play(4))
        {
            // From the level being played, not from the saved progress, which stays.
            play.OpenLevel(3);
            play.Run("press Setting", "wait 0.5", "press LastLevel", "wait 5", "press Skip", "wait 6");
            Assert.NotNull(Play.Find("Level2(Clone)"));
            Assert.Null(Play.Find("Level3(Clone)"));
            Assert.Equal("Level2", Play.Find("LevelTitle").GetComponent<Text>().text);
            // The saved progress set by Play(4) is untouched by going back a level.
            Assert.Equal(4, PlayerPrefs.GetInt("CurrentLevel"));
            play.Run("swipe right", "wait 1");
            Assert.Equal(new[] { 2 }, On("Slime"));
        }
    }
    #endregion

    #region Rules
    [Fact]
    public void StairSharedWithAnotherCharacterDoesNotWin()
    {
        using (Play play = new Play(2))
        {
            play.OpenLevel(2);
            play.Run("swipe down", "wait 1", "swipe right", "wait 1", "swipe right", "wait 0.25");
            // The hero has landed on the stair and LuciSlime is still waiting. No move ever
            // shares a block, so LuciSlime is put on the stair here.
            Assert.Equal(new[] { 10 }, On("Slime"));
            // CharacterRejest registers LuciSlime on block 10 by hand, so the stair holds a second
            // character when the win is checked.
            Block.BlockDictionary[10].CharacterRejest(Character.CharacterList.First(c => c is LuciSlime));
            play.Run("wait 1");
            Assert.Null(Play.Find("WinPanel"));
        }
    }

    [Fact]
    public void MpBarShowsRecallResetAndRecoverButtonsAtTheirThresholds()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // The MP shown when each button first appears.
            string recall = null, reset = null, recover = null;
            // Traced: Recall first shows after move 1 at 34, Reset after move 12 at 23, and
            // MpRecover at 13 after the last move, once the two undos at i == 11 have given back 2
            // MP (25 minus 12 more moves).
            for (int i = 0; i < 24; i++)
            {
                play.Run(i % 2 == 0 ? "swipe down" : "swipe up", "wait 0.5");
                // ?? keeps the first MP seen for each button; later sightings leave it unchanged.
                recall = recall ?? (Play.Find("Recall") != null ? Mp() : null);
                reset = reset ?? (Play.Find("Reset") != null ? Mp() : null);
                recover = recover ?? (Play.Find("MpRecover") != null ? Mp() : null);
                if (i == 11)
                {
                    // Undone back to ten below full, the reset button goes again.
                    play.Run("wait 1", "press Recall", "wait 0.1");
                    Assert.NotNull(Play.Find("Reset"));
                    play.Run("press Recall", "wait 1.1");
                    Assert.Equal("25", Mp());
                    Assert.Null(Play.Find("Reset"));
                }
            }
            Assert.Equal(("34", "23", "13"), (recall, reset, recover));
        }
    }

    [Fact]
    public void RecallTimesStopsAtFiveUnlessTheLevelIsInfinite()
    {
        using (Play play = new Play())
        {
            play.OpenLevel(1);
            // Seven moves take MP to 28; six presses undo only five moves, so MP stops at 33 and
            // the counter at 0.
            UpAndDown(play, 7);
            play.Run("wait 1");
            for (int i = 0; i < 6; i++)
            {
                play.Run("press Recall");
            }
            Assert.Equal("33", Mp());
            Assert.Equal("0", Play.Find("RecallTimes").GetComponent<Image>().sprite.name);

            // Setting RecallTimes1 to 1 makes level 1's undos unlimited: two more presses undo the
            // last two moves, back to 35, and the counter shows Infinity.
            PlayerPrefs.SetInt("RecallTimes1", 1);
            play.Run("press Recall", "press Recall");
            Assert.Equal("35", Mp());
            Assert.Equal("Infinity", Play.Find("RecallTimes").GetComponent<Image>().sprite.name);
        }
    }

    [Fact]
    public void GreedyStepsAsA2x2BodyCountingDownAndUndoRestoresTheCount()
    {
        using (Play play = new Play(5))
        {
            play.OpenLevel(5);
            TextMesh cd = Play.Find("CD").GetComponent<TextMesh>();
            // Against the edge: no step, no count.
            play.Run("swipe left", "wait 1");
            Assert.Equal("10", cd.text);

            play.Run("swipe up", "wait 1");
            // Greedy's body covers four blocks, two by two; block numbers differ by 7 between
            // rows, so stepping up from 8,9,15,16 gives 1,2,8,9.
            Assert.Equal(new[] { 1, 2, 8, 9 }, Covered("Greedy"));
            Assert.Equal("9", cd.text);
            play.Run("swipe down", "wait 1.5");
            Assert.Equal(new[] { 8, 9, 15, 16 }, Covered("Greedy"));
            Assert.Equal("8", cd.text);

            // Recall moves the body back and raises the count from 8 to 9.
            play.Run("press Recall", "wait 0.1");
            Assert.Equal(new[] { 1, 2, 8, 9 }, Covered("Greedy"));
            Assert.Equal("9", cd.text);
        }
    }

    [Fact]
    public void LuciSlimeWaitsThenStepsTheOtherWay()
    {
        using (Play play = new Play(2))
        {
            play.OpenLevel(2);
            play.Run("swipe down", "wait 0.2");
            // At 0.2 s LuciSlime is still waiting on 14; a second later it has stepped up one row
            // to 7, against the down swipe.
            Assert.Equal(new[] { 14 }, On("LuciSlime"));
            play.Run("wait 1");
            Assert.Equal(new[] { 7 }, On("LuciSlime"));
        }
    }

    [Fact]
    public void SlimeKnightStepsTwiceASwipe()
    {
        using (Play play = new Play(3))
        {
            play.OpenLevel(3);
            // Each swipe moves SlimeKnight two blocks but Slime one, so two swipes take the knight
            // from 1 to 5 and Slime from 8 to 10.
            play.Run("swipe right", "wait 1", "swipe right", "wait 1");
            Assert.Equal(new[] { 5 }, On("SlimeKnight"));
            Assert.Equal(new[] { 10 }, On("Slime"));
        }
    }

    [Fact]
    public void HopsLandAtShortFramesAndAfterALongOne()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            // Tiny frames first: a hop made of many short frames must still land on the next
            // block.
            Time.deltaTime = 1f / 300;
            play.Run("swipe right", "wait 1");
            Assert.Equal(new[] { 2, 9 }, On("Slime"));
            Assert.Equal(new[] { 7 }, On("YellowHair"));

            // One long frame just before the hero lands.
            Time.deltaTime = 1f / 60;
            Transform hero = Play.Find("Slime").transform;
            // One block to the left of the hero: its position shifted by the offset from block 2
            // to block 1.
            Vector3 target = hero.position + Block.BlockDictionary[1].transform.position - Block.BlockDictionary[2].transform.position;
            play.Run("swipe left");
            // Steps single frames until the hero is within 0.15 of landing, then one half-second
            // frame overshoots the rest of the hop.
            while (Vector3.Distance(hero.position, target) > 0.15f)
            {
                Engine.Frame();
            }
            Time.deltaTime = 0.5f;
            Engine.Frame();
            Time.deltaTime = 1f / 60;
            play.Run("wait 1");
            Assert.Equal(new[] { 1, 8 }, On("Slime"));
            Assert.Equal(new[] { 6 }, On("YellowHair"));
        }
    }

    [Fact]
    public void NoStepIntoABlockWhoseCharacterStays()
    {
        using (Play play = new Play(4))
        {
            play.OpenLevel(4);
            // The upper hero is against the edge, so the lower one may not take its block.
            play.Run("swipe up", "wait 1");
            Assert.Equal(new[] { 1, 8 }, On("Slime"));
        }
    }
    #endregion

    // The blocks that the characters of that name are drawn on.
    private static int[] On(string name)
    {
        // Each character counts once, at the Block it is parented under, so Greedy's four-block
        // body gives the single number 15; sorting fixes the order.
        return Character.CharacterList.Where(c => c.name == name)
            .Select(c => c.GetComponentInParent<Block>().BlockNum).OrderBy(n => n).ToArray();
    }

    // The blocks that hold the character of that name.
    private static int[] Covered(string name)
    {
        // Reads each block's ContiansCharacter list instead, so a wide body lists every block it
        // holds; blocks taken out of BlockDictionary are not seen.
        return Block.BlockDictionary.Values.Where(b => b.ContiansCharacter.Any(c => c.name == name))
            .Select(b => b.BlockNum).OrderBy(n => n).ToArray();
    }

    private static string Mp()
    {
        return Play.Find("Mp").GetComponent<Text>().text;
    }

    // Level 1's hero between blocks 3 and 10, one MP a move.
    private static void UpAndDown(Play play, int moves)
    {
        // Slime starts on 3, so after an even count it is back on 3 and after an odd count on 10,
        // each move costing one MP.
        for (int i = 0; i < moves; i++)
        {
            play.Run(i % 2 == 0 ? "swipe down" : "swipe up", "wait 0.5");
        }
    }
}
