/*
 * Works out which pieces a move clears on the 7-row by 10-column board (qiziArr[row][column], rows
 * 0..6, columns 0..9) and returns them for the caller to eliminate. NormalMatch grows same-value
 * runs through the moved piece and classifies the shape as a run of 3, a run of 4, a T/L cross, or
 * a run of 5 or more. In doing so it may turn one board piece into a line, boom or super piece.
 * SpecialMatch dispatches on one special piece's type, and the two-piece Special methods handle
 * special pieces used together. Several methods rewrite qiziType on pieces still on the board, and
 * each reports its kind of clear through eliminationType.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EliminationMatch : RalsaLio.Singleton<EliminationMatch>
{
    #region MatchAlgorithm
    /// <summary>
    /// 普通消除算法，横向和竖向查找同值的棋子，并按消除的形状设置合成的特殊棋子。
    /// </summary>
    /// <returns>返回可消除列表，如果不够消除， 则返回 null。</returns>
    public List<XiaoChuQizi> NormalMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        // Cells that are null or hold some other kind of Qizi stop a run, because the as-cast
        // gives null for them.
        Qizi[][] qiziArr = qizi.view.qiziArr;
        int horCount = 0;// hor消除数量
        int verCount = 0;// ver消除数量
        // Sums the sizes of every kept run, so a piece that sits in both a horizontal and a
        // vertical run counts twice: a plus shape of 3 by 3 through qizi gives 6, not 5.
        int specialBlockNumber = 0; // 参与消除的棋子个数
        bool bSpecialQiziType = false; // true表示该消除队列中含有特殊类型棋子.

        // The run starts with qizi, then adds left neighbours walking outward, then right
        // neighbours walking outward. The list order is therefore qizi, its nearest left piece and
        // onward, then its nearest right piece and onward.
        List<XiaoChuQizi> horList = new List<XiaoChuQizi>();
        horList.Add(qizi);
        for (int i = qizi.Column - 1; i >= 0; i--)
        {
            XiaoChuQizi temp = qiziArr[qizi.Row][i] as XiaoChuQizi;
            if (temp != null && temp.Value == qizi.Value)
            {
                horList.Add(temp);
            }
            else
            {
                break;
            }
        }
        // The right-hand scan stops at column 9 and the downward scans stop at row 6, the last
        // board indices.
        for (int i = qizi.Column + 1; i <= 9; i++)
        {
            XiaoChuQizi temp = qiziArr[qizi.Row][i] as XiaoChuQizi;
            if (temp != null && temp.Value == qizi.Value)
            {
                horList.Add(temp);
            }
            else
            {
                break;
            }
        }

        // A run shorter than 3 is dropped entirely, so horCount stays 0 and the cross search below
        // may look for a perpendicular run elsewhere.
        if (horList.Count >= 3)
        {
            for (int i = 0; i < horList.Count; i++)
            {
                if (horList[i].qiziType != QiziType.NORMAL)
                {
                    bSpecialQiziType = true;
                }
                specialBlockNumber++;
                horCount++;
            }
        }
        else
        {
            horList.Clear();
        }

        // Same run building on the column, upward first and then downward, again starting with
        // qizi.
        List<XiaoChuQizi> verList = new List<XiaoChuQizi>();
        verList.Add(qizi);
        for (int i = qizi.Row - 1; i >= 0; i--)
        {
            XiaoChuQizi temp = qiziArr[i][qizi.Column] as XiaoChuQizi;
            if (temp != null && temp.Value == qizi.Value)
            {
                verList.Add(temp);
            }
            else
            {
                break;
            }
        }
        for (int i = qizi.Row + 1; i <= 6; i++)
        {
            XiaoChuQizi temp = qiziArr[i][qizi.Column] as XiaoChuQizi;
            if (temp != null && temp.Value == qizi.Value)
            {
                verList.Add(temp);
            }
            else
            {
                break;
            }
        }
        if (verList.Count >= 3)
        {
            for (int i = 0; i < verList.Count; i++)
            {
                if (verList[i].qiziType != QiziType.NORMAL)
                {
                    bSpecialQiziType = true;
                }
                specialBlockNumber++;
                verCount++;
            }
        }
        else
        {
            verList.Clear();
        }

        // Only the vertical run through qizi matched. Each other member is tried as the centre of
        // a horizontal run, which catches L and T shapes whose corner is not the moved piece. The
        // first such run of 3 or more is kept and the search stops there.
        if (horCount == 0 && verCount >= 3)
        {
            for (int i = 0; i < verList.Count; i++)
            {
                // qizi is skipped because its own horizontal run was already found to be shorter
                // than 3.
                if(verList[i] !=qizi )
                {
                    horList.Clear();
                    horList.Add(verList[i]);
                    for (int j = verList[i].Column - 1; j >= 0; j--)
                    {
                        XiaoChuQizi temp = qiziArr[verList[i].Row][j] as XiaoChuQizi;
                        if (temp != null && temp.Value == verList[i].Value)
                        {
                            horList.Add(temp);
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int j = verList[i].Column + 1; j <= 9; j++)
                    {
                        XiaoChuQizi temp = qiziArr[verList[i].Row][j] as XiaoChuQizi;
                        if (temp != null && temp.Value == verList[i].Value)
                        {
                            horList.Add(temp);
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (horList.Count >= 3)
                    {
                        for (int j = 0; j < horList.Count; j++)
                        {
                            if (horList[j].qiziType != QiziType.NORMAL)
                            {
                                bSpecialQiziType = true;
                            }
                            specialBlockNumber++;
                            horCount++;
                        }
                        break;
                    }
                    else
                    {
                        horList.Clear();
                    }
                }
            }
        }
        else if (horCount >= 3 && verCount == 0)
        {
            // Mirror of the search above: each other member of the horizontal run is tried as the
            // centre of a vertical run, and the first one of 3 or more is kept.
            for (int i = 0; i < horList.Count; i++)
            {
                if (horList[i] != qizi)
                {
                    verList.Clear();
                    verList.Add(horList[i]);
                    for (int j = horList[i].Row - 1; j >= 0; j--)
                    {
                        XiaoChuQizi temp = qiziArr[j][horList[i].Column] as XiaoChuQizi;
                        if (temp != null && temp.Value == horList[i].Value)
                        {
                            verList.Add(temp);
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int j = horList[i].Row + 1; j <= 6; j++)
                    {
                        XiaoChuQizi temp = qiziArr[j][horList[i].Column] as XiaoChuQizi;
                        if (temp != null && temp.Value == horList[i].Value)
                        {
                            verList.Add(temp);
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (verList.Count >= 3)
                    {
                        for (int j = 0; j < verList.Count; j++)
                        {
                            if (verList[j].qiziType != QiziType.NORMAL)
                            {
                                bSpecialQiziType = true;
                            }
                            specialBlockNumber++;
                            verCount++;
                        }
                        break;
                    }
                    else
                    {
                        verList.Clear();
                    }
                }
            }
        }


        // If none of the branches below matches (no run reached 3), retList stays null and null is
        // returned. eliminationType is set only here, so this method always reports NORMAL even
        // when it creates a special piece.
        List<XiaoChuQizi> retList = null;
        eliminationType = EliminationType.NORMAL;
        // A single straight run of exactly 3 with no crossing run.
        if (specialBlockNumber == 3)
        {
            retList = horList.Count >= 3 ? horList : verList;
        }
        else if (specialBlockNumber == 4)
        {
            // A single run of 4, since runs shorter than 3 were discarded. Nothing is converted if
            // the run already holds a special piece. Otherwise one piece becomes a line piece
            // whose direction follows the run's axis.
            retList = horList.Count >= 3 ? horList : verList;
            QipanView qipanView = qizi.view;
            bool bRand = false;
            // The first member that is the view's ObjBegin or ObjEnd is converted, and bRand stops
            // a second conversion.
            for (int i = 0; i < retList.Count; i++)
            {
                XiaoChuQizi temp = retList[i];
                if (!bSpecialQiziType && !bRand)
                {
                    if (temp == qipanView.ObjBegin || temp == qipanView.ObjEnd)
                    {
                        temp.isSynthesisType = true;
                        temp.qiziType = horList.Count >= 3 ? QiziType.HOR_LINE : QiziType.VER_LINE;
                        bRand = true;
                    }
                }
            }

            // When neither ObjBegin nor ObjEnd is in the run, entry 1 is converted instead. With
            // the list order above, that is qizi's nearest left or upper neighbour, or the nearest
            // right or lower one if qizi has none on that side.
            if (!bSpecialQiziType && !bRand)
            {
                XiaoChuQizi temp = retList[1];
                temp.isSynthesisType = true;
                temp.qiziType = horList.Count >= 3 ? QiziType.HOR_LINE : QiziType.VER_LINE;
            }
        }
        else if(5 > horCount && horCount >= 3 && 5 > verCount && verCount >= 3)  // T type
        {
            // Both runs hold 3 or 4 pieces, a T or L shape. For example, a run of 3 each way
            // sharing one piece gives specialBlockNumber 6 and a 5-piece result. retList is the
            // same list object as horList, so vertical pieces are appended into horList itself.
            // The shared piece is found by reference and becomes BOOM unless a special piece is
            // already involved.
            retList = horList;
            for (int i = 0; i < verList.Count; i++)
            {
                XiaoChuQizi xiaochu_qizi = verList[i];
                bool bInsert = false;
                for (int j = 0; j < horList.Count; j++)
                {
                    XiaoChuQizi temp = horList[j];
                    if (xiaochu_qizi == temp)
                    {
                        if (!bSpecialQiziType)
                        {
                            xiaochu_qizi.isSynthesisType = true;
                            xiaochu_qizi.qiziType = QiziType.BOOM;
                        }
                        bInsert = true;
                        break;
                    }
                }
                if (!bInsert)
                {
                    retList.Add(xiaochu_qizi);
                }
            }
        }
        else if (horCount >= 5 || verCount >= 5 )// line  type hor or ver
        {
            // Reached when either run has 5 or more pieces, including a 5-run crossed by a 3-run.
            // That case gives horCount 5, which keeps it out of the T branch. Here the result is a
            // fresh list holding the horizontal run followed by vertical pieces not already in it.
            retList = new List<XiaoChuQizi>();
            for (int i = 0; i < horList.Count; i++)
            {
               retList.Add( horList[i]);
            }

            bool bRand = false;
            for (int i = 0; i < verList.Count; i++)
            {
                XiaoChuQizi xiaochu_qizi = verList[i];
                bool bInsert = false;
                for (int j = 0; j < horList.Count; j++)
                {
                    XiaoChuQizi temp = horList[j];
                    if (xiaochu_qizi == temp)
                    {
                        if (!bSpecialQiziType)
                        {
                            xiaochu_qizi.isSynthesisType = true;
                            xiaochu_qizi.qiziType = QiziType.SUPER;
                            bRand = true;
                        }
                        bInsert = true;
                        break;
                    }
                }
                if (!bInsert)
                {
                    retList.Add(xiaochu_qizi);
                }
            }
            
            // With no shared piece converted, as in a lone 5-run where verList is empty, entry 2
            // becomes SUPER. For a horizontal 5-run with two pieces on each side of qizi, that is
            // qizi's second left neighbour.
            if(!bRand && !bSpecialQiziType)
            {
                XiaoChuQizi temp = retList[2];
                temp.isSynthesisType = true;
                temp.qiziType = QiziType.SUPER;
            }
        }
        

        return retList;
    }
    #endregion

    #region SpecialMatch
    /// <summary>
    /// 特殊消除算法，根据传入棋子的类型选择消除方式。
    /// </summary>
    /// <param name="qizi">一个特殊类型的棋子.</param>
    /// <param name="eliminationType"></param>
    /// <returns></returns>
    public List<XiaoChuQizi> SpecialMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        // Any type other than the three checked here falls through to the super algorithm.
        if (qizi.qiziType == QiziType.HOR_LINE) // 横向消除算法.
        {
            return SpecialHorLineMatch(qizi, out eliminationType);
        }
        else if (qizi.qiziType == QiziType.VER_LINE) // 竖向消除算法.
        {
            return SpecialVerLineMatch(qizi, out eliminationType);
        }
        else if (qizi.qiziType == QiziType.BOOM) // 爆炸消除算法.
        {
            return SpecialBoomMatch(qizi, out eliminationType);
        }
        else // 超级消除算法.
        {
            return SpecialSuperMatch(qizi, out eliminationType);
        }
    }

    /// <summary>
    /// 横向直线消除法。
    /// </summary>
    /// <param name="qizi"></param>
    /// <param name="eliminationType"></param>
    /// <returns></returns>
    List<XiaoChuQizi> SpecialHorLineMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        Qizi[][] qiziArr = qizi.view.qiziArr;
        int row = qizi.Row;

        eliminationType = EliminationType.HOR_LINE;

        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        // The whole row is returned in column order 0..9, qizi included, with empty cells and
        // other kinds of Qizi skipped.
        for (int i = 0; i <= 9; i++)// 消除这一行的所有棋子.
        {
            XiaoChuQizi temp = qiziArr[row][i] as XiaoChuQizi;

            if (temp != null)
            {
                result.Add(temp);
            }
        }
        return result;
    }

    /// <summary>
    /// 竖向直线消除法。
    /// </summary>
    /// <param name="qizi"></param>
    /// <param name="eliminationType"></param>
    /// <returns></returns>
    List<XiaoChuQizi> SpecialVerLineMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        Qizi[][] qiziArr = qizi.view.qiziArr;
        int column = qizi.Column;

        eliminationType = EliminationType.VER_LINE;

        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        // The whole column is returned in row order 0..6, qizi included.
        for (int j = 0; j <= 6; j++)// 消除这一列的所有棋子.
        {
            XiaoChuQizi temp = qiziArr[j][column] as XiaoChuQizi;
            if (temp != null)
            {
                result.Add(temp);
            }
        }
        return result;
    }

    /// <summary>
    /// 爆炸消除算法.
    /// </summary>
    /// <param name="qizi"></param>
    /// <returns></returns>
    List<XiaoChuQizi> SpecialBoomMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        Qizi[][] qiziArr = qizi.view.qiziArr;
        eliminationType = EliminationType.BOOM;

        List<XiaoChuQizi> result = new List<XiaoChuQizi>();

        #region 菱形爆炸算法.
        // Visits offsets with |i| + |j| <= 2, a diamond of 13 cells centred on qizi with the
        // centre included. Off-board cells are skipped, so a piece at row 0, column 0 reaches only
        // 6 cells.
        for (int i = -2; i <= 2; i++)
        {
            for (int j = -2; j <= 2; j++)
            {
                if(Mathf.Abs(i) + Mathf.Abs(j) > 2)
                {
                    continue;
                }

                int row = qizi.Row + i;
                int column = qizi.Column + j;

                if (0 <= row && row <= 6 && 0 <= column && column <= 9)
                {
                    XiaoChuQizi temp = qiziArr[row][column] as XiaoChuQizi;

                    if (temp != null)
                    {
                        result.Add(temp);
                    }
                }
            }
        } 
		#endregion

        return result;
    }

    /// <summary>
    /// 超级消除算法，随机选择一个数值，消除所有该数值的普通棋子。
    /// </summary>
    /// <param name="qizi"></param>
    /// <returns></returns>
    List<XiaoChuQizi> SpecialSuperMatch(XiaoChuQizi qizi, out EliminationType eliminationType)
    {
        Qizi[][] qiziArr = qizi.view.qiziArr;
        eliminationType = EliminationType.SUPER;

        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        result.Add(qizi);// 自己也消除.

        // Random.value lies in [0, 1], so each of 1, 2, 4 and 8 is picked about one time in four.
        // A value of exactly 1 lands in the last branch.
        float value = Random.value;
        int num;
        if (value < 0.25f)
        {
            num = 1;
        }
        else if (value >= 0.25f && value < 0.5f)
        {
            num = 2 ;
        }
        else if (value >= 0.5f && value < 0.75f)
        {
            num = 4;
        }
        else
        {
            num = 8;
        }
        // Only NORMAL pieces of that value are added, so special pieces, such as qizi when it is
        // special, are not added a second time.
        for (int i = 0; i <= 6; i++)// 消除数值为 num 的普通棋子。
        {
            for (int j = 0; j <= 9; j++)
            {
                XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;

                if (temp != null && temp.Value == num && temp.qiziType == QiziType.NORMAL)
                {
                    result.Add(temp);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Reports whether the row (isRow true) or column at index holds at least one XiaoChuQizi. An
    /// index off the board gives false, which the band shift in SpecialLineBoomMatch treats the
    /// same as an empty line.
    /// </summary>
    bool IsExistEliminationQizi(XiaoChuQizi qizi, int index, bool isRow)
    {
        bool bRet = false;
        if (index >= 0 && index <= 6 && isRow)
        {
            for (int i = 0; i <= 9; i++)
            {
                if (qizi.view.qiziArr[index][i] is XiaoChuQizi)
                {
                    bRet = true;
                    break;
                }
            }
        }
        else if (index >= 0 && index <= 9 && !isRow)
        {
            for (int i = 0; i <= 6; i++)
            {
                if (qizi.view.qiziArr[i][index] is XiaoChuQizi)
                {
                    bRet = true;
                    break;
                }
            }
        }
        return bRet;
    }

    public List<XiaoChuQizi> SpecialLineBoomMatch(XiaoChuQizi lineQizi, XiaoChuQizi boomQizi, out EliminationType eliminationType, out int leftColumnOrUpRow, out int rightColumnOrDownRow)
    {
        Qizi[][] qiziArr = lineQizi.view.qiziArr;
        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        eliminationType = EliminationType.LINE_BOOM;
        if(lineQizi.qiziType == QiziType.HOR_LINE)
        {
            // The band spans four rows, from one above the line piece to two below it.
            int hoRow = lineQizi.Row;
            int hoRowSmall = lineQizi.Row - 1;
            int hoRowBig = lineQizi.Row + 2;
            int tempUp = hoRowSmall;
            int tempDown = hoRowBig;

            // The out bounds are set from the unshifted band, because the loop below changes only
            // tempUp and tempDown.
            leftColumnOrUpRow = tempUp;
            rightColumnOrDownRow = tempDown;

            // Each empty or off-board row above the piece moves the band down by one, and each one
            // below moves it up by one. For example, Row 6 starts as rows 5..8; rows 7 and 8 are
            // off the board, so the band becomes 3..6. Row 0 starts at -1..2 and becomes 0..3.
            for(int i = hoRowSmall; i <= hoRowBig; i++)// 两侧的行没有棋子时，平移消除范围。
            {
                if(i < hoRow && !IsExistEliminationQizi(lineQizi, i, true))
                {
                    tempUp++;
                    tempDown++;
                }
                else if (i > hoRow && !IsExistEliminationQizi(lineQizi, i, true))
                {
                    tempUp--;
                    tempDown--;
                }
            }

            // Rows of the shifted band that fall outside 0..6 are skipped.
            for(int i = Mathf.Max(tempUp, 0); i<= Mathf.Min(tempDown, 6); i++)// 消除范围内的棋子。
            {
                for(int j = 0; j <= 9; j++)
                {
                    XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                    if(temp != null)
                    {
                        result.Add(temp);
                    }
                }
            }
        }
        else
        {
            // The vertical case does the same with a 4-column band from Column-1 to Column+2,
            // skipping columns outside 0..9.
            int hoCol = lineQizi.Column;
            int hoColSmall = lineQizi.Column - 1;
            int hoColBig = lineQizi.Column + 2;
            int tempUp = hoColSmall;
            int tempDown = hoColBig;

            leftColumnOrUpRow = tempUp;
            rightColumnOrDownRow = tempDown;

            // Same shift rule on columns. For Column 9 the band 8..11 loses columns 10 and 11 and
            // becomes 6..9.
            for (int i = hoColSmall; i <= hoColBig; i++)
            {
                if (i < hoCol && !IsExistEliminationQizi(lineQizi, i, false))
                {
                    tempUp++;
                    tempDown++;
                }
                else if (i > hoCol && !IsExistEliminationQizi(lineQizi, i, false))
                {
                    tempUp--;
                    tempDown--;
                }
            }

            for (int i = 0; i <= 6; i++)// 消除范围内的棋子。
            {
                for (int j = Mathf.Max(tempUp, 0); j <= Mathf.Min(tempDown, 9); j++)
                {
                    XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                    if (temp != null)
                    {
                        result.Add(temp);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Line piece combined with a super piece. The result is superQizi plus every piece of
    /// lineQizi's value that is NORMAL or already a line piece; other special types of that value
    /// are left out.
    /// </summary>
    public List<XiaoChuQizi> SpecialLineSuperMatch(XiaoChuQizi lineQizi, XiaoChuQizi superQizi, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.LINE_SUPER;

        Qizi[][] qiziArr = lineQizi.view.qiziArr;
        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        result.Add(superQizi);
        int count = 0;
        for (int i = 0; i <= 6; i++)
        {
            for (int j = 0; j <= 9; j++)
            {
                XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                if (temp != null && temp.Value == lineQizi.Value)// 同值的普通棋子交替变为横竖消除棋子，统一消除。
                {
                    if (temp.qiziType == QiziType.NORMAL)
                    {
                        // NORMAL pieces are rewritten in row-major scan order as HOR_LINE,
                        // VER_LINE, HOR_LINE and so on. count advances only on these conversions,
                        // so existing line pieces do not disturb the alternation.
                        temp.qiziType = (count++ % 2 == 0) ? QiziType.HOR_LINE : QiziType.VER_LINE;
                        result.Add(temp);
                    }
                    else if (temp.qiziType == QiziType.HOR_LINE || temp.qiziType == QiziType.VER_LINE)
                    {
                        result.Add(temp);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Every NORMAL or BOOM piece with boomQizi's value is set to BOOM and returned after
    /// superQizi. Pieces of other special types with that value are not included.
    /// </summary>
    public List<XiaoChuQizi> SpecialBoomSuperMatch(XiaoChuQizi boomQizi, XiaoChuQizi superQizi, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.BOOM_SUPER;

        Qizi[][] qiziArr = boomQizi.view.qiziArr;
        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        result.Add(superQizi);
        for (int i = 0; i <= 6; i++)
        {
            for (int j = 0; j <= 9; j++)
            {
                XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                if (temp != null && temp.Value == boomQizi.Value)
                {
                    if (temp.qiziType == QiziType.NORMAL || temp.qiziType == QiziType.BOOM)
                    {
                        temp.qiziType = QiziType.BOOM;
                        result.Add(temp);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// superQizi plus every NORMAL piece sharing normalQizi's value; special pieces of that value
    /// stay on the board.
    /// </summary>
    public List<XiaoChuQizi> SpecialNormalSuperMatch(XiaoChuQizi normalQizi, XiaoChuQizi superQizi, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.NORMAL_SUPER;

        Qizi[][] qiziArr = normalQizi.view.qiziArr;
        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        result.Add(superQizi);
        for (int i = 0; i <= 6; i++)
        {
            for (int j = 0; j <= 9; j++)
            {
                XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                if (temp != null && temp.Value == normalQizi.Value)// 同值的普通棋子消除.
                {
                    if (temp.qiziType == QiziType.NORMAL)
                    {
                        result.Add(temp);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns every piece on the board, both super pieces included through the scan rather than
    /// added separately.
    /// </summary>
    public List<XiaoChuQizi> SpecialSuperSuperMatch(XiaoChuQizi superQizi1, XiaoChuQizi superQizi2, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.SUPER_SUPER;

        Qizi[][] qiziArr = superQizi1.view.qiziArr;
        List<XiaoChuQizi> result = new List<XiaoChuQizi>();
        for (int i = 0; i <= 6; i++)
        {
            for (int j = 0; j <= 9; j++)
            {
                XiaoChuQizi temp = qiziArr[i][j] as XiaoChuQizi;
                if (temp != null)
                {
                    result.Add(temp);
                }
            }
        }
        return result;
    }

    #endregion

    #region  ElementaryMatch

    /// <summary>
    /// Returns the whole column of selectedQizi from the bottom row (6) upward, whatever the
    /// values.
    /// </summary>
    public List<XiaoChuQizi> NormalVerMatch(XiaoChuQizi selectedQizi, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.NORMAL;
        Qizi[][] qiziArr = selectedQizi.view.qiziArr;
        List<XiaoChuQizi> retList = new List<XiaoChuQizi>();
        int column = selectedQizi.Column;
        for (int i = 6; i >= 0; i--)
        {
            XiaoChuQizi temp = qiziArr[i][column] as XiaoChuQizi;
            if (temp != null)
            {
                retList.Add(temp);
            }
        }
        return retList;
    }

    /// <summary>
    /// Returns the whole row of selectedQizi from column 9 down to column 0, whatever the values.
    /// </summary>
    public List<XiaoChuQizi> NormalHorMatch(XiaoChuQizi selectedQizi, out EliminationType eliminationType)
    {
        eliminationType = EliminationType.NORMAL;
        Qizi[][] qiziArr = selectedQizi.view.qiziArr;
        List<XiaoChuQizi> retList = new List<XiaoChuQizi>();
        int row = selectedQizi.Row;
        for (int i = 9; i >= 0; i--)
        {
            XiaoChuQizi temp = qiziArr[row][i] as XiaoChuQizi;
            if (temp != null)
            {
                retList.Add(temp);
            }
        }
        return retList;
    }

    #endregion

}
