namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Destroys an object the post-processing stack made, such as a material: at the end of
        /// the frame while playing, at once otherwise.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (Application.isPlaying)
                Object.Destroy(obj);
            else
                Object.DestroyImmediate(obj);
        }
    }
}
