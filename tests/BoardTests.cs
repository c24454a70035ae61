/*
 * Plays the match-three board headless through the Play and EngineHost helpers and checks swaps,
 * clears, special pieces, boosters, goals and the end-of-level panels. Each test first calls
 * Enter, which seeds Random with 7 and enters a level. Lay then overwrites the 7-by-10 board with
 * a fixed pattern plus chosen cells, and a swap or booster click acts on it before EngineHost.Wait
 * advances simulated seconds. Assertions read pieces by row-major index (row * 10 + column), UI
 * texts by hierarchy path, the level's GuanjiaModel and PlayerPrefs. A piece counts as cleared
 * once its UI is null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BoardTests
{
    private const string Task = "Canvas/Panel Task(Clone)/";
    /// <summary>
    /// Each row alternates two values and each column cycles 1, 2, 4, 8. So no three equal pieces
    /// line up either way, and Base[r][c] is the value at row r, column c.
    /// </summary>
    private static readonly string[] Base = { "1414141414", "2828282828", "4141414141", "8282828282", "1414141414", "2828282828", "4141414141" };

    /// <summary>
    /// Random is seeded inside the callback handed to Play.Start, alongside any extra setup such as
    /// bag items or coins, so runs repeat. The returned model is the one later asserts read and
    /// tests edit.
    /// </summary>
    private static GuanjiaModel Enter(int level, System.Action beforeStart = null)
    {
        Play.Start(() =>
        {
            Random.InitState(7);
            beforeStart?.Invoke();
        });
        Play.EnterLevel(level);
        return Play.Game().guanjiaModel;
    }

    /// <summary>Lays a board with no run of three, then the given cells as (row, column, value) triples.</summary>
    private static List<XiaoChuQizi> Lay(params int[] cells)
    {
        for (int i = 0; i < 70; i++)
        {
            // i / 10 is the row and i % 10 the column, so i = 23 is row 2, column 3. Subtracting
            // '0' turns the digit character into its number.
            Play.At(i / 10, i % 10).SetType(QiziType.NORMAL, Base[i / 10][i % 10] - '0');
        }
        for (int i = 0; i < cells.Length; i += 3)
        {
            Play.At(cells[i], cells[i + 1]).SetType(QiziType.NORMAL, cells[i + 2]);
        }
        // One frame runs before the pieces are captured. The returned list is indexed by starting
        // cell, so old[52] stays the piece first at (5,2) even after it moves.
        EngineHost.RunFrames(1);
        return Cells().ToList();
    }

    /// <summary>
    /// Unlike Lay's snapshot, this re-reads the board each time it is enumerated, so comparing it
    /// with a snapshot shows which cells changed.
    /// </summary>
    private static IEnumerable<XiaoChuQizi> Cells() { return Enumerable.Range(0, 70).Select(i => Play.At(i / 10, i % 10)); }

    /// <summary>
    /// The wait goes to EngineHost.Wait after the swap. Tests shorten it to check a state part-way,
    /// before waiting the rest.
    /// </summary>
    private static void Swap(int r, int c, int r2, int c2, float wait = 10)
    {
        Play.Swap(Play.At(r, c), Play.At(r2, c2));
        EngineHost.Wait(wait);
    }

    private static bool Gone(XiaoChuQizi q) { return q.UI == null; }

    [Fact]
    public void SwapOfNeighboursClearsRunDropsRefillsCascadesAndSpendsAMoveOnlyWhenItClears()
    {
        GuanjiaModel g = Enter(1);
        // (5,1) becomes 4 and (4,1), (4,2) become 8. Swapping (5,1) with (6,1) makes 4, 4, 4
        // across row 6. Once pieces fall a row, the two 8s land at (5,1), (5,2) beside the 8 at
        // (5,3), and that row clears as a cascade.
        List<XiaoChuQizi> old = Lay(5, 1, 4, 4, 1, 8, 4, 2, 8);
        // The 2 at (5,0) sits above the cleared (6,0), so the drop must bring this same piece
        // there.
        XiaoChuQizi drop = Play.At(5, 0);
        // (3,2) and (4,3) are diagonal. The 1 and 4 at (0,0) and (0,1) form no run when exchanged.
        // So neither swap may change the board or spend a move.
        Swap(3, 2, 4, 3, 0);
        Swap(0, 0, 0, 1, 2);
        Assert.Equal(old, Cells());
        Assert.Equal("20", Play.Text(Task + "Text moves"));
        // These are captured before the swap: the three 4s of row 6 (the one at (5,1) moves down)
        // and the three 8s of the cascade.
        XiaoChuQizi[] cleared = { Play.At(6, 0), Play.At(5, 1), Play.At(6, 2), Play.At(4, 1), Play.At(4, 2), Play.At(5, 3) };
        Swap(5, 1, 6, 1, 1);
        Assert.Equal(19, g.Moves);
        Assert.Equal("19", Play.Text(Task + "Text moves"));
        EngineHost.Wait(9);
        Assert.All(cleared, q => Assert.True(Gone(q)));
        Assert.Same(drop, Play.At(6, 0));
        // Row r sits at qipanView.Y + 732 - 120 * r, so row 6 is Y + 12. The final 1 is the
        // assert's decimal precision.
        Assert.Equal(Play.Game().qipanView.Y + 12, drop.UI.transform.localPosition.y, 1);
        // Columns 0 to 2 each lost pieces, so their top cells hold pieces absent from the
        // snapshot.
        Assert.All(new[] { 0, 1, 2 }, c => Assert.DoesNotContain(Play.At(0, c), old));
        Assert.True(Play.Game().qipanView.enableExchange);
    }

    [Fact]
    public void ClearedGoalPiecesRaiseTheirCountsAndFloatingScoresAddUp()
    {
        GuanjiaModel g = Enter(1);
        // Row 0 becomes 2, 2, 1 and row 1 becomes 1, 1, 2. The swap therefore clears three 2s and
        // three 1s, giving each goal 3 and the score 6 * 10 = 60.
        Lay(0, 0, 2, 0, 1, 2, 1, 0, 1, 1, 1, 1);
        Swap(0, 2, 1, 2);
        Assert.Equal("3 / 12", Play.Text(Task + "Panel task/qizi 1"));
        Assert.Equal("3 / 12", Play.Text(Task + "Panel task/qizi 2"));
        Assert.Equal(60, g.CurrentScore);
        // Row 6 becomes 4, 4, 1, 1, 4, 1, 4, 1, 4, 1 with a 4 above the 1 at (6,2), and the piece
        // at (6,0) becomes a horizontal line. The swap's run fires the line across row 6, whose
        // four other 1s raise goal 1 from 3 to 7.
        Lay(6, 1, 4, 6, 2, 1, 5, 2, 4)[60].SetType(QiziType.HOR_LINE);
        Swap(5, 2, 6, 2, 3.5f);
        Assert.Equal("7 / 12", Play.Text(Task + "Panel task/qizi 1"));
        // The expected score is 60 from before, plus two plain run pieces at 10, the line piece at
        // 100 and the seven other row-6 pieces at 15, giving 285.
        Assert.Equal(60 + 2 * 10 + 100 + 7 * 15, g.CurrentScore);
        Assert.Equal("285", Play.Text("Canvas/Panel Score(Clone)/Text score"));
    }

    [Fact]
    public void RunsOfFourTAndFiveMakeLineBombAndSuperAndSpecialsFireByKind()
    {
        Endless(Enter(1));
        // Row 6 becomes 4, 4, 1, 4, 1 with a 4 at (5,2). The swap makes a run of exactly four, and
        // the moved piece stays as a horizontal line.
        Lay(6, 1, 4, 6, 2, 1, 6, 3, 4, 6, 4, 1, 5, 2, 4);
        XiaoChuQizi made = Play.At(5, 2);
        Swap(5, 2, 6, 2);
        Assert.True(!Gone(made) && made.qiziType == QiziType.HOR_LINE);
        // The swap puts a 2 at (6,2), joining (6,3), (6,4) and the 2s at (4,2) and (5,2) in an L
        // of five. The moved piece becomes a bomb.
        Lay(4, 2, 2, 6, 1, 2, 6, 3, 2, 6, 4, 2);
        made = Play.At(6, 1);
        Swap(6, 1, 6, 2);
        Assert.True(!Gone(made) && made.qiziType == QiziType.BOOM);
        // Here row 6 reads 4, 4, 1, 4, 4, so the swap makes five in a row. Of those five pieces,
        // only one may survive, as a super piece.
        List<XiaoChuQizi> old = Lay(6, 1, 4, 6, 2, 1, 6, 3, 4, 5, 2, 4);
        Swap(5, 2, 6, 2);
        Assert.Equal(new[] { QiziType.SUPER }, new[] { 60, 61, 52, 63, 64 }.Select(i => old[i]).Where(q => !Gone(q)).Select(q => q.qiziType));
        old = Lay(6, 1, 4, 6, 2, 1, 5, 2, 4);
        old[60].SetType(QiziType.HOR_LINE);
        old[61].SetType(QiziType.VER_LINE);
        old[52].SetType(QiziType.BOOM);
        Swap(5, 2, 6, 2, 1.5f);
        // The asserted cleared set is row 6, column 1, and the pieces first at (4,2), (5,2) and
        // (5,3). The piece first at (4,3) must survive.
        Assert.All(old.Where((q, i) => i >= 60 || i % 10 == 1 || i == 42 || i == 52 || i == 53), q => Assert.True(Gone(q)));
        Assert.False(Gone(old[43]));
    }

    [Fact]
    public void SwappedSpecialPairsClearWhatTheirRulesSay()
    {
        GuanjiaModel g = Enter(1);
        Endless(g);
        // The line pair clears row 3 and column 4, 16 cells. The expected score counts the two
        // specials at 300 and the other 14 at 30.
        List<XiaoChuQizi> old = Pair(QiziType.HOR_LINE, QiziType.VER_LINE, 3.2f);
        Assert.Equal(14 * 30 + 2 * 300, g.CurrentScore);
        EngineHost.Wait(7);
        Assert.All(old.Where((q, i) => i / 10 == 3 || i % 10 == 4), q => Assert.True(Gone(q)));
        Assert.All(Cells(), q => Assert.False(Gone(q)));
        // Every cell of column 4 was cleared, so every piece now in it is new.
        Assert.All(Enumerable.Range(0, 7), r => Assert.DoesNotContain(Play.At(r, 4), old));
        old = Pair(QiziType.HOR_LINE, QiziType.BOOM);
        // Indices 20 to 59 are rows 2 to 5.
        Assert.All(old.Where((q, i) => i >= 20 && i < 60), q => Assert.True(Gone(q)));
        old = Pair(QiziType.HOR_LINE, QiziType.SUPER);
        // On the laid board (3,4) holds an 8, so the super takes every 8 and any piece whose Value
        // is 1000.
        Assert.All(old.Where(q => q.Value == 8 || q.Value == 1000), q => Assert.True(Gone(q)));
        old = Pair(QiziType.BOOM, QiziType.SUPER);
        Assert.All(old.Where(q => q.Value == 8 || q.Value == 1000).Append(old[55]), q => Assert.True(Gone(q)));
        old = Pair(QiziType.SUPER, QiziType.SUPER);
        Assert.All(old, q => Assert.True(Gone(q)));
        old = Pair(QiziType.NORMAL, QiziType.SUPER, 2.5f);
        // With a plain 8 as the partner, exactly the 8s and any Value-1000 pieces go, and all else
        // stays.
        Assert.All(old, q => Assert.Equal(q.Value == 8 || q.Value == 1000, Gone(q)));
    }

    [Fact]
    public void IceFromTheLayoutBreaksUnderAClearedPieceAndCountsTowardTheIceGoal()
    {
        Enter(2);
        QipanView v = Play.Game().qipanView;
        Transform ice = Play.Find("Canvas/GameObject qipan(Clone)/GameObject iceblock").transform;
        int[] cells = { 22, 27, 33, 34, 35, 36, 42, 47 };
        // Ice children are expected in this order at x = X + 120 * column and y = Y + 732 - 120 *
        // row. For example, cell 42 is at (X + 240, Y + 252).
        Assert.Equal(cells.Select(i => new Vector3(v.X + 120 * (i % 10), v.Y + 732 - 120 * (i / 10), 0)), Enumerable.Range(0, ice.childCount).Select(i => ice.GetChild(i).localPosition));
        // (3,1) becomes 1, so swapping it with (4,1) lines up 1, 1, 1 across row 4. This clears
        // (4,2), which has ice.
        Lay(3, 1, 1);
        Swap(3, 1, 4, 1);
        Assert.Null(v.iceBlockArr[4][2]);
        Assert.Equal(7, ice.childCount);
        Assert.Equal("1 / 8", Play.Text(Task + "Panel task/qizi 100"));
    }

    [Fact]
    public void MissilesHammerWandAndReshuffleActOnTheBoardAndEachSpendsOneItem()
    {
        Endless(Enter(1, Items));
        // With no cells given, Lay leaves the plain pattern, so each booster's effect is read
        // against a known board.
        List<XiaoChuQizi> old = Lay();
        Use("missile ver", 2, 3);
        Cleared(old, i => i % 10 == 3);
        old = Lay();
        Use("missile hor", 2, 3);
        Cleared(old, i => i / 10 == 2);
        old = Lay();
        Use("hammer", 2, 3);
        Cleared(old, i => i == 23);
        Lay();
        Play.Click(Bar + "magic wand");
        // A drag wider than tall turns the piece into a horizontal line, and one taller than wide
        // into a vertical line.
        Wand(2, 3, 60, 10);
        Assert.Equal(QiziType.HOR_LINE, Play.At(2, 3).qiziType);
        Play.Click(Bar + "magic wand");
        Wand(4, 4, 10, 60);
        Assert.Equal(QiziType.VER_LINE, Play.At(4, 4).qiziType);
        old = Lay();
        Play.Click(Bar + "exchange");
        EngineHost.Wait(0.5f);
        List<XiaoChuQizi> now = Cells().ToList();
        Assert.Equal(old.ToHashSet(), now.ToHashSet());
        // The reshuffle keeps the same pieces but must move at least one of them.
        Assert.NotEqual(old, now);
        // Counts read as owned/uses left, starting from five owned and three uses. Each booster
        // was used once except the wand, which was used twice.
        Assert.Equal(new[] { "4/2", "4/2", "4/2", "3/1", "4/2" }, new[] { "missile ver", "missile hor", "hammer", "magic wand", "exchange" }.Select(b => Play.Text(Bar + b + "/Text count")));
        // Bag ids 5 to 9 are read in the same order as the buttons above, so the wand's id is 8.
        Assert.Equal(new[] { 4, 4, 4, 3, 4 }, Enumerable.Range(5, 5).Select(id => PlayerPrefs.GetInt("bag_item_" + id)));
    }

    [Fact]
    public void StepBackUndoesTheLastClearingSwapAndBoostersKeepTheirSelectionAndThreeUseRules()
    {
        Endless(Enter(1, Items));
        Play.Click(Bar + "stepback");
        // With no clearing swap yet, step back only toasts and spends nothing.
        Assert.Equal("Can not step back", Play.Text("Canvas top/Image toast(Clone)"));
        Assert.Equal("5/3", Play.Text(Bar + "stepback/Text count"));
        List<int> before = Lay(5, 1, 4).Select(q => q.Value).ToList();
        Swap(5, 1, 6, 1);
        Assert.NotEqual(before, Cells().Select(q => q.Value));
        Play.Click(Bar + "stepback");
        EngineHost.RunFrames(1);
        Assert.Equal(before, Cells().Select(q => q.Value));
        Assert.Equal("4/2", Play.Text(Bar + "stepback/Text count"));
        Play.Click(Bar + "missile hor");
        // A second click on the selected booster deselects it.
        Play.Click(Bar + "missile hor");
        Assert.Equal(ChooseProp.None, Chosen());
        Play.Click(Bar + "missile ver");
        // Starting a drag while a booster is selected drops the selection.
        Play.Event(Play.Piece(Play.At(0, 0)), EventTriggerType.BeginDrag, 120, 0);
        Assert.Equal(ChooseProp.None, Chosen());
        for (int i = 0; i < 3; i++)
        {
            Use("hammer", 6, 0);
            // A missile clicked 1.5 seconds after a hammer use is not selected. The loop then
            // waits 8 seconds before the next hammer.
            Play.Click(Bar + "missile ver");
            Assert.Equal(ChooseProp.None, Chosen());
            EngineHost.Wait(8);
        }
        Assert.Equal("2/0", Play.Text(Bar + "hammer/Text count"));
        Play.Click(Bar + "hammer");
        // After three uses in the level, the hammer is refused even with two still owned.
        Assert.Equal("It has been used three times.", Play.Text("Canvas top/Image toast(Clone)"));
        Assert.Equal(ChooseProp.None, Chosen());
        Assert.Equal(2, PlayerPrefs.GetInt("bag_item_7"));
    }

    [Fact]
    public void BoosterWithNoneOwnedOpensTheBuyPanelWhichSpendsCoinsOrToastsWhenTooFew()
    {
        // The 100 coins are written through PlayerPrefs inside Enter's callback, and no bag items
        // are given. So a booster click opens the buy panel.
        Enter(1, () => PlayerPrefs.SetInt("coinCount", 100));
        const string buy = "Canvas/Panel buy(Clone)";
        Play.Click(Bar + "hammer");
        Assert.True(Play.Find(buy).activeSelf);
        Assert.Equal(new[] { "Hammer", "40" }, new[] { Play.Text(buy + "/Text name"), Play.Text(buy + "/Text price") });
        Play.Click(buy + "/Button buy");
        EngineHost.RunFrames(2);
        Assert.False(Play.Find(buy).activeSelf);
        Assert.Equal("1/3", Play.Text(Bar + "hammer/Text count"));
        // The 40-coin hammer leaves 60 coins and one owned hammer.
        Assert.Equal(new[] { 60, 1 }, new[] { PlayerPrefs.GetInt("coinCount"), PlayerPrefs.GetInt("bag_item_7") });
        Play.Click(Bar + "magic wand");
        Assert.Equal("Magic wand", Play.Text(buy + "/Text name"));
        Play.Click(buy + "/Button buy");
        EngineHost.RunFrames(2);
        Assert.Equal("You not have enough coin!", Play.Text("Canvas top/Image toast(Clone)"));
        Assert.True(Play.Find(buy).activeSelf);
        // 60 coins do not buy the wand, so coins and bag stay unchanged.
        Assert.Equal(new[] { 60, 0 }, new[] { Play.Model<UserModel>().CoinCount, PlayerPrefs.GetInt("bag_item_8") });
        Assert.Equal("0/3", Play.Text(Bar + "magic wand/Text count"));
    }

    [Fact]
    public void MeetingEveryGoalTurnsMovesIntoLinePiecesThenShowsAndSavesTheResult()
    {
        GuanjiaModel g = Enter(1);
        // With counts preset to 11 and 12 against totals of 12, the swap's three 1s and three 2s
        // meet both goals on the first move.
        g.TaskArr[0].eliminateCount = 11;
        g.TaskArr[1].eliminateCount = 12;
        Lay(0, 0, 2, 0, 1, 2, 1, 0, 1, 1, 1, 1);
        Swap(0, 2, 1, 2, 0);
        int lines = 0;
        const string pass = "Canvas/Panel Pass Level(Clone)";
        // The frame cap ends the loop if the pass panel never shows. The largest number of line
        // pieces seen on any frame is kept.
        for (int f = 0; f < 2400 && !Play.Find(pass).activeSelf; f++)
        {
            EngineHost.RunFrames(1);
            // ?. skips cells that are empty on that frame.
            lines = System.Math.Max(lines, Enumerable.Range(0, 70).Count(i => Play.At(i / 10, i % 10)?.qiziType is QiziType.HOR_LINE or QiziType.VER_LINE));
        }
        // One of 20 moves was spent, so the remaining 19 must all have become line pieces.
        Assert.True(lines >= 19);
        Assert.Equal("0", Play.Text(Task + "Text moves"));
        Assert.Equal("score  :  " + g.CurrentScore, Play.Text(pass + "/Text score"));
        Assert.Equal(3, Play.Find(pass).GetComponentInChildren<starFxController>().ea);
        Assert.Equal(Play.Model<UserModel>().CoinCount.ToString(), Play.Text(pass + "/Image/Image item(Clone)"));
        Assert.Equal(new[] { 1, 3, g.CurrentScore }, new[] { "isPass_1", "starCount_1", "score_1" }.Select(k => PlayerPrefs.GetInt(k)));
        Play.Click(pass + "/Button ok");
        EngineHost.Wait(3);
        Assert.Equal("Choose", EngineHost.ActiveScene);
        Assert.False(Play.Find(Play.Level + "1/Imageclose").activeSelf);
        Assert.True(Play.Find(Play.Level + "2/Imageclose").activeSelf);
    }

    [Fact]
    public void OutOfMovesShowsTheFailPanelWhoseRetryNeedsFiveEnergyAndCloseLeaves()
    {
        const string fail = "Canvas/Panel Not Pass Level(Clone)";
        LastMove(Enter(1));
        Assert.True(Play.Find(fail).activeSelf);
        // LastMove's swap clears six pieces at 10 points each.
        Assert.Equal("score 60", Play.Text(fail + "/Text score"));
        Play.Click(fail + "/Button close");
        EngineHost.Wait(3);
        Assert.Equal("Choose", EngineHost.ActiveScene);
        Play.EnterLevel(1);
        LastMove(Play.Game().guanjiaModel);
        Play.Click(fail + "/Button try again");
        EngineHost.Wait(6);
        Assert.Equal(20, Play.Game().guanjiaModel.Moves);
        Assert.False(Play.Find(fail).activeSelf);
        // Four energy is one short of the five a retry needs, so the energy panel opens instead
        // and the moves stay at 0.
        Play.Model<UserModel>().CurrentEnergy = 4;
        LastMove(Play.Game().guanjiaModel);
        Play.Click(fail + "/Button try again");
        EngineHost.RunFrames(2);
        Assert.False(Play.Find(fail).activeSelf);
        Assert.True(Play.Find("Canvas/Panel fill energy(Clone)").activeSelf);
        Assert.Equal(0, Play.Game().guanjiaModel.Moves);
    }

    private static void LastMove(GuanjiaModel g)
    {
        // Moves is set to 1 before the same clearing swap used by the goal test, so that swap
        // spends the last move.
        g.Moves = 1;
        Lay(0, 0, 2, 0, 1, 2, 1, 0, 1, 1, 1, 1);
        Swap(0, 2, 1, 2);
    }

    /// <summary>
    /// The booster currently selected is read from the GameStateMgr singleton.
    /// </summary>
    private static ChooseProp Chosen() { return RalsaLio.Singleton<GameStateMgr>.Instance.chooseProp; }

    private const string Bar = "Canvas/Panel main(Clone)/Panel daoju/Button ";

    /// <summary>
    /// Five of each bag item with ids 4 to 9. Passed as Enter's callback, so they are set before
    /// the game starts.
    /// </summary>
    private static void Items()
    {
        for (int id = 4; id <= 9; id++)
        {
            PlayerPrefs.SetInt("bag_item_" + id, 5);
        }
    }

    private static void Use(string booster, int r, int c)
    {
        Play.Click(Bar + booster);
        // Clicking the booster selects it and clicking the piece applies it. The 1.5-second wait
        // is short enough that Cleared still sees the cleared cells before it waits out the rest.
        Play.Event(Play.Piece(Play.At(r, c)), EventTriggerType.PointerClick);
        EngineHost.Wait(1.5f);
    }

    private static void Wand(int r, int c, float dx, float dy)
    {
        string piece = Play.Piece(Play.At(r, c));
        // dx and dy are the drag offsets passed to both the begin and the end event.
        Play.Event(piece, EventTriggerType.BeginDrag, dx, dy);
        Play.Event(piece, EventTriggerType.EndDrag, dx, dy);
        EngineHost.RunFrames(1);
    }

    /// <summary>Asserts that exactly the pieces first at these cells are gone, then waits out the refill and cascades.</summary>
    private static void Cleared(List<XiaoChuQizi> old, System.Func<int, bool> which)
    {
        // Both directions are checked: every chosen cell's first piece is gone and every other
        // cell's first piece remains.
        Assert.All(Enumerable.Range(0, 70), i => Assert.Equal(which(i), Gone(old[i])));
        EngineHost.Wait(8);
    }

    private static List<XiaoChuQizi> Pair(QiziType a, QiziType b, float wait = 10)
    {
        // Ten seconds pass before the board is laid again.
        EngineHost.Wait(10);
        List<XiaoChuQizi> old = Lay();
        // Cells 34 and 35 are (3,4) and (3,5), which hold 8 and 2 on the laid board, and the swap
        // exchanges them.
        old[34].SetType(a);
        old[35].SetType(b);
        Swap(3, 4, 3, 5, wait);
        return old;
    }

    private static void Endless(GuanjiaModel g)
    {
        for (int i = 0; i < g.TaskArr.Length; i++)
        {
            // A total of 999 is not reached in these tests, so pieces can be cleared freely
            // without ending the level.
            g.TaskArr[i].totalCount = 999;
        }
    }
}
