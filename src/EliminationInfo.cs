using UnityEngine;
using DG.Tweening;

/// <summary>
/// Holds one elimination step: its timing, its type, the special tiles involved, and for
/// line-plus-bomb the band of rows or columns it covers.
/// </summary>
public class EliminationInfo
{
    public float startTime; // 消除动作开始时间
    public float eliminationTime; // 消除动作结束时间
    public EliminationType eliminationType; // 消除动作的类型

    public XiaoChuQizi superQizi; // 超级棋子。
    public XiaoChuQizi lineQizi; //横竖棋子
    public XiaoChuQizi boomQizi; // 爆炸棋子

    /// <summary>
    /// 横向消除时上边的行，竖向消除时左边的列。
    /// </summary>
    public int leftColumnOrUpRow;

    /// <summary>
    /// 横向消除时下边的行，竖向消除时右边的列。
    /// </summary>
    public int rightColumnOrDownRow;

    public bool bHorVer;
}
