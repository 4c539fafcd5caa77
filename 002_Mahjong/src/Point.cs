/// <summary>
/// A tile place on the board: X and Y in half-tile steps (a tile covers two of them each way), Z the layer.
/// </summary>
public struct Point
{
    public static readonly Point Zero = new Point(0, 0, 0);

    public int X;
    public int Y;
    public int Z;

    public Point(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}
