namespace StoneBlast
{
    /// <summary>
    /// Where a level stands. Shots are allowed only while ready or playing_interactive.
    /// </summary>
    public enum StoneBlastGameState
    {
        preparing,
        ready,
        playing_interactive,
        playing_non_interactive,
        game_end
    }
}
