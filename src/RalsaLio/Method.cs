namespace RalsaLio
{
    /// <summary>
    /// How a UIBind entry hooks its UI object; the JSON gives the member name as text.
    /// </summary>
    public enum Method
    {
        Tap,
        Click,
        Get,
        BeginDrag,
        Drag,
        EndDrag
    }
}
