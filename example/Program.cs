// The start: runs MLGMod through a menu and a level with the game's events, and prints what each job did.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2Cpp;
using Il2CppTMPro;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Joins the asset names with spaces and appends their count, e.g. two clips named sniper give
    /// "sniper sniper (2)".
    /// </summary>
    static string Names(IEnumerable<UnityEngine.Object> assets)
    {
        return string.Join(" ", assets.Select(asset => asset.name)) + " (" + assets.Count() + ")";
    }

    static void Show(string step)
    {
        Console.WriteLine("-- " + step + ": InsideCalmSource " + (Host.music.isPlaying ? "plays " : "stopped, holds ") + Host.music.clip.name);
    }

    /// <summary>
    /// Prints each TMP_Text and UILabel in the scene on one line, with CRLF breaks shown as " | ";
    /// every TMP_Text needs a font by now, which the mod gives on load.
    /// </summary>
    static void Texts()
    {
        foreach (var text in GameObject.FindObjectsOfType<TMP_Text>())
            Console.WriteLine(text.gameObject.name + " (" + text.font.name + " " + text.fontSize + "): " + text.text.Replace("\r\n", " | "));
        foreach (var label in GameObject.FindObjectsOfType<UILabel>())
            Console.WriteLine(label.gameObject.name + " (UILabel): " + label.text);
    }

    public static void Main()
    {
        Host.Start();
        Host.Menu();
        // Load event for the menu, then 12 frames of 0.125 s, the 1.5 s named below.
        Host.mod.OnSceneWasLoaded(0, "MainMenu");
        Host.Frames(12);
        // The menu has no Camera, so grading is expected to stay unset here.
        Show("MainMenu, 1.5 s after load, colour grading " + (Host.mod.colorGrading == null ? "none" : "on"));
        Texts();

        // Level clears the menu and rebuilds it with a camera, a player and props; the load below
        // gives its empty profile the ColorGrading that is read after it.
        Host.Level();
        Host.mod.OnSceneWasLoaded(1, "Level1");
        Host.Frames(12);
        var grading = Host.mod.colorGrading;
        Show("Level1, 1.5 s after load, saturation " + grading.saturation.value + ", contrast " + grading.contrast.value + ", hue shift " + grading.hueShift.value);
        Texts();
        var player = Controls.Instance;
        Console.WriteLine("Controls healthpack, jetpack, taser ammo, heal, dodge, gun pickup: " + Names(new[] { player.healthpackPickupSound, player.jetPackPickupSound, player.taserAmmoPickupSound, player.healSound, player.dodgeSound, player.gunPickupSound })
            + "; jump: " + Names(player.jumpSounds) + "; death: " + Names(player.deathSounds) + "; hurt: " + Names(player.hurtSounds) + "; layered music: " + player.useLayeredMusic + ", MusicManager's " + MusicManager.Instance.useLayeredMusic);
        Console.WriteLine("TimeManipulator loop: " + TimeManipulator.Instance.m_loopSound.name + "; GunController shots: " + Names(GunController.Instance.shootSounds) + "; hyper shots: " + Names(GunController.Instance.hyperShotSounds));
        var awp = Host.mod.awp.transform;
        Console.WriteLine("AWP under " + awp.parent.gameObject.name + " at " + awp.localPosition + ", scale " + awp.localScale);
        foreach (var part in awp.children)
            Console.WriteLine("AWP " + part.gameObject.name + ": " + part.GetComponent<Renderer>().material.name + ", shadows " + part.GetComponent<Renderer>().castShadows + ", layer " + part.gameObject.layer);
        foreach (var part in GameObject.Find(Host.Taser + "Mesh").transform.children)
            Console.WriteLine(part.gameObject.name + " at " + part.position);
        var keypad = GameObject.FindObjectsOfType<KeycodeController>()[0];
        Console.WriteLine("Keypad: wrong " + keypad.wrongSound.name + ", win " + keypad.winSound.name);

        // Following twice still leaves one cleared listener, which the count printed below shows.
        Host.laser.OnFollowPlayerEnter();
        Host.laser.OnFollowPlayerEnter();
        var spotting = Host.laser.GetComponent<AudioSource>();
        spotting.Play();
        Console.WriteLine("-- Laser camera follows twice: " + Host.laser.m_onCleared.listeners.Count + " listener, spotting source plays " + spotting.clip.name);
        // Puts the game clip back, so that the mod's switch to its soundtrack is visible.
        Host.music.clip = Host.gameMusic;
        Host.laser.m_onCleared.Invoke();
        // 39 frames are 4.875 s, when the game clip still holds; the one frame after makes 5 s,
        // when the mod's soundtrack is expected.
        Host.Frames(39);
        Show("Laser camera cleared (" + Host.laser.m_onCleared.listeners.Count + " listeners), 4.875 s later");
        Host.Frames(1);
        Show("5 s later");

        Host.music.clip = Host.gameMusic;
        // Death with neither flag set; the state is printed at 5 and 6 frames (0.625 and 0.75 s),
        // and the tests expect the soundtrack back by the sixth.
        player.KillCharacter(false, false);
        Host.Frames(5);
        Show("Player died, 0.625 s later");
        Host.Frames(1);
        Show("0.75 s later");
    }
}
