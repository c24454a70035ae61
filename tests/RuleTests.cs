/*
 * Tests the game's rules by calling its models and matchers directly instead of going through the
 * UI. The rules covered are match shapes and the special pieces they make, the area each special
 * clears, how the elimination manager plans and runs a clear, column value queues with step-back,
 * level locks with stars and scores, counts kept in PlayerPrefs, and what follows an ended
 * elimination. Board tests start the game with seed 3, enter level 1 and then overwrite the board
 * through Board. Model tests call Fresh instead and never start the engine. In every cell string,
 * a piece is written as row*10+column, so "23" means row 2, column 3.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalsaLio;
using UnityEngine;
using Xunit;

public class RuleTests
{
    private static XiaoChuQizi At(int r, int c) { return Play.At(r, c); }

    private static void NewGame()
    {
        // The callback runs after Play's own InitState(1) and before the scene starts, so seed 3
        // replaces it for everything the game draws while loading.
        Play.Start(() => Random.InitState(3));
        Play.EnterLevel(1);
    }

    private static void Fresh()
    {
        // Statics are reset and PlayerPrefs points at a new, empty folder, so each model test
        // starts with no saved keys and no running scene.
        Play.ResetStatics();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "rule-" + System.Guid.NewGuid().ToString("N"));
    }

    // A checkerboard of 1 and 2, with value 4 on the given (row, column) pairs.
    private static void Board(params int[] cells)
    {
        // (r + c) % 2 + 1 gives 1 at (0,0), 2 at (0,1) and 2 at (1,0), so no two neighbours share
        // a value and nothing matches until pieces are set to value 4.
        for (int r = 0; r < 7; r++)
        {
            for (int c = 0; c < 10; c++)
            {
                At(r, c).SetType(QiziType.NORMAL, (r + c) % 2 + 1);
            }
        }
        // Cells are read in pairs, so the array must hold an even count: Board(2, 3, 2, 4) sets
        // (2,3) and (2,4) to value 4.
        for (int i = 0; i < cells.Length; i += 2)
        {
            At(cells[i], cells[i + 1]).SetType(QiziType.NORMAL, 4);
        }
    }

    private static string Cells(List<XiaoChuQizi> m)
    {
        // Sorting makes the string independent of the match list's order; (0,8) prints as "8" and
        // (3,4) as "34".
        return string.Join(" ", m.Select(q => q.Row * 10 + q.Column).OrderBy(x => x));
    }

    private static string Match(int r, int c)
    {
        // NormalMatch gives null when nothing matches (checked directly in the first test), and
        // Select throws on a null list, so this helper is only used where a match exists.
        return Cells(EliminationMatch.Instance.NormalMatch(At(r, c), out _));
    }

    private static string Specials()
    {
        // Lists each cell that is not NORMAL or has isSynthesisType set, in row-major order; an
        // empty string means the match made no special piece.
        var s = new List<string>();
        for (int r = 0; r < 7; r++)
        {
            for (int c = 0; c < 10; c++)
            {
                if (At(r, c).qiziType != QiziType.NORMAL || At(r, c).isSynthesisType)
                {
                    s.Add(r + "," + c + " " + At(r, c).qiziType + " " + At(r, c).isSynthesisType);
                }
            }
        }
        return string.Join("; ", s);
    }

    private static string Band(int r, int c, QiziType type)
    {
        // Each call clears the board to the checkerboard first, so earlier specials do not widen
        // the band.
        Board();
        At(r, c).SetType(type);
        var m = EliminationMatch.Instance.SpecialLineBoomMatch(At(r, c), At(r, c), out _, out int a, out int b);
        // Gives both out values, the distinct rows (HOR_LINE) or columns (VER_LINE) covered, and
        // the piece count; Band(3, 5, HOR_LINE) covers rows 2 to 5, four full rows of 10, so it
        // reads "2 5 2345 40".
        return a + " " + b + " " + string.Concat(m.Select(q => type == QiziType.HOR_LINE ? q.Row : q.Column).Distinct().OrderBy(x => x)) + " " + m.Count;
    }

    [Fact]
    public void MatchShapesMakeTheirSpecialPieceAndSpecialsCoverTheirArea()
    {
        NewGame();
        QipanView v = Play.Game().qipanView;
        // Both are cleared so that no swap decides where a special piece lands; ObjEnd is set
        // later to steer the HOR_LINE to (2,5).
        v.ObjBegin = v.ObjEnd = null;
        Board(0, 0, 0, 1, 0, 2);
        // (1,1) holds value 1 and touches no run of three, so there is no match; a plain run of
        // three makes no special piece.
        Assert.Null(EliminationMatch.Instance.NormalMatch(At(1, 1), out _));
        Assert.Equal("0 1 2", Match(0, 1));
        Assert.Equal("", Specials());

        // A horizontal run of four puts a HOR_LINE at ObjEnd with isSynthesisType true; when the
        // run already holds a special, as (2,6) does next, no new piece is made and the old one
        // keeps false.
        Board(2, 3, 2, 4, 2, 5, 2, 6);
        v.ObjEnd = At(2, 5);
        Assert.Equal("23 24 25 26", Match(2, 3));
        Assert.Equal("2,5 HOR_LINE True", Specials());
        Board(2, 3, 2, 4, 2, 5, 2, 6);
        At(2, 6).SetType(QiziType.VER_LINE);
        Assert.Equal("23 24 25 26", Match(2, 3));
        Assert.Equal("2,6 VER_LINE False", Specials());
        v.ObjEnd = null;
        // With ObjEnd null, the VER_LINE from a vertical four lands on the top cell (0,8), not on
        // the matched piece (1,8).
        Board(0, 8, 1, 8, 2, 8, 3, 8);
        Assert.Equal("8 18 28 38", Match(1, 8));
        Assert.Equal("0,8 VER_LINE True", Specials());

        // Five in a row makes a SUPER on the middle cell; a row of five crossed by a column of
        // three makes it on the crossing cell and clears all 7.
        Board(5, 0, 5, 1, 5, 2, 5, 3, 5, 4);
        Assert.Equal("50 51 52 53 54", Match(5, 0));
        Assert.Equal("5,2 SUPER True", Specials());
        Board(3, 0, 3, 1, 3, 2, 3, 3, 3, 4, 2, 2, 4, 2);
        Assert.Equal("22 30 31 32 33 34 42", Match(3, 0));
        Assert.Equal("3,2 SUPER True", Specials());
        Board(3, 0, 3, 1, 3, 2, 3, 3, 3, 4, 2, 2, 4, 2);
        At(2, 2).SetType(QiziType.VER_LINE);
        Assert.Equal("22 30 31 32 33 34 42", Match(3, 0));

        // An L of three by three makes a BOOM at its corner (6,0), and a T makes one at its
        // junction (3,3); an existing special in the L again suppresses the new piece.
        Board(6, 0, 6, 1, 6, 2, 5, 0, 4, 0);
        Assert.Equal("40 50 60 61 62", Match(6, 2));
        Assert.Equal("6,0 BOOM True", Specials());
        Board(6, 0, 6, 1, 6, 2, 5, 0, 4, 0);
        At(4, 0).SetType(QiziType.VER_LINE);
        Assert.Equal("40 50 60 61 62", Match(6, 2));
        Assert.Equal("4,0 VER_LINE False", Specials());
        Board(3, 2, 3, 3, 3, 4, 4, 3, 5, 3);
        Assert.Equal("32 33 34 43 53", Match(5, 3));
        Assert.Equal("3,3 BOOM True", Specials());

        Board();
        foreach (int rc in new[] { 34, 0, 69 })
        {
            At(rc / 10, rc % 10).SetType(QiziType.BOOM);
        }
        // The BOOM area is the 13 cells within two steps (row plus column distance) of (3,4). At
        // corners it is clipped to 6 cells, as the (0,0) and (6,9) cases show.
        Assert.Equal("14 23 24 25 32 33 34 35 36 43 44 45 54", Cells(EliminationMatch.Instance.SpecialMatch(At(3, 4), out var t)));
        Assert.Equal(EliminationType.BOOM, t);
        Assert.Equal("0 1 2 10 11 20", Cells(EliminationMatch.Instance.SpecialMatch(At(0, 0), out _)));
        Assert.Equal("49 58 59 67 68 69", Cells(EliminationMatch.Instance.SpecialMatch(At(6, 9), out _)));

        // A band is four lines wide. Near an edge it moves onto the board: at row 0 the out values
        // read -1 2, yet rows 0 to 3 are covered. A column band covers 4 × 7 = 28 pieces.
        Assert.Equal("-1 2 0123 40", Band(0, 5, QiziType.HOR_LINE));
        Assert.Equal("2 5 2345 40", Band(3, 5, QiziType.HOR_LINE));
        Assert.Equal("5 8 3456 40", Band(6, 5, QiziType.HOR_LINE));
        Assert.Equal("-1 2 0123 28", Band(3, 0, QiziType.VER_LINE));
        Assert.Equal("8 11 6789 28", Band(3, 9, QiziType.VER_LINE));
        // With the row above (column left of) an edge line empty, the band stays on the board.
        for (int i = 0; i < 10; i++)
        {
            // i % 7 walks rows 0 to 6, so row 5 and column 8 are emptied. (3,9) is still the
            // VER_LINE from the last Band call, because no Board runs in between.
            v.qiziArr[5][i] = null;
            v.qiziArr[i % 7][8] = null;
        }
        At(6, 5).SetType(QiziType.HOR_LINE);
        Assert.Equal("46", string.Concat(EliminationMatch.Instance.SpecialLineBoomMatch(At(6, 5), At(6, 5), out _, out _, out _).Select(q => q.Row).Distinct()));
        Assert.Equal("79", string.Concat(EliminationMatch.Instance.SpecialLineBoomMatch(At(3, 9), At(3, 9), out _, out _, out _).Select(q => q.Column).Distinct()));
    }

    [Fact]
    public void ManagerKeepsEarliestPlanFiresASuperOnceAndFinishesAfterTheLastPiece()
    {
        NewGame();
        EliminationManager em = EliminationManager.Instance;
        Dictionary<XiaoChuQizi, EliminationInfo> d = em.eliminationInfoDic;
        // Plans are seeded by hand for the three matched cells. The asserts show that the other
        // cells keep their same plan objects and that (0,1) is replaced by start 0.1, time 0,
        // NORMAL. A second identical call returns false.
        Board(0, 0, 0, 1, 0, 2);
        var tie = new EliminationInfo { startTime = 0.2f, eliminationType = EliminationType.BOOM };
        var early = new EliminationInfo { startTime = 0.15f };
        d[At(0, 0)] = tie;
        d[At(0, 1)] = new EliminationInfo { startTime = 0, eliminationTime = 1.5f, eliminationType = EliminationType.SUPER };
        d[At(0, 2)] = early;
        Assert.True(em.CalculateNormalElimination(At(0, 1), 0.1f));
        Assert.Same(tie, d[At(0, 0)]);
        Assert.Same(early, d[At(0, 2)]);
        Assert.Equal((0.1f, 0f, EliminationType.NORMAL), (d[At(0, 1)].startTime, d[At(0, 1)].eliminationTime, d[At(0, 1)].eliminationType));
        Assert.False(em.CalculateNormalElimination(At(0, 1), 0.1f));

        d.Clear();
        XiaoChuQizi s = At(3, 3);
        s.SetType(QiziType.SUPER);
        d[s] = new EliminationInfo { startTime = 5, eliminationType = EliminationType.SUPER };
        // A SUPER already planned as SUPER is not planned again and its start 5 stays. Once its
        // plan has another type, the call succeeds and replans it at 0 as SUPER.
        Assert.False(em.CalculateSpecialElimination(s, 0));
        Assert.Single(d);
        Assert.Equal(5, d[s].startTime);
        d[s] = new EliminationInfo { startTime = 5 };
        Assert.True(em.CalculateSpecialElimination(s, 0));
        Assert.Equal((0f, EliminationType.SUPER), (d[s].startTime, d[s].eliminationType));

        d.Clear();
        Board(0, 0, 0, 1, 0, 2);
        em.CalculateNormalElimination(At(0, 0), 0);
        int calls = 0;
        em.ExecuteElimination(() => calls++);
        // ExecuteElimination works frame by frame. The callback must not run while any plan is
        // left, and it must run exactly once, even after three more seconds.
        for (int i = 0; i < 90 && d.Count > 0; i++)
        {
            Assert.Equal(0, calls);
            EngineHost.RunFrames(1);
        }
        Assert.Empty(d);
        Assert.Equal(1, calls);
        EngineHost.Wait(3);
        Assert.Equal(1, calls);

        // A run of three supers fires each of them, and the plan still finishes.
        foreach (int c in new[] { 0, 1, 2 })
        {
            At(6, c).SetType(QiziType.SUPER);
        }
        em.CalculateNormalElimination(At(6, 0), 0);
        em.ExecuteElimination(() => calls++);
        EngineHost.Wait(10);
        // calls reaches 2, so the second plan's callback ran once after all three supers had fired
        // and the dictionary emptied.
        Assert.Equal((0, 2), (d.Count, calls));
    }

    private static GuanjiaModel Record(int seed)
    {
        Fresh();
        // Seeding right before Init makes the same seed build the same queue data, since no
        // Play.Start reseeds here.
        Random.InitState(seed);
        GuanjiaModel g = Singleton<LevelDB>.Instance.GetRecord(0);
        g.Init();
        return g;
    }

    [Fact]
    public void ColumnQueuesAdvanceOnlyOnGetAndStepBackRestoresRecordedPositions()
    {
        GuanjiaModel g = Record(1);
        for (int i = 0; i < 100; i++)
        {
            // Position i holds 1000 + i. The asserts show the index is queue position × 10 +
            // column: PreviewItemValue(3, 2) reads index 23, or column 3 at position 2.
            g.SetQiziValue(i, 1000 + i);
        }
        Assert.Equal(1023, g.PreviewItemValue(3, 2, out int ix));
        Assert.Equal(23, ix);
        // Only GetItemValue advances column 3 (1003, then 1013). Previewing with offset 1
        // afterwards reads 1033, so the offset counts from the column's next position. Column 4
        // keeps its own position.
        Assert.Equal(1003, g.GetItemValue(3, out ix));
        Assert.Equal(3, ix);
        Assert.Equal(1013, g.GetItemValue(3, out ix));
        Assert.Equal(1033, g.PreviewItemValue(3, 1, out _));
        Assert.Equal(1004, g.GetItemValue(4, out _));

        g.RecordCurrentDataState();
        g.GetItemValue(3, out _);
        g.GetItemValue(4, out _);
        // StepBack returns both columns to the recorded positions (3 stays at 1023, 4 at 1014) and
        // uses up the only record.
        g.StepBack();
        Assert.False(g.HasHistoryRecord());
        Assert.Equal(1023, g.GetItemValue(3, out _));
        Assert.Equal(1014, g.GetItemValue(4, out _));

        g.RecordCurrentDataState();
        g.GetItemValue(3, out _);
        g.RecordCurrentDataState();
        // Cancel drops the newest record, so StepBack returns column 3 to position 3 (1033). The
        // last StepBack finds no record and leaves position 4 alone, so 1043 comes next.
        g.CancelRecordCurrentDataState();
        g.StepBack();
        Assert.Equal(1033, g.GetItemValue(3, out _));
        g.StepBack();
        Assert.Equal(1043, g.GetItemValue(3, out _));
    }

    [Fact]
    public void BuiltDataHasNoThreeInARowAlongRowsOrColumnQueues()
    {
        for (int seed = 1; seed <= 3; seed++)
        {
            GuanjiaModel g = Record(seed);
            var v = new int[180, 10];
            // Covers 180 positions in each of 10 columns: each value is 1, 2, 4 or 8, and no three
            // equal values sit side by side at one position or one after another down a column
            // queue.
            for (int p = 0; p < 180; p++)
            {
                for (int c = 0; c < 10; c++)
                {
                    v[p, c] = g.PreviewItemValue(c, p, out _);
                    Assert.Contains(v[p, c], new[] { 1, 2, 4, 8 });
                    Assert.False(c >= 2 && v[p, c] == v[p, c - 1] && v[p, c] == v[p, c - 2], "row " + p + " col " + c);
                    Assert.False(p >= 2 && v[p, c] == v[p - 1, c] && v[p, c] == v[p - 2, c], "col " + c + " pos " + p);
                }
            }
        }
    }

    private static string Locks(LevelModel m)
    {
        // One character per level, 1 for locked.
        return string.Concat(m.levelDesArr.Select(l => l.isLock ? 1 : 0));
    }

    [Fact]
    public void LevelOpensAfterThePreviousPassAndKeepsBestStarsAndScore()
    {
        Fresh();
        PlayerPrefs.SetInt("isPass_2", 1);
        PlayerPrefs.SetInt("starCount_2", 2);
        LevelModel m = JsonModel.CreateJsonModel<LevelModel>("Model/model_level");
        // Level 1 is always open, and any other level opens when the level before it passed.
        // isPass_2 therefore opens level 3 while level 2 stays locked, and starCount_2 is read
        // into the second entry.
        Assert.Equal("010111111111", Locks(m));
        Assert.Equal(2, m.levelDesArr[1].starCount);

        m.SetPassLevel(1, 2, 500);
        Assert.Equal("000111111111", Locks(m));
        // A worse result (1 star, 300) leaves the saved 2 stars and 500. A better one (3, 900)
        // replaces both in PlayerPrefs and in the model.
        m.SetPassLevel(1, 1, 300);
        Assert.Equal((2, 500, 2), (PlayerPrefs.GetInt("starCount_1"), PlayerPrefs.GetInt("score_1"), m.levelDesArr[0].starCount));
        m.SetPassLevel(1, 3, 900);
        Assert.Equal((3, 900, 3), (PlayerPrefs.GetInt("starCount_1"), PlayerPrefs.GetInt("score_1"), m.levelDesArr[0].starCount));

        // Passing with 0 stars sets isPass_4 and opens level 5, but writes no star or score key.
        m.SetPassLevel(4, 0, 0);
        Assert.Equal((1, -1, -1), (PlayerPrefs.GetInt("isPass_4"), PlayerPrefs.GetInt("starCount_4", -1), PlayerPrefs.GetInt("score_4", -1)));
        Assert.Equal("000101111111", Locks(m));
    }

    [Fact]
    public void ItemAndUserCountsComeFromAndGoToPlayerPrefs()
    {
        Fresh();
        var u = new UserModel();
        u.Init();
        // With no saved keys, Init gives 30 of 30 energy and 0 coins, and it writes energy 30
        // back.
        Assert.Equal((30, 30, 0, 30), (u.TotalEnergy, u.CurrentEnergy, u.CoinCount, PlayerPrefs.GetInt("energy", -1)));
        PlayerPrefs.SetInt("energy", 12);
        PlayerPrefs.SetInt("coinCount", 77);
        u = new UserModel();
        u.Init();
        Assert.Equal((30, 12, 77), (u.TotalEnergy, u.CurrentEnergy, u.CoinCount));

        PlayerPrefs.SetInt("bag_item_7", 2);
        ItemModel items = JsonModel.CreateJsonModel<ItemModel>("Model/model_item");
        Item step = items.GetItem(4);
        Assert.Equal((2, 0), (items.GetItem(7).count, step.count));
        // Using an item with count 0 fails whether it is given by id or by object, and no key is
        // written. A successful use decrements the count and saves it.
        Assert.False(items.UseItem(4));
        Assert.False(items.UseItem(step));
        Assert.Equal(-1, PlayerPrefs.GetInt("bag_item_4", -1));
        Assert.True(items.UseItem(7));
        Assert.Equal((1, 1), (items.GetItem(7).count, PlayerPrefs.GetInt("bag_item_7")));
        items.AddItem(step, 3);
        Assert.Equal((3, 3), (step.count, PlayerPrefs.GetInt("bag_item_4")));
        items.RemoveItem(step, 2);
        Assert.True(items.UseItem(step));
        Assert.Equal((0, 0), (step.count, PlayerPrefs.GetInt("bag_item_4")));

        // bag_item_7 holds 1 at this point, yet a model built from JSON with count 5 keeps 5 after
        // Init.
        ItemModel table = LitJson.JsonMapper.ToObject<ItemModel>("{\"Items\":[{\"id\":7,\"count\":5}]}");
        table.Init();
        Assert.Equal(5, table.GetItem(7).count);
    }

    [Fact]
    public void AfterAnEliminationTheLevelPassesFailsOrGoesOn()
    {
        NewGame();
        MainController game = Play.Game();
        QipanView v = game.qipanView;
        GameObject fail = Play.Find("Canvas/Panel Not Pass Level(Clone)");
        void Ended(int moves, int done, bool exchange)
        {
            // The first task is complete and the second has done of 12. One frame after
            // ONCE_ELIMINATION_ENDED, the asserts read the outcome.
            v.enableExchange = exchange;
            game.guanjiaModel.Moves = moves;
            game.guanjiaModel.TaskArr = new[]
            {
                new GuanjiaModel.Task { value = 1, totalCount = 12, eliminateCount = 12 },
                new GuanjiaModel.Task { value = 2, totalCount = 12, eliminateCount = done },
            };
            Singleton<MessageManager>.Instance.SendMessage("ONCE_ELIMINATION_ENDED");
            EngineHost.RunFrames(1);
        }
        // With 5 moves left and 11 of 12 done, swaps are enabled again. At -1 moves nothing
        // happens; at 0 the fail panel opens. With every task done, swaps stay off and the pass
        // panel shows after 20 seconds.
        Ended(5, 11, false);
        Assert.True(v.enableExchange);
        Ended(-1, 11, false);
        Assert.False(v.enableExchange);
        Assert.False(fail.activeSelf);
        Ended(0, 11, false);
        Assert.True(fail.activeSelf);
        Assert.False(v.enableExchange);

        fail.SetActive(false);
        Ended(2, 12, true);
        Assert.False(v.enableExchange);
        EngineHost.Wait(20);
        Assert.False(fail.activeSelf);
        Assert.True(Play.Find("Canvas/Panel Pass Level(Clone)").activeSelf);
    }

    [Fact]
    public void ThePassBonusDrawsFromEveryNormalPiece()
    {
        NewGame();
        Board();
        Play.Game().guanjiaModel.Moves = 69;
        List<XiaoChuQizi> picked = null;
        // The handler is added before the bind method is called directly, so the list the game
        // sends is caught. With 69 moves on a board of 70 normal pieces, 69 are drawn and the
        // bottom-right piece can be among them.
        Singleton<MessageManager>.Instance.AddMessageHandler("PASS_LEVEL_FASHE_QIZI", objs => picked = (List<XiaoChuQizi>)objs[0]);
        Play.Game().qipanView.OnEliminationAfterPassLevel_MsgBind();
        Assert.Equal(69, picked.Count);
        Assert.Contains(At(6, 9), picked);
    }
}
