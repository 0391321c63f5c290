using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// A material factory helper class that ensures unique per-stack material
    /// instances.   
    /// </summary>
    public sealed class MaterialFactory : System.IDisposable
    {
        /// <summary>
        /// Cache of created materials, keyed by the full shader name; each material is destroyed in
        /// Dispose.
        /// </summary>
        Dictionary<string, Material> m_Materials;

        // We need to keep track of and potentially destroy the materials we create
        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// Gets an unique material instance.
        /// </summary>
        /// <param name="shaderName">Full path to the shader</param>
        /// <returns>A unique material instance</returns>
        public Material Get(string shaderName)
        {
            Material material;

            // Only the first request for a shader name creates a material. Later calls with the
            // same name return that same instance.
            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // Shader.Find returns null when the shader can't be found, so a null shader is
                // never cached.
                if (shader == null)
                    throw new System.ArgumentException("Shader not found (" + shaderName + ")");

                // The name keeps the last path segment: "Hidden/Post FX/Bloom" becomes "PostFX -
                // Bloom". With no slash, LastIndexOf gives -1 and the whole name is kept. DontSave
                // means the scene won't clean it up, hence Dispose.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        #region IDisposable support

        public void Dispose()
        {
            using (var enumerator = m_Materials.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var material = enumerator.Current.Value;
                    GraphicsUtils.Destroy(material);
                }
            }

            // Cleared after destroying, so a later Get builds a new material and never returns a
            // destroyed one.
            m_Materials.Clear();
        }

        #endregion
    }
}
