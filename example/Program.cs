// The host's part, played for the engine that these machines lack: registers the scene loaders, loads the first
// scene, runs frames and turns typed lines into input (see README for the lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StoneBlast;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Set only by mMainScene, which runs when the engine loads the main scene; Launch clears it
    /// first and then polls it to learn that the launch scene has handed over.
    /// </summary>
    static bool mMainSceneLoaded;
    /// <summary>
    /// Holds the projectiles that were active at the end of the previous Frame, so each projectile
    /// is reported as new only once, on the frame it appears.
    /// </summary>
    static readonly HashSet<Component> mActiveProjectiles = new HashSet<Component>();
    /// <summary>
    /// The newest projectile Frame has seen; Hit aims from its position, and it stays set after
    /// that projectile goes inactive.
    /// </summary>
    static Component mLastProjectile;
    public static Component LastProjectile { get { return mLastProjectile; } }
    /// <summary>
    /// Non-null only while Fire runs; while it is set, each new Bullet counts as a shot and is sent
    /// at once to a collider with this tag.
    /// </summary>
    static string mFireTag;
    static int mShots;

    public static void RegisterScenes()
    {
        Engine.RegisterScene("SBLaunchScene", mLaunchScene);
        Engine.RegisterScene("SBMainScene", mMainScene);
    }

    static void mLaunchScene()
    {
        GameObject slider = new GameObject("Slider");
        Slider progress = slider.AddComponent<Slider>();
        new GameObject("Background").transform.SetParent(slider.transform);
        new GameObject("Fill", typeof(RectTransform)).transform.SetParent(slider.transform);
        StoneBlastLaunch launch = new GameObject("StoneBlastLaunch").AddComponent<StoneBlastLaunch>();
        // The launch control's progress field is non-public, so it is set by reflection after the
        // component exists; if that field is renamed, GetField returns null and this line throws.
        typeof(StoneBlastLaunch).GetField("progress", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(launch, progress);
    }

    static void mMainScene()
    {
        // Raised before the rest of the scene is built, so Launch's loop ends once the frame that
        // loaded this scene returns.
        mMainSceneLoaded = true;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject camera = new GameObject("Main Camera");
        // The MainCamera tag is what makes Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMain>();
        new GameObject("Directional Light").AddComponent<Light>();
        new GameObject("ground_plane").AddComponent<MeshRenderer>();
        new GameObject("Board").AddComponent<MeshRenderer>();
        GameObject fps = new GameObject("FPS");
        fps.AddComponent<GetFPS>().mtext = fps.AddComponent<Text>();
        new GameObject("GameMain").AddComponent<GameMain>();
    }

    /// <summary>
    /// Loads the launch scene and runs frames, paced in real time while its login is under way, until it hands over
    /// to the main scene (true) or 30 s pass (false).
    /// </summary>
    public static bool Launch()
    {
        mMainSceneLoaded = false;
        Engine.LoadScene("SBLaunchScene");
        // The deadline uses wall-clock time rather than frames, because the login waits on real
        // network time.
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!mMainSceneLoaded && DateTime.Now < end)
        {
            Frame();
            // Sleeping between frames paces them in real time, so the login's request can finish
            // while the loop keeps polling it.
            System.Threading.Thread.Sleep(1);
        }
        return mMainSceneLoaded;
    }

    /// <summary>Runs frames for the given seconds, delivering each new shot's meeting while firing.</summary>
    public static void Wait(float seconds)
    {
        // Converts seconds into frames: with a frame time of 0.02 s, wait 0.5 runs Math.Round(25)
        // = 25 frames, and anything under half a frame runs none.
        for (int i = 0; i < (int)Math.Round(seconds / Engine.FrameTime); i++) Frame();
    }

    static void Frame()
    {
        Engine.Step();
        List<Component> now = Object.FindObjectsOfType<Bullet>().Cast<Component>()
            .Concat(Object.FindObjectsOfType<FlashBullet>()).Where(b => b.gameObject.activeInHierarchy).ToList();
        // A projectile is new when it is active now but was not active last frame; a pooled
        // projectile that is deactivated and later reused therefore counts again.
        foreach (Component p in now.Where(p => !mActiveProjectiles.Contains(p)))
        {
            mLastProjectile = p;
            // FlashBullets only become the last projectile; only a Bullet counts as a shot and is
            // delivered to the fire tag.
            if (mFireTag != null && p is Bullet) { mShots++; Hit(mFireTag); }
        }
        mActiveProjectiles.Clear();
        // Activity is checked again because the Hit above may have deactivated a projectile
        // through its trigger handler.
        foreach (Component p in now.Where(p => p.gameObject.activeInHierarchy)) mActiveProjectiles.Add(p);
    }

    /// <summary>The most recent projectile meets the active, enabled collider tagged tag nearest its line of flight ahead.</summary>
    public static bool Hit(string tag)
    {
        if (mLastProjectile == null || FireBullet._FirePosition == null) { Console.WriteLine("no projectile"); return false; }
        Vector3 origin = mLastProjectile.transform.position, dir = FireBullet._FirePosition.forward;
        Collider best = null;
        float bestDistance = float.MaxValue;
        // Picks the collider whose centre lies closest to the ray from the projectile along the
        // fire direction. With dir (0,0,1) and the origin at zero, a collider at (1,0,5) has along
        // 5 and off 1, so it beats one at (0,2,3) with off 2. A collider at (0,0,-4) has along -4
        // and is skipped as behind.
        foreach (Collider c in Object.FindObjectsOfType<Collider>())
        {
            if (!c.enabled || c.tag != tag || !c.gameObject.activeInHierarchy) continue;
            Vector3 v = c.transform.position - origin;
            float along = Vector3.Dot(v, dir);
            float off = (v - dir * along).magnitude;
            if (along > 0 && off < bestDistance) { best = c; bestDistance = off; }
        }
        // A Bullet that meets nothing with the tag is retried against EmptyHitCheck; the tag test
        // keeps this to a single retry.
        if (best == null && tag != "EmptyHitCheck" && mLastProjectile is Bullet)
        {
            Console.WriteLine("the shot meets no " + tag + ", so it flies on to the EmptyHitCheck trigger");
            return Hit("EmptyHitCheck");
        }
        if (best == null) { Console.WriteLine("the shot meets no " + tag); return false; }
        // Delivers the meeting as though physics had raised the trigger on the projectile.
        mLastProjectile.gameObject.SendMessage("OnTriggerEnter", best);
        return true;
    }

    /// <summary>Touches the screen until count shots are fired, or none comes for a second; returns the shots fired.</summary>
    public static int Fire(int count, string tag)
    {
        mFireTag = tag;
        mShots = 0;
        Engine.SetMouseButton(true);
        // Holds both the mouse button and a touch at the screen centre, so either input path sees
        // the press.
        Engine.SetTouch(true, new Vector2(Screen.width / 2f, Screen.height / 2f));
        int idle = 0;
        // idle counts frames without a new shot and resets on each shot, so the loop ends after 60
        // quiet frames in a row.
        while (mShots < count && idle < 60)
        {
            int before = mShots;
            Frame();
            idle = mShots > before ? 0 : idle + 1;
        }
        Engine.SetMouseButton(false);
        Engine.SetTouch(false, Vector2.zero);
        mFireTag = null;
        // One more frame after the release lets the game see the touch end; mFireTag is already
        // null, so a bullet appearing now is not counted.
        Frame();
        Console.WriteLine(mShots < count ? "no shot came for a second after " + mShots + " shots" : "fired " + mShots + " at " + tag);
        return mShots;
    }

    public static GameObject FindActive(string name, int k = 1)
    {
        // k is 1-based: k = 2 skips the first active match and returns the second, in the order
        // FindObjectsOfType yields them.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == name && g.activeInHierarchy).Skip(k - 1).FirstOrDefault();
    }

    /// <summary>The text of every active Text and TextMesh, by object name.</summary>
    public static List<string> Show()
    {
        return Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name + ": " + t.text)
            .Concat(Object.FindObjectsOfType<TextMesh>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name + ": " + t.text)).ToList();
    }

    /// <summary>Carries out one typed line; false once the line is quit.</summary>
    public static bool Execute(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        GameObject target = null;
        switch (w[0])
        {
            case "quit": return false;
            case "wait": Wait(mFloat(w[1])); break;
            case "fire": Fire(int.Parse(w[1]), w[2]); break;
            // Runs a frame first so the newest projectile is picked up before aiming.
            case "hit": Frame(); Hit(w[1]); break;
            case "add":
                // Assembly.GetType needs the full type name, including its namespace, from the
                // game's assembly.
                Type type = typeof(GameMain).Assembly.GetType(w[1]);
                if (type == null) { Console.WriteLine("no type " + w[1]); break; }
                new GameObject(type.Name).AddComponent(type);
                Frame();
                break;
            case "view": WindowManagerV2.ShowView(w[1], Layer.STONE_BLAST_WIN); Frame(); break;
            case "show": foreach (string s in Show()) Console.WriteLine(s); break;
            case "key":
                Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), true);
                Wait(mFloat(w[2]));
                Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), false);
                break;
            case "click":
            case "set":
            case "type":
                // Only click reads an index from the third word; set and type always use the first
                // match.
                target = FindActive(w[1], w[0] == "click" && w.Length > 2 ? int.Parse(w[2]) : 1);
                if (target == null) { Console.WriteLine("no active " + w[1]); break; }
                if (w[0] == "click") Engine.Click(target);
                else if (w[0] == "set") target.GetComponent<Slider>().value = mFloat(w[2]);
                else
                {
                    InputField field = target.GetComponent<InputField>();
                    // The remaining words are joined with single spaces, so runs of spaces in the
                    // typed text collapse.
                    field.text = string.Join(" ", w.Skip(2));
                    // Setting text does not raise onEndEdit, so it is invoked here to reach the
                    // field's submit handlers.
                    field.onEndEdit.Invoke(field.text);
                }
                break;
            default: Console.WriteLine("unknown line: " + line); break;
        }
        return true;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any system locale.
    /// </summary>
    static float mFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Loads the first scene and carries out typed lines until quit or the end of input.</summary>
    public static void Run(TextReader input)
    {
        RegisterScenes();
        Console.WriteLine(Launch() ? "launched" : "the launch scene did not hand over");
        string line;
        while ((line = input.ReadLine()) != null && Execute(line)) { }
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Run(Console.In);
    }
}
