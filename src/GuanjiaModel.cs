/*
 * Holds one level's data: score thresholds, goals, prop counts, the ice-block layout and a queue
 * of piece values for the board. Piece values live in data as 180 rows of 10, consumed per column:
 * dataPos holds each column's next row. GetItemValue consumes a value, while PreviewItemValue
 * looks ahead without moving. RecordCurrentDataState and StepBack save and restore dataPos on a
 * stack for undo. Level, Moves and TaskArr notify visitors whenever they are set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalsaLio;

public class GuanjiaModel : RalsaLio.JsonModel
{
    private int level;
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            // Visitors are notified on every set, even when the value is unchanged.
            this.NotifyVisitor("Level", level);
        }
    }

    private int moves;
    public int Moves
    {
        get
        {
            return moves;
        }
        set
        {
            moves = value;
            this.NotifyVisitor("Moves", moves);
        }
    }

    public int Score1;
    public int Score2;
    public int Score3;
    public int UpperLimitScore;
    public int CurrentScore;

    public struct Task
    {
        public int value;
        public int totalCount;
        public int eliminateCount;
    }
    private Task[] taskArr;
    public Task[] TaskArr
    {
        get
        {
            return taskArr;
        }
        set
        {
            taskArr = value;
            this.NotifyVisitor("TaskArr", value);
        }
    }

    public string QipanLayoutFilePath; // 棋盘布局文件路径

    public int StepBackResidualTimes = 3; // 悔棋备份剩余次数
    public int VerEliminationResidualTimes = 3; // 纵向消除道具剩余个数
    public int HorEliminationResidualTimes = 3; // 横向消除道具剩余数目
    public int HammerResidualTimes = 3; // 锤子道具剩余数目
    public int MagicResidualTimes = 3; // 魔法补充道具剩余数目
    public int ReflashResidualTimes = 3; // 刷新道具剩余数目

    public Reward[] Rewards;

    public bool HasIceBlock; // 该关卡是否有冰块。
    public string IceBlockLayoutPath;  // 冰块布局文件路径
    public string IceBlockLayout; // 冰块布局数据
    public int[] IceBlockData = new int[70]; // 冰块布局，7行10列。

    public string QiziDataPath; // 棋子数据文件路径
    private int[] data = new int[1800]; // 棋子数据，每行10个，共180行。
    private int[] dataPos = new int[10];

    public double P1;
    public double P2;
    public double P4;
    public double P8;
    public double P16;
    public double P32;
    public double PosX;
    public double PosY;

    public override void Init()
    {
        base.Init();
        // InitQiziData reads QiziDataPath, HasIceBlock, IceBlockLayoutPath and the P weights, so
        // those fields must already hold their values when it runs.
        InitQiziData();
    }

    /// <summary>
    /// 初始化棋子数据和冰块布局。
    /// 如果有棋子数据文件就加载，否则随机生成。
    /// </summary>
    private void InitQiziData()
    {
        TextAsset ta = Resources.Load<TextAsset>(QiziDataPath);
        if (ta != null)
        {
            // The file is a comma-separated list of integers copied into data in order. If it
            // holds fewer than 1800 entries, the rest keep their earlier values.
            string[] numArr = ta.text.Split(',');
            for (int i = 0; i < numArr.Length; i++)
            {
                data[i] = int.Parse(numArr[i]);
            }
        }
        else
        {
            BuildData();
        }
        
        if (HasIceBlock)
        {
            TextAsset iceblock_ta = Resources.Load<TextAsset>(IceBlockLayoutPath);
            if (iceblock_ta == null)
            {
                // A missing layout file falls back to the default layout resource, and the first
                // 70 values fill IceBlockData.
                iceblock_ta = Resources.Load<TextAsset>("Model/qipan_iceblock_layout_default");
            }
            IceBlockLayout = iceblock_ta.text;

            string[] numArr = IceBlockLayout.Split(',');
            for (int i = 0; i < 70; i++)
            {
                IceBlockData[i] = int.Parse(numArr[i]);
            }
        }
    }


    public void SaveQiziData()
    {
        // Writes into the project's Resources folder with a .bytes extension, so
        // Resources.Load<TextAsset>(QiziDataPath) in InitQiziData finds the saved values. The
        // output is the values joined by commas, with no trailing comma.
        string strFileName = Application.dataPath + "/Resources/" + QiziDataPath + ".bytes";
        string strData = string.Empty;

        for (int i = 0; i < data.Length; i++)
        {
            strData = string.Concat(strData, string.Empty, data[i], i < data.Length - 1 ? "," : string.Empty);
        }
        System.IO.File.WriteAllText(strFileName, strData);

        if (HasIceBlock)
        {
            string strIceBlockFileName = Application.dataPath + "/Resources/" + IceBlockLayoutPath + ".bytes";
            Debug.Log(strIceBlockFileName);
            string strIceBlockData = string.Empty;

            for (int i = 0; i < IceBlockData.Length; i++)
            {
                strIceBlockData = string.Concat(strIceBlockData, string.Empty, IceBlockData[i], i < IceBlockData.Length - 1 ? "," : string.Empty);
            }

            System.IO.File.WriteAllText(strIceBlockFileName, strIceBlockData);
        }
    }

    public void SetQiziValue(int index, int value)
    {
        data[index] = value;
    }

    /// <summary>
    /// 获取某一列下一个棋子的值，并更新该列的读取位置。
    /// </summary>
    /// <param name="column">列号。</param>
    /// <param name="index">该值在棋子数据中的索引。</param>
    /// <returns></returns>
    public int GetItemValue(int column, out int index)
    {
        // The column's read position is used and then incremented. For example, column 3 with
        // dataPos[3] = 5 reads data[53] and leaves dataPos[3] at 6.
        index = dataPos[column]++ * 10 + column;
        int value = data[index];

        return value;
    }

    /// <summary>
    /// 获取棋子队列中的值， 没有做 索引的 更新。
    /// </summary>
    /// <param name="column"></param>
    /// <param name="pos"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public int PreviewItemValue(int column, int pos, out int index)
    {
        // pos counts rows ahead of the current read position. With dataPos[3] = 5, pos 2 reads
        // data[73] and dataPos stays unchanged.
        index = (dataPos[column] + pos) * 10 + column;
        return data[index];
    }

    /// <summary>
    /// Each entry is a copy of all 10 column read positions.
    /// </summary>
    Stack<int[]> historyRecord = new Stack<int[]>(); // 进栈 一组一组 数据。

    public void RecordCurrentDataState()
    {
        int[] curRecord = new int[10];
        // Pushing before filling works because the stack holds the same array reference that the
        // loop fills.
        historyRecord.Push(curRecord);
        for (int i = 0; i < 10; i++)
        {
            curRecord[i] = dataPos[i];
        }
    }

    public void CancelRecordCurrentDataState()
    {
        // Discards the latest record without restoring it; Stack.Pop throws
        // InvalidOperationException when the stack is empty.
        historyRecord.Pop();
    }

    public void StepBack()
    {
        // An empty history makes StepBack do nothing.
        int[] curRecord = historyRecord.Count > 0 ? historyRecord.Pop() : null;
        if (curRecord != null)
        {
            for (int i = 0; i < 10; i++)
            {
                dataPos[i] = curRecord[i];
            }
        }
    }

    public bool HasHistoryRecord()
    {
        return historyRecord.Count > 0;
    }
    
    // 生成棋子数据.
    public void BuildData()
    {
        int[] banArr = new int[0]; // 指定了值的位置列表.
        int[] backArr = new int[0]; // 指定位置对应的值.

        // Fills all 1800 slots row by row, with j as the row and k as the column within a row of
        // 10.
        for (int i = 0; i < 1800; i++)
        {
            int j = i / 10;
            int k = i % 10;
            bool bIsLoop = true;
            for (int index = 0; index < banArr.Length; index++)
            {
                if (banArr[index] == i)
                {
                    data[i] = backArr[index];
                    bIsLoop = false;
                    break;
                }
            }
            // Rerolls until the new value does not complete three equal values with the two cells
            // to its left or the two cells above it. The k > 0 and j > 0 checks keep data[i - 1]
            // inside the current row and data[i - 10] on the board.
            while (bIsLoop)
            {
                data[i] = GetRandom();

                #region 避免生成可直接消除的排列
                int nEliminationCount = 1;  // 同值连续个数达到3个则重新生成.
                if (k > 0 && data[i - 1] == data[i])
                {
                    nEliminationCount++;
                    if (k > 1 && data[i - 2] == data[i])
                    {
                        nEliminationCount++;
                    }
                }
                if (nEliminationCount >= 3)
                {
                    continue;
                }

                nEliminationCount = 1;
                if (j > 0 && data[i - 10] == data[i])
                {
                    nEliminationCount++;
                    if (j > 1 && data[i - 20] == data[i])
                    {
                        nEliminationCount++;
                    }
                }
                if (nEliminationCount < 3)
                {
                    bIsLoop = false;
                }
                #endregion
            }
        }
    }

    // 按概率随机生成棋子数值。
    private int GetRandom()
    {
        // Maps Random.value onto cumulative ranges of P1, P2, P4, P8 and P16, and anything at or
        // above their sum returns 32. For example, P1 = 0.3 and P2 = 0.3 make 0.45 return 2.
        float fValue = UnityEngine.Random.value;
        if (0 <= fValue && fValue < P1)
        {
            return 1;
        }
        else if (P1 <= fValue && fValue < P1+P2)
        {
            return 2;
        }
        else if (P1 + P2 <= fValue && fValue < P1 + P2 + P4)
        {
            return 4;
        }
        else if (P1 + P2 + P4 <= fValue && fValue < P1 + P2 + P4 + P8)
        {
            return 8;
        }
        else if (P1 + P2 + P4 + P8 <= fValue && fValue < P1 + P2 + P4 + P8 + P16)
        {
            return 16;
        }
        else
        {
            return 32;
        }
    }

    public class Reward
    {
        public int itemID;
        public int lowerCount;
        public int upperCount;
        public double probability;
    }
}
