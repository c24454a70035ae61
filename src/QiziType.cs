/// <summary>
/// Kind of a piece. The order matters: QipanView.CalculateEliminationQiziBeforePassLevel uses the
/// value as an index into a table of powers of ten.
/// </summary>
public enum QiziType
{
    NORMAL = 0,
    HOR_LINE,
    VER_LINE,
    BOOM,
    SUPER,
    UNDEFINE
}
