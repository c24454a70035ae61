/*
 * Builds a timed removal plan for pieces on a grid and then plays it back. The Calculate methods
 * ask EliminationMatch which pieces a match, a special piece or a pair of specials takes. They
 * give each piece a start time that grows with its grid distance or list position, merge it into
 * eliminationInfoDic, and follow changed specials recursively so chain reactions join the same
 * plan. ExecuteElimination first plays the effect animations queued in eliminationAnimationDic and
 * waits out their delays, then hands each entry to the Execute method for its EliminationType,
 * which schedules deletion, task and score messages with DOTween delayed calls. Entries leave the
 * plan through NotifyEliminationFinish, and the caller's callback runs when the plan is empty.
 */
using System;
using System.Collections.Generic;
using RalsaLio;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Selects, per plan entry, which Execute method ExecuteElimination calls; every value has its own
/// branch there. NORMAL is 0.
/// </summary>
public enum EliminationType
{
    NORMAL = 0,
    HOR_LINE,
    VER_LINE,
    BOOM,
    SUPER,
    LINE_BOOM,
    LINE_SUPER,
    BOOM_SUPER,
    SUPER_SUPER,
    NORMAL_SUPER
}

/// <summary>
/// Singleton that collects, per piece, when and how it is removed (eliminationInfoDic), then
/// replays that plan with DOTween delays. The plan must be fully calculated before
/// ExecuteElimination runs, because each scheduled removal takes its entry out of the dictionary
/// again.
/// </summary>
public class EliminationManager : Singleton<EliminationManager>
{
    /// <summary>
    /// Set by ExecuteElimination and invoked from NotifyEliminationFinish when a removal leaves
    /// eliminationInfoDic empty; it stays assigned afterwards.
    /// </summary>
    private Action finishCallback;
    /// <summary>
    /// Seconds per grid step of Manhattan distance from the matched piece in
    /// CalculateNormalElimination, and seconds per list index in CalculateRowElimination and
    /// CalculateColumnElimination. Example: a piece two cells from the origin starts 0.2 s after
    /// it.
    /// </summary>
    public static float NORMAL_INTERVAL = 0.1f;
    /// <summary>
    /// Seconds per grid step for line specials: a piece six cells along the line starts 6 × 0.02 =
    /// 0.12 s after the line piece's own start.
    /// </summary>
    public static float LINE_INTERVAL = 0.02f;
    /// <summary>
    /// Seconds per grid step for a boom's spread; a piece at distance 2 starts 0.4 s after the
    /// boom.
    /// </summary>
    public static float BOOM_INTERVAL = 0.2f;
    /// <summary>
    /// Seconds per grid step from the first super in CalculateSpecialSuperSuperElimination; at
    /// distance 3 a piece starts 0.6 s later.
    /// </summary>
    public static float SUPER_SUPER_INTERVAL = 0.2f;
    /// <summary>
    /// The plan: one entry per piece, holding its start offset in seconds, an extra duration
    /// (eliminationTime) that counts toward its end time in the merge rule, and the type that picks
    /// its Execute handler. Calculate methods add, replace or drop entries; the delayed calls made
    /// by NotifyEliminationFinish remove them during playback.
    /// </summary>
    public Dictionary<XiaoChuQizi, EliminationInfo> eliminationInfoDic = new Dictionary<XiaoChuQizi, EliminationInfo>();
    /// <summary>
    /// Effect animations to play before the plan, keyed by the action, with the seconds to wait
    /// after it as the value. Only the line–super and boom–super calculations fill it, one 1.5 s
    /// entry per newly planned piece; ExecuteElimination drains it and starts the plan once it is
    /// empty.
    /// </summary>
    public Dictionary<Action, float> eliminationAnimationDic = new Dictionary<Action, float>();

    public EliminationManager()
    {

    }

    #region 判断并计算消除信息
    /// <summary>
    /// True while any piece has a plan entry; during playback it turns false only after the last
    /// delayed NotifyEliminationFinish has run.
    /// </summary>
    public bool CouldEliminate()
    {
        return eliminationInfoDic.Count > 0;
    }

    public bool ContainsQizi(XiaoChuQizi qizi)
    {
        return eliminationInfoDic.ContainsKey(qizi);
    }

