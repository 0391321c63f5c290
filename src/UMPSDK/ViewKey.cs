namespace UMPSDK
{
    /// <summary>
    /// Keys of the views that close themselves. CloseView takes them as layers, so each equals the
    /// layer its view is shown on.
    /// </summary>
    public class ViewKey
    {
        public const int bullet = Layer.STONE_BLAST_WIN;
        public const int noAdsView = Layer.STONE_BLAST_WIN;
    }
}
