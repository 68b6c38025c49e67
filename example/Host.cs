// Plays MelonLoader's part (loads MLGMod, applies its Harmony patches, calls it, runs its coroutines) and the game's (its scenes and frames).
using System;
using System.IO;
using HarmonyLib;
using Il2Cpp;
using Il2CppTMPro;
using MelonLoader;
using MLGMod;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public static class Host
{
    /// <summary>
    /// Path prefix of the taser objects that Level makes empty and that Program and the tests look
    /// up again.
    /// </summary>
    public const string Taser = "Player/PlayerCamera/Gun/FPS_PositionOffset_Taser/TaserFOVAdjuster/";
    /// <summary>
    /// The one mod object shared by Program and every test; its fields, such as colorGrading and
    /// hueShift, carry over between scenes and tests.
    /// </summary>
    public static Core mod = new Core();
    /// <summary>
    /// The game clip the menu music starts with; callers put it back on the source before an event,
    /// so a swap by the mod shows.
    /// </summary>
    public static AudioClip gameMusic = new AudioClip { name = "InsideCalm" };
    public static AudioSource music;
    public static TMP_Text title, thanks, curious;
    public static UILabel hint;
    public static PostProcessProfile profile;
    public static LaserCameraController laser;

    public static void Start()
    {
        Application.dataPath = Path.Combine(AppContext.BaseDirectory, "MLG_Data");
        // Instance is set before patching and initialising, so code that reaches the mod through
        // Melon<Core>.Instance finds it; PatchAll then applies every Harmony patch class in the
        // mod's assembly.
        Melon<Core>.Instance = mod;
        new Harmony("MLGMod").PatchAll(typeof(Core).Assembly);
        mod.OnInitializeMelon();
    }

    /// <summary>
    /// Returns the object at a slash path, or makes it along with any missing ancestors by
    /// recursion: Make("A/B") in an empty scene makes root A, then B, which the parent setter moves
    /// from the scene roots into A's children.
    /// </summary>
    public static GameObject Make(string path)
    {
        var found = GameObject.Find(path);
        if (found != null)
            return found;
        int slash = path.LastIndexOf('/');
        var made = new GameObject { name = path.Substring(slash + 1) };
        if (slash > 0)
            made.transform.parent = Make(path.Substring(0, slash)).transform;
        return made;
    }

    static TMP_Text Text(string path, string text)
    {
        var made = Make(path).AddComponent<TMP_Text>();
        made.text = text;
        return made;
    }

    public static void Menu()
    {
        // Starts each scene with no objects; static instances such as Controls.Instance keep
        // pointing at old objects until Level replaces them.
        GameObject.scene.Clear();
        MusicManager.Instance = Make("MusicManager").AddComponent<MusicManager>();
        music = Make("MusicManager/InsideCalmSource").AddComponent<AudioSource>();
        music.clip = gameMusic;
        music.Play();
        title = Text("Canvas/Title", "<color=#FFFFFF>Press Start</color>");
    }

    public static void Level()
    {
        Menu();
        var camera = Make("Player/PlayerCamera");
        camera.AddComponent<Camera>();
        var volume = camera.AddComponent<PostProcessVolume>();
        profile = volume.profile = new PostProcessProfile();
        camera.AddComponent<PostProcessLayer>().forcedVolume = volume;
        Controls.Instance = Make("Player").AddComponent<Controls>();
        foreach (var part in new[] { "Taser_PC", "Lightning", "FPSHandsHolder", "MuzzleFlare" })
            Make(Taser + "Mesh/" + part);
        Make(Taser + "GunHolder");
        TimeManipulator.Instance = Make("TimeManipulator").AddComponent<TimeManipulator>();
        GunController.Instance = Make("GunController").AddComponent<GunController>();
        thanks = Text("BigRoom/Exterior/SpecialThanks/Content/Label/MainLabel", "Special Thanks");
        curious = Text("BigRoom/Exterior/SpecialThanks/Content/Label/SecondaryLabel", "Curious?");
        hint = Make("Canvas/Hint").AddComponent<UILabel>();
        hint.text = "[sup]Sneak past the camera[/sup]";
        Make("Keypad").AddComponent<KeycodeController>();
        laser = Make("LaserCamera").AddComponent<LaserCameraController>();
        laser.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Started_Spotting" };
    }

    /// <summary>
    /// Each frame is 0.125 s, so 8 frames make one second and 12 make the 1.5 s that Program
    /// reports.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Time.deltaTime = 0.125f;
            MelonCoroutines.Process();
            mod.OnLateUpdate();
        }
    }
}
