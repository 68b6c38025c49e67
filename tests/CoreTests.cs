/*
 * Runs the shared mod through scenes that Host builds and checks what it changes: colour grading,
 * clips, the AWP, fonts and texts, the soundtrack and the laser camera hook. The static
 * constructor starts the mod once for the class, and xUnit makes a new instance per test, whose
 * constructor drops coroutines left waiting. Because Host.mod and the scene are static, each test
 * builds its own scene, sends a load event, then steps 0.125 s frames to reach timed changes.
 */
using System;
using System.IO;
using System.Linq;
using Il2Cpp;
using MelonLoader;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class CoreTests
{
    static CoreTests()
    {
        Host.Start();
    }

    /// <summary>
    /// MelonCoroutines.time keeps counting across tests; waits are stored as resume times relative
    /// to it, so only the list needs clearing.
    /// </summary>
    public CoreTests()
    {
        MelonCoroutines.waiting.Clear();
    }

    static void Load(string name = "Level1")
    {
        Host.mod.OnSceneWasLoaded(1, name);
    }

    static string[] Names(params AudioClip[] clips)
    {
        return clips.Select(clip => clip.name).ToArray();
    }

    [Fact]
    public void LoadsTheBundleAtStartAndLogsWhere()
    {
        var log = new StringWriter();
        Console.SetOut(log);
        // Initialises the mod a second time while the console is captured, to read the logged
        // bundle path.
        Host.mod.OnInitializeMelon();
        Assert.Contains("Loaded asset bundle at: " + Path.Combine(AppContext.BaseDirectory, "Mods", "mlg", "mlg"), log.ToString());
        Host.Menu();
        Load("Menu");
    }

    [Fact]
    public void GradesColoursAndTurnsTheHueBackAt360()
    {
        Host.Level();
        Load();
        var grading = Host.profile.settings.OfType<ColorGrading>().Single();
        // The load gives the profile one ColorGrading, with saturation 250 and contrast 25.
        Assert.Equal(new[] { 250f, 25f }, new[] { grading.saturation.value, grading.contrast.value });
        Host.mod.hueShift = 0;
        // Two frames from 0 give 50, which is 25 a frame; from 350, one frame would reach 375, and
        // the expected 0 rather than 15 shows the shift restarts at zero.
        Host.Frames(2);
        Assert.Equal(50, grading.hueShift.value);
        Host.mod.hueShift = 350;
        Host.Frames(1);
        Assert.Equal(0, grading.hueShift.value);
    }

    [Fact]
    public void GivesLevelsMlgSounds()
    {
        Host.Level();
        Load();
        var player = Controls.Instance;
        Assert.Equal(new[] { "wow", "wow", "wow", "smoke", "oh", "damn", "sanic" }, Names(player.healthpackPickupSound, player.jetPackPickupSound, player.taserAmmoPickupSound, player.healSound, player.dodgeSound, player.gunPickupSound, TimeManipulator.Instance.m_loopSound));
        Assert.Equal(new[] { "airhorn" }, Names(player.jumpSounds.ToArray()));
        Assert.Equal(Enumerable.Repeat("illuminati", 3), Names(player.deathSounds.ToArray()));
        Assert.Equal(Enumerable.Repeat("hitmarker", 7), Names(player.hurtSounds.ToArray()));
        Assert.Equal(Enumerable.Repeat("sniper", 8), Names(GunController.Instance.shootSounds.ToArray()));
        Assert.Equal(Enumerable.Repeat("sniper", 3), Names(GunController.Instance.hyperShotSounds.ToArray()));
    }

    [Fact]
    public void PutsTheAwpInThePlayersHand()
    {
        Host.Level();
        Load();
        var awp = Host.mod.awp.transform;
        Assert.Same(GameObject.Find(Host.Taser + "GunHolder").transform, awp.parent);
        Assert.Equal(new Vector3(-0.1f, 0.15f, 0.5f), awp.localPosition);
        Assert.Equal(new Vector3(0.025f, 0.025f, 0.025f), awp.localScale);
        Assert.Equal(new[] { "AWPMaterial", "ScopeMaterial" }, awp.children.Select(part => part.GetComponent<Renderer>().material.name));
        Assert.All(awp.children, part => Assert.False(part.GetComponent<Renderer>().castShadows));
        Assert.All(awp.children, part => Assert.Equal(15, part.gameObject.layer));
        Assert.All(GameObject.Find(Host.Taser + "Mesh").transform.children, part => Assert.Equal(new Vector3(69420f, 69420f, 69420f), part.position));
    }

    [Fact]
    public void SetsComicSansOnLoad()
    {
        Host.Menu();
        Load("Menu");
        Assert.Equal("ComicSans", Host.title.font.name);
    }

    [Fact]
    public void TurnsLevelTextsLeetEverySecond()
    {
        Host.Level();
        Load();
        // Seven frames are 0.875 s: the hint label is already converted, but the Special Thanks
        // label changes only at the eighth frame, the one-second mark.
        Host.Frames(7);
        Assert.Equal("Curious?", Host.curious.text);
        Assert.Equal("[sup]5n34k p45t th3 c4m3r4[/sup]", Host.hint.text);
        Host.Frames(1);
        Assert.Equal("<color=#77FFFF>Y0u'r3 <color=#FF5555>5t0n3d!", Host.curious.text);
        Assert.StartsWith("<color=#FF4455>5p3c14l Th4nk5:</color>", Host.thanks.text);
        Assert.Equal(70, Host.thanks.fontSize);
        // A text changed after a pass is converted again at the next one-second tick, eight frames
        // on.
        Host.title.text = "<i>Paused</i>";
        Host.Frames(8);
        Assert.StartsWith("<i>P4u53d", Host.title.text);
    }

    [Fact]
    public void PlaysTheSoundtrackAfterEachLoad()
    {
        Host.Level();
        Load();
        // At 0.5 s the music is stopped and both layered-music flags are off; by 1.25 s the mod's
        // clip is set and playing.
        Host.Frames(4);
        Assert.Equal(new[] { false, false, false }, new[] { Host.music.isPlaying, Controls.Instance.useLayeredMusic, MusicManager.Instance.useLayeredMusic });
        Host.Frames(6);
        Assert.Equal("mlg", Host.music.clip.name);
        Assert.True(Host.music.isPlaying);
    }

    [Fact]
    public void PlaysTheSoundtrackAgainAfterDeath()
    {
        Host.Level();
        Load();
        Host.Frames(10);
        // Puts the game clip back, so only a new switch after death can make the check pass.
        Host.music.clip = Host.gameMusic;
        Controls.Instance.KillCharacter(false, false);
        Host.Frames(6);
        Assert.Equal("mlg", Host.music.clip.name);
    }

    [Fact]
    public void SaysGetTheCameraOnlyForTheSpottingClip()
    {
        Host.Level();
        Load();
        var spotting = Host.laser.GetComponent<AudioSource>();
        // Play swaps in getTheCamera only while the spotting clip is on the source; another clip
        // or null is left as it is.
        spotting.Play();
        Assert.Equal("getTheCamera", spotting.clip.name);
        spotting.clip = Host.gameMusic;
        spotting.Play();
        Assert.Same(Host.gameMusic, spotting.clip);
        spotting.clip = null;
        spotting.Play();
        Assert.Null(spotting.clip);
    }

    [Fact]
    public void PlaysTheSoundtrackOnceAfterTheLaserCameraIsCleared()
    {
        Host.Level();
        Load();
        Host.Frames(10);
        // Two follows register one cleared listener, which removes itself when invoked; the
        // soundtrack returns 40 frames, 5 s, later.
        Host.laser.OnFollowPlayerEnter();
        Host.laser.OnFollowPlayerEnter();
        Assert.Single(Host.laser.m_onCleared.listeners);
        Host.music.clip = Host.gameMusic;
        Host.laser.m_onCleared.Invoke();
        Assert.Empty(Host.laser.m_onCleared.listeners);
        Host.Frames(39);
        Assert.Equal("InsideCalm", Host.music.clip.name);
        Host.Frames(1);
        Assert.Equal("mlg", Host.music.clip.name);
    }

    [Fact]
    public void GivesKeypadsSikeVoices()
    {
        Host.Level();
        Load();
        Host.Frames(1);
        var keypad = GameObject.FindObjectsOfType<KeycodeController>().Single();
        Assert.Equal(new[] { "sike", "sikeohhh" }, Names(keypad.wrongSound, keypad.winSound));
    }

    [Fact]
    public void LeavesGradingAloneWithoutAMainCamera()
    {
        // Reset because the mod is shared; the menu scene has no Camera, so grading must stay
        // null.
        Host.mod.colorGrading = null;
        Host.Menu();
        Load("Menu");
        Host.Frames(2);
        Assert.Null(Host.mod.colorGrading);
    }

    [Fact]
    public void UsesTheProfilesOwnColorGrading()
    {
        Host.Level();
        // A ColorGrading added before the load is reused, and no second one is added.
        var grading = Host.profile.AddSettings<ColorGrading>();
        Load();
        Assert.Same(grading, Host.mod.colorGrading);
        Assert.Single(Host.profile.settings);
    }

    [Fact]
    public void ChangesOnlyFontAndSoundtrackOutsideLevels()
    {
        Host.Level();
        // A scene name outside the levels: sounds, layered music and texts stay, but the font and
        // soundtrack still change.
        Load("Credits");
        Host.Frames(12);
        Assert.Null(Controls.Instance.healthpackPickupSound);
        Assert.True(Controls.Instance.useLayeredMusic && MusicManager.Instance.useLayeredMusic);
        Assert.Equal("Curious?", Host.curious.text);
        Assert.Equal("ComicSans", Host.title.font.name);
        Assert.Equal("mlg", Host.music.clip.name);
    }

    [Fact]
    public void TurnsTextsLeetWithoutSpecialThanks()
    {
        Host.Level();
        // Without BigRoom the Special Thanks labels are gone, and the other texts are still
        // converted after one second.
        GameObject.scene.Remove(GameObject.Find("BigRoom"));
        Load();
        Host.Frames(8);
        Assert.Equal("<color=#FFFFFF>Pr355 5t4rt</color>", Host.title.text);
    }
}
