namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// A cell position of the grid engine: X is the column, Y the row. Field order must match the
    /// native point layout.
    /// </summary>
    public struct TGridCoord
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// The view grid's data callbacks; GrandViewGrid answers through IGrandViewGridEvents only.
    /// </summary>
    public interface IGrandViewGridCallBack
    {
    }

    /// <summary>
    /// The pivot grid's callback and event sinks, the types of IGrandPTGrid.CallBack and Events.
    /// </summary>
    public interface IGrandPTGridCallBack
    {
    }

    public interface IGrandPTGridEvents
    {
    }
}
