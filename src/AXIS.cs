/// <summary>
/// A cell of the 6x6 board: X is the column, Y the row.
/// </summary>
public struct AXIS
{
    public int X;
    public int Y;

    public AXIS(int x, int y)
    {
        X = x;
        Y = y;
    }
}