    /// <summary>
    /// Plans a normal match around qizi, with start times spreading outward by Manhattan distance:
    /// with startTime 0.5, a piece one row and two columns away starts at 0.5 + 3 × 0.1 = 0.8.
    /// Returns true when at least one entry was added or moved earlier, and false when
    /// EliminationMatch returned null or nothing improved.
    /// </summary>
    public bool CalculateNormalElimination(XiaoChuQizi qizi, float startTime)
    {
        EliminationType eliminationType;
        // A null result means no match, and nothing is planned; eliminationType comes from
        // EliminationMatch and is stored on every entry of this match.
        List<XiaoChuQizi> match = EliminationMatch.Instance.NormalMatch(qizi, out eliminationType);
        // Holds only pieces whose entry was created or moved earlier in this call, so the second
        // loop follows real changes and not pieces that were already planned as well or better.
        List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
        if (match != null)
        {
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo
                {
                    startTime = startTime + (Mathf.Abs(matchQizi.Row - qizi.Row) + Mathf.Abs(matchQizi.Column - qizi.Column)) * NORMAL_INTERVAL,
                    eliminationTime = 0,
                    eliminationType = eliminationType
                };
                // The merge rule, used the same way in every Calculate method: a new entry is kept,
                // and a known piece is overwritten only when the new plan ends (startTime +
                // eliminationTime) strictly earlier. On a tie the first plan stays.
                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            // This second pass runs after all entries of the match are written, so any chained
            // calculation already finds the whole match in the plan when it applies the merge
            // rule.
            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];

                EliminationInfo info = eliminationInfoDic[matchQizi];

                // Specials that were just created by this match (isSynthesisType) are left to
                // trigger later. Only specials that already existed set off their own effect,
                // timed from their own start; a super's own entry is dropped first, as in
                // CalculateColumnElimination, so that it gets its SUPER plan.
                if (matchQizi.qiziType != QiziType.NORMAL && matchQizi.isSynthesisType == false)
                {
                    if (matchQizi.qiziType == QiziType.SUPER)
                    {
                        eliminationInfoDic.Remove(matchQizi);
                    }
                    CalculateSpecialElimination(matchQizi, info.startTime, false);
                }
            }
        }

        return changeQiziList.Count > 0;
    }

    /// <summary>
    /// Plans the effect of a special piece. Lines and booms stagger start times by Manhattan
    /// distance from qizi (0.02 s and 0.2 s per step). A super gives every matched piece the same
    /// start, a 1.5 s eliminationTime and a reference to itself. Changed pieces other than qizi are
    /// then followed: specials come back into this method and normal pieces go to
    /// CalculateNormalElimination, each from its own start time. Returns true when any entry was
    /// added or moved earlier.
    /// </summary>
    public bool CalculateSpecialElimination(XiaoChuQizi qizi, float startTime, bool bHorVer = false)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialMatch(qizi, out eliminationType);
        List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
        // Returns false without touching the plan when qizi's own entry is already a SUPER plan,
        // so a super reached again through a chain does not spread a second time.
        if (eliminationType == EliminationType.SUPER &&
             eliminationInfoDic.ContainsKey(qizi) &&
             eliminationInfoDic[qizi].eliminationType == EliminationType.SUPER)
        {
            return false;
        }
        if (match != null)
        {
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();
                info.bHorVer = bHorVer;
                if (eliminationType == EliminationType.HOR_LINE || eliminationType == EliminationType.VER_LINE)
                {
                    info.startTime = startTime + (Mathf.Abs(matchQizi.Row - qizi.Row) + Mathf.Abs(matchQizi.Column - qizi.Column)) * LINE_INTERVAL;
                    info.eliminationTime = 0;
                    info.eliminationType = eliminationType;
                }
                else if (eliminationType == EliminationType.BOOM)
                {
                    info.startTime = startTime + (Mathf.Abs(matchQizi.Row - qizi.Row) + Mathf.Abs(matchQizi.Column - qizi.Column)) * BOOM_INTERVAL;
                    info.eliminationTime = 0;
                    info.eliminationType = eliminationType;
                }
                else if (eliminationType == EliminationType.SUPER)
                {
                    // Every piece hit by a super shares one start and ends 1.5 s later. Under the
                    // merge rule such an entry replaces only a plan ending after startTime + 1.5:
                    // start 0.4 loses to an existing plan ending at 1.2 but beats one ending at
                    // 2.0.
                    info.startTime = startTime;
                    info.eliminationTime = 1.5f;
                    info.eliminationType = eliminationType;
                    // Records which super hit the piece; ExecuteSuperElimination passes it to
                    // DeleteNormalSuperQizi, which draws the bolt from that super.
                    info.superQizi = qizi;
                }

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];

                EliminationInfo info = eliminationInfoDic[matchQizi];

                // qizi may appear in its own match list; skipping it keeps the method from calling
                // itself again on the same piece.
                if (matchQizi != qizi)
                {
                    if (matchQizi.qiziType != QiziType.NORMAL)
                    {
                        CalculateSpecialElimination(matchQizi, info.startTime, false);
                    }
                    else
                    {
                        CalculateNormalElimination(matchQizi, info.startTime);
                    }
                }
            }
        }

        return changeQiziList.Count > 0;
    }

    /// <summary>
    /// Plans a line special combined with a boom. The start time grows by 0.2 s per row for a
    /// horizontal line, or per column otherwise, counted from beginIndex. For example, with
    /// beginIndex 2 and a horizontal line, a piece in row 5 starts 0.6 s after startTime. Each
    /// entry keeps both pieces so ExecuteLineBoomElimination can tell them apart. Always returns
    /// false, whatever was planned.
    /// </summary>
    public bool CalculateSpecialLineBoomElimination(XiaoChuQizi qizi, XiaoChuQizi boomQizi, float startTime)
    {
        EliminationType eliminationType;
        int beginIndex, eliminationIndex;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialLineBoomMatch(qizi, boomQizi, out eliminationType,
            out beginIndex, out eliminationIndex);
        // Only HOR_LINE selects rows; any other type of qizi times pieces by column.
        bool bRow = qizi.qiziType == QiziType.HOR_LINE;
        if (match != null)
        {
            List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();
                if (bRow)
                {
                    info.startTime = startTime + (matchQizi.Row - beginIndex) * 0.2f;
                }
                else
                {
                    info.startTime = startTime + (matchQizi.Column - beginIndex) * 0.2f;
                }

                info.eliminationTime = 0;
                info.eliminationType = eliminationType;
                info.lineQizi = qizi;
                info.boomQizi = boomQizi;

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];
                EliminationInfo info = eliminationInfoDic[matchQizi];
                // The line and boom pieces themselves are not chained again. Other specials fire
                // their own effect, and normal pieces are checked for a match, both from the time
                // they were reached.
                if (matchQizi.qiziType != QiziType.NORMAL && matchQizi != qizi && matchQizi != boomQizi)
                {
                    CalculateSpecialElimination(matchQizi, info.startTime, false);
                }
                else if (matchQizi != qizi && matchQizi != boomQizi)
                {
                    CalculateNormalElimination(matchQizi, info.startTime);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Plans a line special combined with a super. Pieces are staggered by their index in the match
    /// list, at startTime + i × CONSTANT.ELIMINATION_INTERVAL. Each newly planned piece also queues
    /// a LineSuperEffectAnimation with a 1.5 s wait, which ExecuteElimination plays before any
    /// removal starts. Always returns false.
    /// </summary>
    public bool CalculateSpecialLineSuperElimination(XiaoChuQizi qizi, XiaoChuQizi superQizi, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialLineSuperMatch(qizi, superQizi, out eliminationType);
        if (match != null)
        {
            List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();

                info.startTime = startTime + i * CONSTANT.ELIMINATION_INTERVAL;

                info.eliminationTime = 0;
                info.eliminationType = eliminationType;
                info.lineQizi = qizi;
                info.superQizi = superQizi;

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);

                    // matchQizi is declared inside the loop, so each queued action keeps its own
                    // piece. Pieces whose existing entry was only replaced get no animation.
                    eliminationAnimationDic.Add(() => { LineSuperEffectAnimation(matchQizi, superQizi); }, 1.5f);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            // Every changed piece except the super, whatever its type, is passed to
            // CalculateSpecialElimination, starting at its end time (its start plus an
            // eliminationTime of zero).
            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];
                EliminationInfo info = eliminationInfoDic[matchQizi];
                if (matchQizi != superQizi)
                {
                    CalculateSpecialElimination(matchQizi, info.startTime + info.eliminationTime, false);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Boom counterpart of CalculateSpecialLineSuperElimination: the same index staggering, the
    /// same 1.5 s effect animation per new piece (BoomSuperEffectAnimation) and the same chaining,
    /// with boomQizi stored instead of lineQizi. Always returns false.
    /// </summary>
    public bool CalculateSpecialBoomSuperElimination(XiaoChuQizi boomQizi, XiaoChuQizi superQizi, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialBoomSuperMatch(boomQizi, superQizi, out eliminationType);
        if (match != null)
        {
            List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();

                info.startTime = startTime + i * CONSTANT.ELIMINATION_INTERVAL;

                info.eliminationTime = 0;
                info.eliminationType = eliminationType;
                info.boomQizi = boomQizi;
                info.superQizi = superQizi;

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);

                    eliminationAnimationDic.Add(() => { BoomSuperEffectAnimation(matchQizi, superQizi); }, 1.5f);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];
                EliminationInfo info = eliminationInfoDic[matchQizi];
                if (matchQizi != superQizi)
                {
                    CalculateSpecialElimination(matchQizi, info.startTime + info.eliminationTime, false);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Plans a normal piece combined with a super. Every matched piece gets the same start and a
    /// 1.5 s eliminationTime, so all of them end together at startTime + 1.5. Nothing is chained,
    /// and it always returns false.
    /// </summary>
    public bool CalculateSpecialNormalSuperElimination(XiaoChuQizi normalQizi, XiaoChuQizi superQizi, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialNormalSuperMatch(normalQizi, superQizi, out eliminationType);
        if (match != null)
        {
            List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();

                info.startTime = startTime;

                // Both branches give 1.5 s, so the super and its targets share one end time in the
                // merge rule.
                if (matchQizi == superQizi)
                {
                    info.eliminationTime = 1.5f;
                }
                else
                {
                    info.eliminationTime = 1.5f;
                }
                info.eliminationType = eliminationType;
                info.superQizi = superQizi;

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Plans two supers combined. Start times spread by Manhattan distance from superQizi1 at 0.2 s
    /// per step, and superQizi2's position plays no part in the timing. Nothing is tracked for
    /// chaining, so specials among the matched pieces don't fire their own effects from here.
    /// Always returns false.
    /// </summary>
    public bool CalculateSpecialSuperSuperElimination(XiaoChuQizi superQizi1, XiaoChuQizi superQizi2, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.SpecialSuperSuperMatch(superQizi1, superQizi2, out eliminationType);
        if (match != null)
        {
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo();
                info.startTime = startTime + (Mathf.Abs(matchQizi.Row - superQizi1.Row) +
                    Mathf.Abs(matchQizi.Column - superQizi1.Column)) * SUPER_SUPER_INTERVAL;
                info.eliminationTime = 0;
                info.eliminationType = eliminationType;

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Plans the pieces of a vertical match through qizi, staggered by their position in the
    /// returned list rather than by distance. With startTime 1.0, the third piece (i = 2) starts at
    /// 1.2. Returns true when any entry was added or moved earlier.
    /// </summary>
    public bool CalculateColumnElimination(XiaoChuQizi qizi, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.NormalVerMatch(qizi, out eliminationType);
        List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();

        if (match != null)
        {
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo
                {
                    startTime = startTime + i * NORMAL_INTERVAL,
                    eliminationTime = 0,
                    eliminationType = eliminationType
                };

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];
                EliminationInfo info = eliminationInfoDic[matchQizi];

                if (matchQizi.qiziType != QiziType.NORMAL && matchQizi.isSynthesisType == false)
                {
                    // The super's own entry is dropped first. Otherwise the SUPER guard in
                    // CalculateSpecialElimination could stop it from firing. That method then writes
                    // a fresh entry for it.
                    if (matchQizi.qiziType == QiziType.SUPER)
                    {
                        eliminationInfoDic.Remove(matchQizi);
                    }
                    CalculateSpecialElimination(matchQizi, info.startTime, false);
                }
            }
        }

        return changeQiziList.Count > 0;
    }

    /// <summary>
    /// Row counterpart of CalculateColumnElimination, with the same timing and the same special
    /// handling.
    /// </summary>
    public bool CalculateRowElimination(XiaoChuQizi qizi, float startTime)
    {
        EliminationType eliminationType;
        List<XiaoChuQizi> match = EliminationMatch.Instance.NormalHorMatch(qizi, out eliminationType);
        List<XiaoChuQizi> changeQiziList = new List<XiaoChuQizi>();
        if (match != null)
        {
            for (int i = 0; i < match.Count; i++)
            {
                XiaoChuQizi matchQizi = match[i];
                EliminationInfo info = new EliminationInfo
                {
                    startTime = startTime + i * NORMAL_INTERVAL,
                    eliminationTime = 0,
                    eliminationType = eliminationType
                };

                if (eliminationInfoDic.ContainsKey(matchQizi) == false)
                {
                    eliminationInfoDic.Add(matchQizi, info);
                    changeQiziList.Add(matchQizi);
                }
                else
                {
                    EliminationInfo preInfo = eliminationInfoDic[matchQizi];
                    if (preInfo.startTime + preInfo.eliminationTime > info.startTime + info.eliminationTime)
                    {
                        eliminationInfoDic[matchQizi] = info;
                        changeQiziList.Add(matchQizi);
                    }
                }
            }

            for (int i = 0; i < changeQiziList.Count; i++)
            {
                XiaoChuQizi matchQizi = changeQiziList[i];
                EliminationInfo info = eliminationInfoDic[matchQizi];
                if (matchQizi.qiziType != QiziType.NORMAL && matchQizi.isSynthesisType == false)
                {
                    if (matchQizi.qiziType == QiziType.SUPER)
                    {
                        eliminationInfoDic.Remove(matchQizi);
                    }
                    CalculateSpecialElimination(matchQizi, info.startTime, false);
                }
            }
        }

        return changeQiziList.Count > 0;
    }

    /// <summary>
    /// Plans a single piece as NORMAL at startTime and, if it is a special that existed before this
    /// match, plans its effect too. It uses Dictionary.Add, so calling it for a piece already in
    /// the plan throws ArgumentException. It always returns true.
    /// </summary>
    public bool CalculateOneElimination(XiaoChuQizi qizi, float startTime)
    {
        EliminationInfo info = new EliminationInfo
        {
            startTime = startTime,
            eliminationTime = 0,
            eliminationType = EliminationType.NORMAL
        };
        eliminationInfoDic.Add(qizi, info);

        if (qizi.qiziType != QiziType.NORMAL && qizi.isSynthesisType == false)
        {
            if (qizi.qiziType == QiziType.SUPER)
            {
                eliminationInfoDic.Remove(qizi);
            }
            CalculateSpecialElimination(qizi, info.startTime, false);
        }

        return true;
    }
    #endregion

    #region 执行消除动画和逻辑
    /// <summary>
    /// Replays the calculated plan. Queued effect animations start at once, and the plan is handed
    /// out only after every animation's wait has passed, so all startTime values count from that
    /// moment, not from this call. An empty plan with no animations makes no
    /// NotifyEliminationFinish call, so finishCallback is not invoked; CouldEliminate tells callers
    /// whether there is anything to run.
    /// </summary>
    public void ExecuteElimination(Action finishCallback)
    {
        this.finishCallback = finishCallback;
        // Dispatches each entry by eliminationType. None of the handlers removes entries directly;
        // removal goes through delayed calls in NotifyEliminationFinish, and changing a Dictionary
        // during its foreach would throw InvalidOperationException.
        Action eliminationCallback = () =>
         {
             foreach (KeyValuePair<XiaoChuQizi, EliminationInfo> kt in eliminationInfoDic)
             {
                 XiaoChuQizi qizi = kt.Key;
                 EliminationInfo info = kt.Value;
                 if (info.eliminationType == EliminationType.NORMAL)
                 {
                     ExecuteNormalElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.HOR_LINE || info.eliminationType == EliminationType.VER_LINE)
                 {
                     ExecuteLineElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.BOOM)
                 {
                     ExecuteBoomElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.SUPER)
                 {
                     ExecuteSuperElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.LINE_BOOM)
                 {
                     ExecuteLineBoomElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.LINE_SUPER)
                 {
                     ExecuteLineSuperElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.BOOM_SUPER)
                 {
                     ExecuteBoomSuperElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.SUPER_SUPER)
                 {
                     ExecuteSuperSuperElimination(qizi, info);
                 }
                 else if (info.eliminationType == EliminationType.NORMAL_SUPER)
                 {
                     ExecuteNormalSuperElimination(qizi, info);
                 }
             }
         };

        if (eliminationAnimationDic.Count > 0)
        {
            // Each animation is invoked now, and its entry is removed after its own wait, which is
            // 1.5 s for every entry the Calculate methods add. The removal that empties the
            // dictionary starts the plan.
            foreach (KeyValuePair<Action, float> kt in eliminationAnimationDic)
            {
                Action effectAni = kt.Key;
                float timeDelay = kt.Value;

                effectAni.Invoke();

                // The last argument of DOVirtual.DelayedCall is ignoreTimeScale. False here makes
                // the wait follow Time.timeScale; calls in this class that pass true run on
                // unscaled time instead.
                DOVirtual.DelayedCall(timeDelay, () =>
                    {
                        eliminationAnimationDic.Remove(effectAni);
                        if (eliminationAnimationDic.Count == 0)
                        {
                            eliminationCallback.Invoke();
                        }
                    }, false);
            }
        }
        else
        {
            // With no animations queued, the plan starts right away.
            eliminationCallback.Invoke();
        }
    }

    /// <summary>
    /// Handles NORMAL entries. A piece that existed before this match is removed at its startTime
    /// by the delete method for its current type and reported to task, finish and score. A piece
    /// created by this match (isSynthesisType) is not destroyed: at its startTime SetType is called
    /// with its own type and 0.
    /// </summary>
    private void ExecuteNormalElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.isSynthesisType == false)
        {
            if (qizi.qiziType == QiziType.NORMAL)
            {
                // The position is read when the plan starts. That same value goes to the task and
                // score messages even if the piece moves or is destroyed during the delay.
                Vector3 worldPos = qizi.UI.transform.position;
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    DeleteNormalQizi(qizi);
                    UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                    NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                    UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
                }, false);
            }
            else if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
            {
                Vector3 worldPos = qizi.UI.transform.position;
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    DeleteLineQizi(qizi);
                    UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                    NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                    UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
                }, false);
            }
            else if (qizi.qiziType == QiziType.BOOM)
            {
                Vector3 worldPos = qizi.UI.transform.position;
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    DeleteBoomQizi(qizi);
                    UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                    NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                    UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
                }, false);
            }
        }
        else
        {
            if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
            {
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    qizi.SetType(qizi.qiziType, 0);
                }, false);
            }
            else if (qizi.isSynthesisType && qizi.qiziType == QiziType.BOOM)
            {
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    qizi.SetType(QiziType.BOOM, 0);
                }, false);
            }
            else if (qizi.isSynthesisType && qizi.qiziType == QiziType.SUPER)
            {
                DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
                {
                    qizi.SetType(QiziType.SUPER, 0);
                }, false);
            }

            // Called without waiting for startTime, so a created special leaves the plan after the
            // fixed CONSTANT delay counted from now, whenever its SetType runs.
            NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
        }
    }

    /// <summary>
    /// Handles pieces hit by a line. Normal, boom and line pieces are removed at their startTime
    /// with the usual task, finish and score calls. A super waits 1.5 s for its removal, finish and
    /// score, and sends no task update.
    /// </summary>
    private void ExecuteLineElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.qiziType == QiziType.NORMAL)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteNormalQizi(qizi, 0);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.BOOM)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteBoomQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteLineQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            // This delayed call passes true, so the super's start follows unscaled time, while
            // DeleteSuperQizi's own 1.5 s wait and the finish and score waits are scaled.
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteSuperQizi(qizi);
                NotifyEliminationFinish(qizi, 1.5f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
            }, true);
        }
    }

    /// <summary>
    /// Same per-type handling as ExecuteLineElimination, for pieces hit by a boom.
    /// </summary>
    private void ExecuteBoomElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.qiziType == QiziType.NORMAL)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteNormalQizi(qizi, 0);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.BOOM)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteBoomQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteLineQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteSuperQizi(qizi);
                NotifyEliminationFinish(qizi, 1.5f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
            }, true);
        }
    }

    /// <summary>
    /// Handles SUPER entries. A normal piece is struck by a bolt from the super recorded in its
    /// entry, and the super itself is destroyed 1.5 s after its start; finish and score also wait
    /// 1.5 s. The outer delay runs on unscaled time.
    /// </summary>
    private void ExecuteSuperElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.qiziType == QiziType.NORMAL)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteNormalSuperQizi(qizi, eliminationInfo.superQizi);
                // Reads the position when the delayed call fires, just after DeleteNormalSuperQizi
                // has moved the piece to its grandparent with its world position kept.
                UpdateTaskView(qizi, qizi.UI.transform.position, 1.5f);
                NotifyEliminationFinish(qizi, 1.5f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
            }, true);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteSuperQizi(qizi);
                NotifyEliminationFinish(qizi, 1.5f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
            }, true);
        }
    }

    /// <summary>
    /// Handles LINE_BOOM entries. The line and boom that started the effect are removed with the
    /// plain normal effect, not DeleteLine or DeleteBoom, so they don't fire again. A super here
    /// waits 3.5 s for finish and score.
    /// </summary>
    private void ExecuteLineBoomElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.qiziType == QiziType.NORMAL || qizi == eliminationInfo.lineQizi || qizi == eliminationInfo.boomQizi)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteNormalQizi(qizi, 0);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.BOOM)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteBoomQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteLineQizi(qizi);
                UpdateTaskView(qizi, worldPos, CONSTANT.DELAY_NormalElimination_NORMAL_UpdateTaskView);
                NotifyEliminationFinish(qizi, CONSTANT.DELAY_NormalElimination_NORMAL_NotifyEliminationFinish);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }, false);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
            {
                DeleteSuperQizi(qizi);
                NotifyEliminationFinish(qizi, 3.5f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 3.5f);
            }, true);
        }
    }

    /// <summary>
    /// Handles LINE_SUPER entries. The type is checked when the call fires at startTime, after the
    /// effect animations have played. Line pieces go through DeleteLineQizi, with task and finish 1
    /// s later; the super is removed as a plain piece, with finish and score at once.
    /// </summary>
    private void ExecuteLineSuperElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
        {
            XiaoChuQizi superQizi = eliminationInfo.superQizi;
            if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
            {
                Vector3 worldPos = qizi.UI.transform.position;
                DeleteLineQizi(qizi);
                UpdateTaskView(qizi, worldPos, 1f);
                NotifyEliminationFinish(qizi, 1f);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }
            else if (qizi.qiziType == QiziType.SUPER)
            {
                Vector3 worldPos = qizi.UI.transform.position;
                DeleteNormalQizi(qizi, 0);
                NotifyEliminationFinish(qizi, 0);
                UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
            }
        }, false);
    }

    /// <summary>
    /// Plays the effect that travels from the super to a line piece, then the piece's line
    /// animation. It runs at the start of ExecuteElimination, before the plan, and only when the
    /// piece is currently a line and its "Image" child is inactive.
    /// </summary>
    private void LineSuperEffectAnimation(XiaoChuQizi qizi, XiaoChuQizi superQizi)
    {
        Vector3 worldPos = qizi.UI.transform.position;
        if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
        {
            if (qizi.UI.transform.Find("Image").gameObject.activeSelf == false)
            {
                DOVirtual.DelayedCall(0, () =>
                {
                    GameObject liuxingEffect = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/super liuxing"));
                    liuxingEffect.transform.SetParent(GameObject.Find("Canvas").transform, false);
                    liuxingEffect.transform.position = new Vector3(superQizi.UI.transform.position.x, superQizi.UI.transform.position.y, liuxingEffect.transform.position.z);
                    // Angle from the super to the target in degrees; the effect is then rotated by
                    // angle − 180. For a target straight above the super, atan2(dy, 0) gives 90°,
                    // so the rotation is −90°.
                    float angle = Mathf.Atan2(worldPos.y - superQizi.UI.transform.position.y, worldPos.x - superQizi.UI.transform.position.x) * 180 / Mathf.PI;
                    liuxingEffect.transform.Rotate(new Vector3(0, 0, -(180 - angle)));
                    // The effect reaches the target in 0.5 s and is destroyed 1 s after it spawns,
                    // about when the call below adds the change effect and starts the line
                    // animation.
                    liuxingEffect.transform.DOMove(worldPos, 0.5f)
                        .SetEase(Ease.OutQuad);

                    DOVirtual.DelayedCall(1, () =>
                    {
                        GameObject.Destroy(liuxingEffect);
                    }, false);
                }, false);

                DOVirtual.DelayedCall(1, () =>
                {
                    GameObject effect = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/normal to line effect"));
                    effect.transform.position = qizi.UI.transform.position + new Vector3(0, 0, -5);
                    qizi.PlayLineAnimation();
                }, false);
            }
        }
    }

    /// <summary>
    /// Boom version of LineSuperEffectAnimation. For a boom whose "Image boom" child is inactive, a
    /// fire effect moves from the super to the boom in 0.5 s in local coordinates and is destroyed
    /// after 1.5 s. At 1 s, the change effect and PlayBoomAnimation start.
    /// </summary>
    private void BoomSuperEffectAnimation(XiaoChuQizi qizi, XiaoChuQizi superQizi)
    {
        if (qizi.qiziType == QiziType.BOOM)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            if (qizi.UI.transform.Find("Image boom").gameObject.activeSelf == false)
            {
                DOVirtual.DelayedCall(0, () =>
                 {
                     GameObject liuxingEffect = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/Fire boom"));
                     liuxingEffect.transform.SetParent(GameObject.Find("Canvas").transform, false);
                     liuxingEffect.transform.localPosition = superQizi.UI.transform.localPosition;
                     liuxingEffect.transform.DOLocalMove(qizi.UI.transform.localPosition, 0.5f)
                         .SetEase(Ease.InQuad);

                     DOVirtual.DelayedCall(1.5f, () =>
                     {
                         GameObject.Destroy(liuxingEffect);
                     }, false);
                 }, false);

                DOVirtual.DelayedCall(1, () =>
                 {
                     GameObject effect = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/normal to line effect"));
                     effect.transform.position = qizi.UI.transform.position + new Vector3(0, 0, -5);
                     qizi.PlayBoomAnimation();
                 }, false);
            }
        }
    }

    /// <summary>
    /// Handles BOOM_SUPER entries without applying startTime: removal happens as soon as the plan
    /// starts, which is already 1.5 s after the boom animations began. A boom fires through
    /// DeleteBoomQizi, with task and finish 1 s later. The super is removed as a plain piece
    /// immediately.
    /// </summary>
    private void ExecuteBoomSuperElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        if (qizi.qiziType == QiziType.BOOM)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DeleteBoomQizi(qizi);
            UpdateTaskView(qizi, worldPos, 1f);
            NotifyEliminationFinish(qizi, 1f);
            UpdateScoreView(qizi, worldPos, eliminationInfo, 0f);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            Vector3 worldPos = qizi.UI.transform.position;
            DeleteNormalQizi(qizi, 0);
            NotifyEliminationFinish(qizi, 0);
            UpdateScoreView(qizi, worldPos, eliminationInfo, 0f);
        }
    }

    /// <summary>
    /// Handles SUPER_SUPER entries. Every piece, of any type, is removed as a plain piece at its
    /// startTime, so specials don't fire their own effect. Supers send no task update, and finish
    /// follows 1 s later.
    /// </summary>
    private void ExecuteSuperSuperElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)
    {
        Vector3 worldPos = qizi.UI.transform.position;
        DOVirtual.DelayedCall(eliminationInfo.startTime, () =>
        {
            DeleteNormalQizi(qizi, 0);
            if (qizi.qiziType != QiziType.SUPER)
            {
                UpdateTaskView(qizi, worldPos, 1f);
            }
            NotifyEliminationFinish(qizi, 1);
            UpdateScoreView(qizi, worldPos, eliminationInfo, 0);
        }, false);
    }

    /// <summary>
    /// Handles NORMAL_SUPER entries as soon as the plan starts, ignoring startTime. Normal pieces
    /// get the bolt from the recorded super, the super is destroyed after 1.5 s, and finish and
    /// score follow 1.5 s later for both.
    /// </summary>
    private void ExecuteNormalSuperElimination(XiaoChuQizi qizi, EliminationInfo eliminationInfo)  
    {
        XiaoChuQizi superQizi = eliminationInfo.superQizi;
        Vector3 worldPos = qizi.UI.transform.position;
        if (qizi.qiziType == QiziType.NORMAL)
        {
            DeleteNormalSuperQizi(qizi, superQizi);
            UpdateTaskView(qizi, worldPos, 1.5f);
            NotifyEliminationFinish(qizi, 1.5f);
            UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
        }
        else if (qizi.qiziType == QiziType.SUPER)
        {
            DeleteSuperQizi(qizi);
            NotifyEliminationFinish(qizi, 1.5f);
            UpdateScoreView(qizi, worldPos, eliminationInfo, 1.5f);
        }
    }

    /// <summary>
    /// Removes a piece with the generic effect. After delay, on unscaled time, the effect spawns at
    /// the piece's current position and lives 2 s, and qizi.Destroy runs in the same step.
    /// </summary>
    private void DeleteNormalQizi(XiaoChuQizi qizi, float delay = 0)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            GameObject effect = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/elimination effect"));
            effect.transform.position = qizi.UI.transform.position;
            DOVirtual.DelayedCall(2f, () => { GameObject.Destroy(effect); }, false);
            qizi.Destroy();
        }, true);
    }

    private void DeleteLineQizi(XiaoChuQizi qizi)
    {
        qizi.DeleteLine();
    }

    private void DeleteBoomQizi(XiaoChuQizi qizi)
    {
        qizi.DeleteBoom();
    }

    /// <summary>
    /// Strikes qizi with a lightning bolt from superQizi. Both ends of the bolt start on the super,
    /// and the end moves onto the piece in 0.5 s; a lightning field then appears there for 1 s. At
    /// 1.5 s the bolt and the piece are destroyed, so the field and the piece vanish together (0.5
    /// + 1 = 1.5).
    /// </summary>
    private void DeleteNormalSuperQizi(XiaoChuQizi qizi, XiaoChuQizi superQizi)
    {
        // Moves the piece one level up in the hierarchy; SetParent(Transform) keeps its world
        // position. Its Animator is then stopped.
        qizi.UI.transform.SetParent(qizi.UI.transform.parent.parent);
        qizi.UI.GetComponent<Animator>().Stop();
        GameObject go = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/SimpleLightningBoltPrefab"));
        // Shifts the bolt by −1 on z on a later DOTween update, after its end points have been
        // placed below.
        DOVirtual.DelayedCall(0, () => { go.transform.position += new Vector3(0, 0, -1); }, true);
        GameObject start = go.transform.Find("LightningStart").gameObject;
        GameObject end = go.transform.Find("LightningEnd").gameObject;
        start.transform.position = superQizi.UI.transform.position;
        end.transform.position = superQizi.UI.transform.position;

        end.transform.DOMove(qizi.UI.transform.position, 0.5f).onComplete = () =>
        {
            GameObject effectGO = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/LightningFieldPrefab"));
            effectGO.transform.position = qizi.UI.transform.position;

            DOVirtual.DelayedCall(1f, () => { GameObject.Destroy(effectGO); }, false);
        };

        DOVirtual.DelayedCall(1.5f, () =>
            {
                GameObject.Destroy(go);
                qizi.Destroy();
            }, false);
    }

    /// <summary>
    /// Destroys the super itself 1.5 s from now, in scaled time; its effect on other pieces is
    /// planned separately by the Calculate methods.
    /// </summary>
    private void DeleteSuperQizi(XiaoChuQizi qizi)
    {
        DOVirtual.DelayedCall(1.5f, () =>
                {
                    qizi.Destroy();
                }, false);
    }
    #endregion

    #region 杂项
    /// <summary>
    /// Sends UPDATE_TASK_UI_AND_PLAY_EFFECT with the piece's Value and the position captured by the
    /// caller, after delay seconds of scaled time.
    /// </summary>
    private void UpdateTaskView(XiaoChuQizi qizi, Vector3 worldPos, float delay = 2f)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            MessageManager.Instance.SendMessage("UPDATE_TASK_UI_AND_PLAY_EFFECT",
                new object[] { qizi.Value, worldPos });
        }, false);
    }

    /// <summary>
    /// Removes qizi's entry after delay, and the removal that leaves the plan empty invokes
    /// finishCallback. Dictionary.Remove on a piece that is already gone just returns false.
    /// </summary>
    private void NotifyEliminationFinish(XiaoChuQizi qizi, float delay = 2f)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            eliminationInfoDic.Remove(qizi);
            if (eliminationInfoDic.Count == 0)
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
        }, false);
    }

    /// <summary>
    /// Sends UPDATE_SCORE_VIEW at once with the piece, its captured position, its whole entry and
    /// the delay, leaving any waiting to the receiver.
    /// </summary>
    private void UpdateScoreView(XiaoChuQizi qizi, Vector3 worldPos, EliminationInfo eliminationInfo, float delay)
    {
        MessageManager.Instance.SendMessage("UPDATE_SCORE_VIEW",
            new object[] { qizi, worldPos, eliminationInfo, delay });
    }
    #endregion
}
