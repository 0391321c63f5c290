namespace UMPSDK
{
    public static class UMPSDKLib
    {
        /// <summary>
        /// The same view keys, reached through the library.
        /// </summary>
        public class ViewKey : UMPSDK.ViewKey
        {
        }
    }
}
