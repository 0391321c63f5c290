/*
 * Checks the tools and helpers around the game: the level data generator, the environment debug
 * view, an example wheel controller, the texture renderer with antialiasing, the shader material
 * factory, the object pools, and two small scene behaviours. Tests that touch files copy what they
 * need into a temporary root and point Application.dataPath at it. They restore the path and
 * delete the root in a finally block. mCapture runs an action with Console output redirected into
 * a string, so that logged text can be asserted or kept out of the test output.
 */
using System;
using System.IO;
using StoneBlast;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// Console.Out is restored in finally even if the action throws, so later tests never keep
    /// writing into this buffer.
    /// </summary>
    static string mCapture(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(old); }
        return log.ToString();
    }

    [Fact]
    public void TheGeneratorWritesLevelsThatParseBackIntoBuildData()
    {
        TestHost.Reset();
        string root = Path.Combine(Path.GetTempPath(), "stoneblast-gen-" + Guid.NewGuid());
        string resources = Path.Combine(root, "Scripts", "GameData", "Resources");
        Directory.CreateDirectory(Path.Combine(resources, "DataGeneration"));
        // Only the generator inputs and three data files are copied. The generator reads the
        // shipped inputs but writes its output under the temporary root.
        foreach (string file in Directory.GetFiles(TestHost.ResourcesPath("DataGeneration")))
            File.Copy(file, Path.Combine(resources, "DataGeneration", Path.GetFileName(file)));
        foreach (string file in new[] { "stone_blast_level_themes.json", "stone_blast_tower_pattern.yaml", "stone_blast_obstacle_patterns.json" })
            File.Copy(TestHost.ResourcesPath(file), Path.Combine(resources, file));
        string shipped = Application.dataPath;
        Application.dataPath = root;
        try
        {
            // Even with the generator added twice, the output is still expected to have exactly
            // 3504 lines.
            mCapture(() => Play.Run("add StoneBlast.DataGenerator", "add StoneBlast.DataGenerator"));
            Assert.Equal(3504, File.ReadAllLines(Path.Combine(resources, "stone_blast_generated_level_config.json")).Length);
            // The configs are loaded after generation, so GetLevelData reads levels from the newly
            // written file.
            Singleton<StoneBlastDataManager>.Instance.loadCloudConfigs();
            // Level indices 0 and 3499 are checked, and every stone arrangement in each must hold
            // stones.
            foreach (int level in new[] { 0, 3499 })
            {
                StoneBlastLevelBuildData data = null;
                mCapture(() => data = Singleton<StoneBlastDataManager>.Instance.GetLevelData(level));
                Assert.NotEmpty(data.StoneArrangements);
                Assert.All(data.StoneArrangements, a => Assert.NotEmpty(a.Stones));
            }
        }
        finally { Application.dataPath = shipped; Directory.Delete(root, true); }
    }

    [Fact]
    public void TheEnvironmentDebugViewMovesTheCameraAndLightAndSwapsTheGround()
    {
        TestHost.StartMain();
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 before = camera.localPosition;
        Play.Run("view StoneBlastEnvDebugView", "wait 0.1");
        // Opening the view alone does not move the camera.
        Assert.Equal(before, camera.localPosition);
        Play.Run("set CameraPositionXSlider 3", "set CameraFieldSlider 75", "set LightDirectionYSlider 120", "set LightIntensitySlider 2.5",
            "type LightColorInput FF8000FF", "type FogColorInput #112233", "type BackgroundMaterialInput BgNight");
        Assert.Equal(new Vector3(3, before.y, before.z), camera.localPosition);
        Assert.Equal(75, camera.GetComponent<Camera>().fieldOfView);
        Light light = GameObject.Find("Directional Light").GetComponent<Light>();
        Assert.Equal(120, light.transform.localEulerAngles.y, 2);
        Assert.Equal(2.5f, light.intensity);
        // The colour input reads RGBA bytes: FF8000FF gives red 1, green 128/255, blue 0 and alpha
        // 1. The fog input also accepts a leading #.
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), light.color);
        Assert.Equal(new Color(0x11 / 255f, 0x22 / 255f, 0x33 / 255f, 1), Play.Game.CurrentLevelBuildData.Theme.FogColor);
        Assert.Equal("BgNight", GameObject.Find("ground_plane").GetComponent<MeshRenderer>().sharedMaterial.name);
        Play.Run("click CloseButton", "wait 0.1");
        Assert.Null(Host.FindActive("StoneBlastEnvDebugView(Clone)"));
    }

    [Fact]
    public void TheArrowKeysSpinTheWheelAndItsBlurIsClamped()
    {
        TestHost.Reset();
        GameObject wheel = new GameObject("Wheel");
        // The object stays inactive while its components are added, so the controller starts only
        // after acceleration and its renderer are set.
        wheel.SetActive(false);
        Rigidbody body = wheel.AddComponent<Rigidbody>();
        ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 60;
        controller.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
        // A material with a null shader is enough, because only its _MotionAmount float is read.
        controller.motionVectorRenderer.sharedMaterial = new Material((Shader)null);
        wheel.SetActive(true);
        Play.Run("key UpArrow 0.2");
        Assert.True(body.angularVelocity.x < 0);
        float amount = controller.motionVectorRenderer.sharedMaterial.GetFloat("_MotionAmount");
        // The blur amount is the angular velocity divided by -100; for example, -10 rad/s gives
        // 0.1. Holding Up longer pushes it to the 0.25 clamp, and holding DownArrow for 6 s
        // reverses it to -0.25.
        Assert.Equal(-body.angularVelocity.x / 100f, amount, 3);
        Play.Run("key UpArrow 3");
        Assert.True(body.angularVelocity.x < -25);
        Assert.Equal(0.25f, controller.motionVectorRenderer.sharedMaterial.GetFloat("_MotionAmount"));
        Play.Run("key DownArrow 6");
        Assert.Equal(-0.25f, controller.motionVectorRenderer.sharedMaterial.GetFloat("_MotionAmount"));
    }

    [Fact]
    public void TheTextureRendererShowsTheAntialiasedImageOrDisablesItself()
    {
        TestHost.Reset();
        GameObject scene = new GameObject("SceneCamera");
        scene.AddComponent<Camera>();
        scene.AddComponent<Antialiasing>();
        GameObject screen = new GameObject("ScreenCamera");
        screen.AddComponent<Camera>();
        screen.AddComponent<TextureRenderer>();
        Host.Wait(0.1f);
        // The scene camera renders into the antialiasing texture, and the screen shows that image
        // under the scene camera's name.
        Assert.Same(Antialiasing.RenderTexture, scene.GetComponent<Camera>().targetTexture);
        Assert.Equal("SceneCamera image", Engine.Screen.name);

        TextureRenderer alone = null;
        // A TextureRenderer on an object with no Camera logs the failure and disables itself.
        string log = mCapture(() => alone = new GameObject("NoCamera").AddComponent<TextureRenderer>());
        Assert.Contains("TextureRenderer init fail! (no Camera)", log);
        Assert.False(alone.enabled);
    }

    [Fact]
    public void TheMaterialFactoryMakesOneMaterialPerShaderAndDisposesThem()
    {
        TestHost.Reset();
        string root = Path.Combine(Path.GetTempPath(), "stoneblast-shaders-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(root, "Resources", "Hidden", "Post FX"));
        // An empty file is enough here, because the test only checks that the shader is found by
        // its path under Resources.
        File.WriteAllText(Path.Combine(root, "Resources", "Hidden", "Post FX", "Bloom.shader"), "");
        string shipped = Application.dataPath;
        Application.dataPath = root;
        try
        {
            MaterialFactory factory = new MaterialFactory();
            Material bloom = factory.Get("Hidden/Post FX/Bloom");
            // The material name is built from the shader path, here Bloom becoming PostFX - Bloom.
            Assert.Equal("PostFX - Bloom", bloom.name);
            // A second Get returns the cached material, and an unknown path throws
            // ArgumentException.
            Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
            Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
            factory.Dispose();
            // Destruction takes effect on the next engine step. Only after that step does the old
            // material compare equal to null, and a later Get builds a new one.
            Engine.Step();
            Assert.True(bloom == null);
            Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
        }
        finally { Application.dataPath = shipped; Directory.Delete(root, true); }
    }

    [Fact]
    public void ThePoolsHandOutFreeInstancesAndTakeThemBack()
    {
        TestHost.Reset();
        GameObject first = ObjectListManager.GetActiveGameObject("Models/Coin");
        GameObject second = ObjectListManager.GetActiveGameObject("Models/Coin");
        // Two requests made while the first instance is still active return separate instances.
        Assert.NotSame(first, second);
        // The prefab manager hands back the loaded resource itself.
        Assert.Same(Resources.Load<GameObject>("Models/Coin"), Prefabmanager.GetInstance("Models/Coin"));
        // CallBack deactivates the instance and returns it to the pool. The next request reuses
        // that same object and reactivates it.
        ObjectListManager.CallBack(first);
        Assert.False(first.activeSelf);
        GameObject again = ObjectListManager.GetActiveGameObject("Models/Coin");
        Assert.Same(first, again);
        Assert.True(again.activeSelf);
        // A pooled object destroyed from outside must not break later requests.
        UnityEngine.Object.Destroy(second);
        Play.Run("wait 0.1");
        Assert.NotNull(ObjectListManager.GetActiveGameObject("Models/Coin"));
        // The pool dictionary is static, so it is cleared here to keep these instances out of
        // later tests.
        ObjectListManager.ObjectListDic = null;
    }

    [Fact]
    public void TheFpsLabelShowsTheFrameRateAndWaterloggingRemovesItself()
    {
        TestHost.StartMain();
        // StartsWith leaves anything after the figure unchecked.
        Assert.StartsWith("FPS:60", Play.Text("FPS"));
        GameObject stain = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Models/waterlogging/shuizi1"));
        // Deletewaterlogging removes its own object, which is gone after one engine step.
        stain.GetComponent<WaterloggingManage>().Deletewaterlogging();
        Engine.Step();
        Assert.True(stain == null);
    }
}
