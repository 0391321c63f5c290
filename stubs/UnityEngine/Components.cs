// Stands in for Unity's state-holding components and assets: renderers, materials, shaders, cameras, lights, audio,
// colliders, rigidbodies, the Animator and text assets. Nothing is rendered, heard or simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> mIds = new Dictionary<string, int>();
        /// <summary>The shader whose placeholder lies in a Resources folder, else null.</summary>
        public static Shader Find(string name) { return Resources.Load<Shader>(name); }
        public static int PropertyToID(string name)
        {
            if (!mIds.TryGetValue(name, out int id)) mIds[name] = id = mIds.Count + 1;
            return id;
        }
        internal static string NameOf(int id) { return mIds.First(p => p.Value == id).Key; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public int renderQueue = 2000;
        [NonSerialized] Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            mFloats = new Dictionary<string, float>(source.mFloats);
        }
        public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public float GetFloat(string propertyName) { return mFloats.TryGetValue(propertyName, out float v) ? v : 0f; }
        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }
    }

    public class Texture : Object { }
    public class RenderTexture : Texture
    {
        /// <summary>The camera image last copied in: nothing is drawn, so contents are tracked by image.</summary>
        internal Texture mContent;
        public void DiscardContents() { mContent = null; }
    }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class TextAsset : Object
    {
        internal byte[] mBytes;
        public byte[] bytes { get { return mBytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(mBytes); } }
    }

    public static class Graphics
    {
        /// <summary>The image the screen shows.</summary>
        internal static Texture mScreen;
        /// <summary>Copies the image a texture holds into a render texture, or onto the screen when dest is null.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            Texture image = source is RenderTexture rt ? rt.mContent : source;
            if (dest == null) mScreen = image; else dest.mContent = image;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public int sortingOrder;
        public bool enabled = true;
        [NonSerialized] bool mOwnMaterial;

        /// <summary>As in Unity: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!mOwnMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); mOwnMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; mOwnMaterial = false; if (sharedMaterials.Length > 0) sharedMaterials[0] = value; }
        }
        public Material[] materials
        {
            get
            {
                if (sharedMaterials.Length == 0 && sharedMaterial != null) sharedMaterials = new[] { sharedMaterial };
                if (!mOwnMaterial) { sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray(); mOwnMaterial = true; }
                if (sharedMaterials.Length > 0) sharedMaterial = sharedMaterials[0];
                return sharedMaterials;
            }
            set { sharedMaterials = value; sharedMaterial = value.Length > 0 ? value[0] : null; mOwnMaterial = false; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        [NonSerialized] RenderTexture mImage;

        /// <summary>
        /// What the camera draws stands as one blank image; OnRenderImage(source, destination) on its behaviours
        /// replaces the copy of it into its target texture, or onto the screen.
        /// </summary>
        internal void Render()
        {
            if (mImage == null) { mImage = new RenderTexture { name = name + " image" }; mImage.mContent = mImage; }
            bool handled = false;
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>().Where(b => b.gameObject == gameObject && b.isActiveAndEnabled))
                handled |= Engine.CallMessage(b, "OnRenderImage", mImage, targetTexture);
            if (!handled) Graphics.Blit(mImage, targetTexture);
        }
    }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The clips played, in order: playing only records them.</summary>
        public List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class MeshCollider : Collider { }

    public enum ForceMode { Acceleration = 5 }
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;

        /// <summary>An angular acceleration about the body's own axes for one frame, capped by maxAngularVelocity.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    /// <summary>A clip the prefab gives for a trigger: each event calls its method on the GameObject at its time.</summary>
    [Serializable]
    public class AnimatorClip
    {
        public string trigger;
        public AnimationEventData[] events = new AnimationEventData[0];
    }
    [Serializable]
    public class AnimationEventData
    {
        public float time;
        public string function;
    }

    public class Animator : Behaviour
    {
        public AnimatorClip[] clips = new AnimatorClip[0];
        public void SetTrigger(string name)
        {
            foreach (AnimatorClip clip in clips.Where(c => c.trigger == name))
                foreach (AnimationEventData e in clip.events)
                {
                    string function = e.function;
                    Engine.mTimers.Add(new KeyValuePair<float, Action>(Time.time + e.time, () => {
                        if (this != null && isActiveAndEnabled) gameObject.SendMessage(function);
                    }));
                }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
