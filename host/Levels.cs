using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The levels, as the Resources folder would hold them: "Levels/LevelN" (the intro scene and the
/// play part), "Levels/OnlyLevels/OnlyLevelN" (the play part, for a reset) and
/// "Levels/EasyLevels/EasyLevelN" (the easy play part).
/// </summary>
public static partial class Host
{
    private static GameObject wall;
    private static GameObject buttonImage;
    private static GameObject stars;

    // Grid letters, 7 a row: '.' a block, '#' a disabled block, 'H' the hero, 'L' LuciSlime,
    // 'K' SlimeKnight, 'Y' YellowHair, 'G' Greedy (its lower-left block), 'S' a stair,
    // 'C' a treasure chest, 'B' a block button that walls off block 12.
    private static void RegisterLevels()
    {
        wall = Make("BlockWall", assets);
        Picture(wall, "BlockWall");
        buttonImage = Make("BlockButtonImage", assets);
        Picture(buttonImage, "BlockButton");
        stars = Make("Stars", assets, 0, 0.5f);
        Picture(stars, "Stars");
        stars.AddComponent<Quanquan>();
        EndsItself(stars, 1);

        Action intro = Level(1, new[] { "..H.S..", "......." }, new[] { "..HS...", "......." });
        Say(intro, "Slime", "Normal", "今天天气真好。", false);
        Say(intro, "Witch", "Normal", "小史莱姆，你要去哪里？", false);
        Say(intro, "Slime", "Surprised", "去塔顶！", true);
        foreach (ExpressionType type in new[] { ExpressionType.ExclamatoryMark, ExpressionType.FlashLight, ExpressionType.Chains, ExpressionType.Music, ExpressionType.Sweat })
        {
            Emote(intro, "Slime", type);
        }
        Camera(intro, CameraMoveType.MoveToCharacter, "Slime", 0);
        Camera(intro, CameraMoveType.MoveToBlock, "", 5);
        Camera(intro, CameraMoveType.MoveToZero, "", 0);
        Act(intro, UniversalCharacterAction.LookArround, "Slime", MovemontDirection.MoveDown);
        Act(intro, UniversalCharacterAction.FaceTo, "Slime", MovemontDirection.ToLeft);
        intro = Level(2, new[] { "H......", "..S..BL" }, new[] { "HS.....", ".....BL" });
        Say(intro, "LuciSlime", "Normal", "我又迷路了……", false);
        Act(intro, UniversalCharacterAction.Move, "Slime", MovemontDirection.MoveDown);
        intro = Level(3, new[] { "K......", "HC.S..." }, new[] { "K......", "HS....." });
        Say(intro, "SlimeKnight", "Normal", "我来保护你！", false);
        intro = Level(4, new[] { "H.S.#Y.", "H.S...." }, new[] { "HS..#Y.", "HS....." });
        Say(intro, "YellowHair", "Normal", "哼。", false);
        intro = Level(5, new[] { ".......", ".......", "G.H...S" }, new[] { ".......", ".......", "G.HS..." });
        Say(intro, "Greedy", "Normal", "这些都是我的！", false);
        Act(intro, UniversalCharacterAction.GreedyShowCD, "Greedy", MovemontDirection.MoveDown);
        Say(intro, "Greedy", "Happy", "再走十步，我就跳过去！", false);
        Act(intro, UniversalCharacterAction.GreedyHideCD, "Greedy", MovemontDirection.MoveDown);
        Act(intro, UniversalCharacterAction.GreedyJump, "Greedy", MovemontDirection.MoveDown);
        // The rest of the tower: one small layout, with no intro lines.
        for (int n = 6; n <= TotalLevel; n++)
        {
            Level(n, new[] { "H.S....", "......." }, new[] { "HS.....", "......." });
        }
    }

    // The level's root with its intro scene, which the editor's Add items then fill.
    private static Action Level(int n, string[] rows, string[] easyRows)
    {
        GameObject root = Make("Level" + n, assets);
        root.tag = "TotlaLevel";
        root.AddComponent<LevelDirector>();
        OnlyLevel("OnlyLevel" + n, root, rows);
        Resources.Register("Levels/Level" + n, root);
        Resources.Register("Levels/OnlyLevels/OnlyLevel" + n, OnlyLevel("OnlyLevel" + n, assets, rows));
        Resources.Register("Levels/EasyLevels/EasyLevel" + n, OnlyLevel("EasyLevel" + n, assets, easyRows));
        return root.AddComponent<Action>();
    }

    private static void Say(Action intro, string speaker, string portrait, string content, bool amazing)
    {
        intro.AddDialogue();
        DialogueAction line = intro.DialogueActionList[intro.DialogueActionList.Count - 1];
        line.Speaker = speaker;
        line.CharacterPortrait = portrait;
        line.Content = content;
        line.IsAmazingBox = amazing;
    }

    private static void Emote(Action intro, string who, ExpressionType type)
    {
        intro.AddExpression();
        ExpressionAction emote = intro.ExpressionActionList[intro.ExpressionActionList.Count - 1];
        emote.ExpressionCharacterName = who;
        emote.expressionName = type;
    }

    private static void Camera(Action intro, CameraMoveType type, string who, int block)
    {
        intro.AddCameraMovement();
        CameraMoveAction move = intro.CameraMoveActionList[intro.CameraMoveActionList.Count - 1];
        move.cameraMoveType = type;
        move.CharacterName = who;
        move.BlockNum = block;
    }

    private static void Act(Action intro, UniversalCharacterAction what, string who, MovemontDirection direction)
    {
        intro.AddCharacterAction();
        CharacterAction act = intro.CharacterActionList[intro.CharacterActionList.Count - 1];
        act.universalCharacterAction = what;
        act.Actor = who;
        act.MoveDirection = direction;
        act.FaceToDirection = direction;
    }

    // The play part: rows of blocks, with the characters, stairs and the rest on their blocks.
    private static GameObject OnlyLevel(string name, GameObject parent, string[] rows)
    {
        GameObject only = Make(name, parent);
        only.tag = "OnlyLevel";
        List<Row> rowList = new List<Row>();
        for (int r = 0; r < rows.Length; r++)
        {
            GameObject row = Make("Row" + (r + 1), only);
            rowList.Add(Add<Row>(row, "RowNum", r + 1));
            for (int c = 0; c < 7; c++)
            {
                char letter = rows[r][c];
                int num = r * 7 + c + 1;
                GameObject block = Make("Block" + num, row, c - 3, 1 - r);
                Picture(block, "Block");
                Add<Block>(block, "Stat", letter == '#' ? BlockStat.Disable : BlockStat.Enable, "BlockNum", num);
                switch (letter)
                {
                    case 'H':
                        Actor<Character>(block, "Slime", CharacterType.Hero, num);
                        break;
                    case 'L':
                        Actor<LuciSlime>(block, "LuciSlime", CharacterType.LuciSlime, num, "FindWayAnimationTime", 0.3f, "FindWayDeltaTime", 0.1f);
                        break;
                    case 'K':
                        Facing(Actor<SlimeKnight>(block, "SlimeKnight", CharacterType.SlimeKnight, num));
                        break;
                    case 'Y':
                        Facing(Actor<YellowHair>(block, "YellowHair", CharacterType.YellowHair, num));
                        break;
                    case 'G':
                        Greedy greedy = Actor<Greedy>(block, "Greedy", CharacterType.Greedy, num, "Stars", stars, "ZeroPosition", new Vector3(0.5f, 0.5f, 0));
                        GameObject cd = Make("CD", greedy.gameObject, 0, 1.2f);
                        cd.AddComponent<TextMesh>();
                        cd.AddComponent<UnityEngine.Rendering.SortingGroup>();
                        break;
                    case 'S':
                        Picture(Make("Stair", block), "Stair").gameObject.AddComponent<Stairs>();
                        break;
                    case 'C':
                        Add<TreasureChest>(Picture(Make("Chest", block), "ChestClosed").gameObject, "OpenImage", Sprite("ChestOpen"), "CloseImage", Sprite("ChestClosed"));
                        break;
                    case 'B':
                        Add<BlockButton>(block, "TargetBlockNum", 12, "BlockImage", wall, "BlockButtonImage", buttonImage);
                        break;
                }
            }
        }
        Add<Blocks>(only, "BlocksWide", 7, "BlocksHeight", rows.Length, "LimitSteps", 35, "RowList", rowList, "RowMoveSpeed", 8f);
        return only;
    }

    // A character tagged Actor, standing on its block as the editor's SetCharacterInEditor puts it.
    private static T Actor<T>(GameObject block, string name, CharacterType type, int num, params object[] fields) where T : Character
    {
        GameObject g = Make(name, block, 0, 0.3f);
        g.tag = "Actor";
        Picture(g, name + "Down");
        object[] common = { "CharacterName", name, "characterType", type, "PositionNum", num, "ZeroPosition", new Vector3(0, 0.3f, 0),
            "a", 1f, "ShakeTime", 0.2f, "ShakeAmount", 0.05f, "ToDownImage", Sprite(name + "Down"), "ToUpImage", Sprite(name + "Up"),
            "ToLeftImage", Sprite(name + "Left"), "ToRightImage", Sprite(name + "Right") };
        return Add<T>(g, common.Concat(fields).ToArray());
    }

    private static void Facing(Character c)
    {
        foreach (string side in new[] { "FaceDownPosition", "FaceUpPosition", "FaceLeftPosition", "FaceRightPosition" })
        {
            Set(c, side, new Vector3(0, 0.3f, 0));
        }
    }
}
