/// <summary>
/// The layers views are shown on. Every StoneBlast view shares one layer, so they stack on it.
/// </summary>
public static class Layer
{
    public const int STONE_BLAST_WIN = 10;
}
