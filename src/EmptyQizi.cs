/// <summary>
/// A hole in the board: it has no piece or UI, and falling pieces pass over it.
/// </summary>
public class EmptyQizi : Qizi
{
    public EmptyQizi(int r, int c) : base(r, c)
    {
    }
}
