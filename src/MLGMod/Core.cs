/*
 * A MelonLoader mod that restyles the game: Harmony patches on character death, on
 * AudioSource.Play and on a laser camera's follow event all call back into the single Core
 * instance through Melon<Core>.Instance. One asset bundle is loaded at startup, and every clip,
 * model, material and font later comes from it. Each scene load starts the music swap, boosts
 * colour grading and applies the bundle font. In scenes whose name contains "Level" it also
 * replaces the game's sound fields, attaches a rifle model and starts a repeating text rewrite.
 * OnLateUpdate cycles the hue and rewrites keypad sounds and UILabel text every frame, reading
 * clips that only the Level branch assigns.
 */
using System;
using System.Collections;
using System.IO;
using Il2Cpp;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppTMPro;
using MelonLoader;
using UnityEngine;

namespace MLGMod
{
    public class Core : MelonMod
    {
        /// <summary>
        /// Runs after KillCharacter(bool, bool) returns and restarts the custom track through
        /// onDead.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(Controls), nameof(Controls.KillCharacter), new Type[] { typeof(bool), typeof(bool) })]
        public static class KillPatch
        {
            public static void Postfix()
            {
                Melon<Core>.Instance.onDead();
            }
        }

        /// <summary>
        /// Patches only the parameterless Play overload, so the clip is swapped just before
        /// playback starts; the replacement comes from getTheCamera, which is assigned only in the
        /// Level branch of OnSceneWasLoaded.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(AudioSource), nameof(AudioSource.Play), new Type[] { })]
        public static class AudioSourceClipsPatches
        {
            public static void Prefix(AudioSource __instance)
            {
                // The null check comes first because reading name on a missing clip would throw.
                if (__instance.clip != null)
                {
                    if(__instance.clip.name == "Started_Spotting")
                    {
                        __instance.clip = Melon<Core>.Instance.getTheCamera;
                    }
                }
            }
        }

        /// <summary>
        /// After a laser camera starts following the player, hands it to
        /// RegisterNewFollowingCamera, which subscribes to its cleared event.
        /// </summary>
        [HarmonyLib.HarmonyPatch(typeof(LaserCameraController), nameof(LaserCameraController.OnFollowPlayerEnter))]
        public static class CameraPatch
        {
            public static void Postfix(LaserCameraController __instance)
            {
                Melon<Core>.Instance.RegisterNewFollowingCamera(__instance);
            }
        }

        /// <summary>
        /// Read by MuteDefaultOST, which runs half a second after the scene load that set it.
        /// </summary>
        public string curSceneName;
        public AudioSource audioSource;
        public AudioClip ostClip;
        /// <summary>
        /// Loaded once in OnInitializeMelon; every Load call in the scene and coroutine code
        /// depends on it.
        /// </summary>
        Il2CppAssetBundle il2cppAssetBundle;

        public override void OnInitializeMelon()
        {
            LoggerInstance.Msg("Initialized.");
            // Goes from the data folder up to its parent, then into Mods/mlg; the final "mlg" is
            // the bundle file itself.
            string muhBundlePath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Mods", "mlg", "mlg");
            il2cppAssetBundle = Il2CppAssetBundleManager.LoadFromFile(muhBundlePath);

            LoggerInstance.Msg("Loaded asset bundle at: " + muhBundlePath);
        }

        public float updateText = 0;

        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            curSceneName = sceneName;

            // SwapOST waits before touching music, so the scene's MusicManager objects exist by
            // the time it runs.
            MelonCoroutines.Start(SwapOST());
            if (Camera.main != null)
            {
                // Reuses the ColorGrading already on the forced volume's profile, or adds one;
                // once this field is set, OnLateUpdate starts cycling the hue.
                var profile = Camera.main.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>().forcedVolume.profile;
                if (!profile.TryGetSettings(out colorGrading))
                {
                    colorGrading = profile.AddSettings<UnityEngine.Rendering.PostProcessing.ColorGrading>();
                }
                colorGrading.saturation.Override(250);
                colorGrading.contrast.Override(25);
            }

            // Sound, model and text changes apply only to scenes with "Level" in the name; the
            // font and colour grading apply to every scene.
            if (sceneName.Contains("Level"))
            {
                //sound effects

                AudioClip healthpackSound = il2cppAssetBundle.Load<AudioClip>("wow");
                // DontSave keeps the loaded clip from being saved with the scene or unloaded as an
                // unused asset when scenes change.
                healthpackSound.hideFlags = HideFlags.DontSave;
                // One clip serves all three pickup sounds.
                Controls.Instance.healthpackPickupSound = healthpackSound;
                Controls.Instance.jetPackPickupSound = healthpackSound;
                Controls.Instance.taserAmmoPickupSound = healthpackSound;

                AudioClip healSound = il2cppAssetBundle.Load<AudioClip>("smoke");
                healSound.hideFlags = HideFlags.DontSave;
                Controls.Instance.healSound = healSound;

                AudioClip jumpSound = il2cppAssetBundle.Load<AudioClip>("airhorn");
                jumpSound.hideFlags = HideFlags.DontSave;
                // The field is an IL2CPP array, so the managed array has to be wrapped in
                // Il2CppReferenceArray before assignment.
                Controls.Instance.jumpSounds = new Il2CppReferenceArray<AudioClip>(new AudioClip[] { jumpSound });

                AudioClip dodgeSound = il2cppAssetBundle.Load<AudioClip>("oh");
                dodgeSound.hideFlags = HideFlags.DontSave;
                Controls.Instance.dodgeSound = dodgeSound;

                AudioClip timeSound = il2cppAssetBundle.Load<AudioClip>("sanic");
                timeSound.hideFlags = HideFlags.DontSave;
                TimeManipulator.Instance.m_loopSound = timeSound;

                AudioClip gunSound = il2cppAssetBundle.Load<AudioClip>("sniper");
                gunSound.hideFlags = HideFlags.DontSave;
                // Filling the arrays with copies of one clip means any index the game picks plays
                // the same sound.
                GunController.Instance.shootSounds = new Il2CppReferenceArray<AudioClip>(new AudioClip[] { gunSound, gunSound, gunSound, gunSound, gunSound, gunSound, gunSound, gunSound });
                GunController.Instance.hyperShotSounds = new Il2CppReferenceArray<AudioClip>(new AudioClip[] { gunSound, gunSound, gunSound });

                // These three clips go into fields rather than game objects: the AudioSource patch
                // uses getTheCamera and OnLateUpdate hands the other two to keypads.
                getTheCamera = il2cppAssetBundle.Load<AudioClip>("getTheCamera");
                getTheCamera.hideFlags = HideFlags.DontSave;

                sike = il2cppAssetBundle.Load<AudioClip>("sike");
                sike.hideFlags = HideFlags.DontSave;

                sikeohhh = il2cppAssetBundle.Load<AudioClip>("sikeohhh");
                sikeohhh.hideFlags = HideFlags.DontSave;
                
                AudioClip killPlrSound = il2cppAssetBundle.Load<AudioClip>("illuminati");
                killPlrSound.hideFlags = HideFlags.DontSave;
                Controls.Instance.deathSounds = new Il2CppReferenceArray<AudioClip>(new AudioClip[] { killPlrSound, killPlrSound, killPlrSound });

                AudioClip hurtSound = il2cppAssetBundle.Load<AudioClip>("hitmarker");
                hurtSound.hideFlags = HideFlags.DontSave;
                Controls.Instance.hurtSounds = new Il2CppReferenceArray<AudioClip>(new AudioClip[] { hurtSound, hurtSound, hurtSound, hurtSound, hurtSound, hurtSound, hurtSound });

                AudioClip gunPickupSound = il2cppAssetBundle.Load<AudioClip>("damn");
                gunPickupSound.hideFlags = HideFlags.DontSave;
                Controls.Instance.gunPickupSound = gunPickupSound;

                //model

                awp = il2cppAssetBundle.Load<GameObject>("AWP");
                // Instantiate replaces the prefab reference, so awp holds the scene copy from here
                // on.
                awp = GameObject.Instantiate(awp, Vector3.zero, Quaternion.identity);

                // Child 0 gets the body material and child 1 the scope material; both have shadows
                // turned off and are moved to layer 15.
                awp.transform.GetChild(0).GetComponent<Renderer>().material = il2cppAssetBundle.Load<Material>("AWPMaterial");
                awp.transform.GetChild(0).GetComponent<Renderer>().castShadows = false;
                awp.transform.GetChild(0).gameObject.layer = 15;
                awp.transform.GetChild(1).GetComponent<Renderer>().material = il2cppAssetBundle.Load<Material>("ScopeMaterial");
                awp.transform.GetChild(1).GetComponent<Renderer>().castShadows = false;
                awp.transform.GetChild(1).gameObject.layer = 15;

                // Parented through a fixed chain of child indices under the player, so
                // localPosition and localScale below are relative to that node; a change in the
                // player hierarchy would put the model elsewhere or throw.
                awp.transform.parent = Controls.Instance.gameObject.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1);
                awp.transform.localPosition = new Vector3(-0.1f, 0.15f, 0.5f);
                awp.transform.localScale = new Vector3(0.025f, 0.025f, 0.025f);

                // The taser parts are moved to a far-off world position instead of being disabled;
                // each path must exist, since Find returns null and reading transform on it
                // throws.
                GameObject.Find("Player/PlayerCamera/Gun/FPS_PositionOffset_Taser/TaserFOVAdjuster/Mesh/Taser_PC").transform.position = new Vector3(69420f, 69420f, 69420f);
                GameObject.Find("Player/PlayerCamera/Gun/FPS_PositionOffset_Taser/TaserFOVAdjuster/Mesh/Lightning").transform.position = new Vector3(69420f, 69420f, 69420f);
                GameObject.Find("Player/PlayerCamera/Gun/FPS_PositionOffset_Taser/TaserFOVAdjuster/Mesh/FPSHandsHolder").transform.position = new Vector3(69420f, 69420f, 69420f);
                GameObject.Find("Player/PlayerCamera/Gun/FPS_PositionOffset_Taser/TaserFOVAdjuster/Mesh/MuzzleFlare").transform.position = new Vector3(69420f, 69420f, 69420f);

                // ReplaceText restarts itself when it finishes, so each Level load adds one more
                // endless loop.
                MelonCoroutines.Start(ReplaceText());
            }

            // Loaded again on every scene load, even outside Level scenes.
            comicSans = il2cppAssetBundle.Load<TMP_FontAsset>("ComicSans");
            comicSans.hideFlags = HideFlags.DontSave;

            // Only affects text objects that are active at this moment; ReplaceText catches later
            // ones in Level scenes.
            foreach (var text in GameObject.FindObjectsOfType<TMP_Text>())
            {
                if (text.font != comicSans)
                    text.font = comicSans;
            }

            base.OnSceneWasLoaded(buildIndex, sceneName);
        }

        public GameObject awp;

        /// <summary>
        /// Order matters: the clip must be loaded before ReplaceOST assigns it, and the default
        /// source is stopped first. Music changes about 1.25 seconds after the call.
        /// </summary>
        private IEnumerator SwapOST()
        {
            yield return new WaitForSeconds(0.5f);
            LoadAudioFile();
            MuteDefaultOST();
            MelonCoroutines.Start(ReplaceOST());
        }

        public TMP_FontAsset comicSans;

        private IEnumerator ReplaceText()
        {
            // Each pass waits one second, then runs the rewrite and schedules the next pass.
            yield return new WaitForSeconds(1);

            if (GameObject.Find("BigRoom/Exterior/SpecialThanks/Content/Label/SecondaryLabel") != null)
            {
                TMP_Text curious = GameObject.Find("BigRoom/Exterior/SpecialThanks/Content/Label/SecondaryLabel").GetComponent<TMP_Text>();
                curious.text = "<color=#77FFFF>You're <color=#FF5555>Stoned!";
            }
            if (GameObject.Find("BigRoom/Exterior/SpecialThanks/Content/Label/MainLabel") != null)
            {
                TMP_Text thanks = GameObject.Find("BigRoom/Exterior/SpecialThanks/Content/Label/MainLabel").GetComponent<TMP_Text>();
                thanks.text = "<color=#FFAA55>Special Thanks:</color>\r\n\r\n<color=#00FFFF>xX Quill Xx</color> - Releasing Ch5 fr fr 100% ong trust\r\n<color=#00FFFF>xX Midtier Xx</color> - Some Testing & Inactivity Master\r\n<color=#00FFFF>xX BugHunter Xx</color> - Way Too Many Bugs, Get a Life\r\n<color=#00FFFF>xX Pewter Xx</color> - Grayscale Rainbows\r\n<color=#00FFFF>xX MereFolder Xx</color> - Bi-Yearly Appearances + <color=#00FFFF>A li</color>ttle Bit Of testing\r\n<color=#00FFFF>xX CitrusBot Xx</color> - Disappearing\r\n<color=#00FFFF>xX ZorvexRainbowlord Xx</color> - Gayest Terraria Calamity Mod Character\r\n<color=#00FFFF>xX pixelfox567 Xx</color> - Bi-Decadely Appearances\r\n<color=#00FFFF>xX Phantasm Xx</color> - Being Invisible Since I've Never Seen Them\r\n<color=#00FFFF>Corin</color> - Making The Game Brighter! We Really Needed This!\r\n<color=#00FFFF>xX Clockwork Xx</color> - Slowing themself down to create hyperspeed (noble sacrifice)\r\n<color=#00FFFF>xX Borislav Xx</color> - Kick & Ban & Timeout etc. Master\r\n<color=#00FFFF>Harm0ny</color> - that's me hiiii :3\r\n<color=#00FFFF>xX NalorBlade Xx</color> - Biggest Fictional 2D Women Simp Ever + Hanging In There\r\n<color=#FF0000>xX Fenwick Xx</color> - BEING THE BEST PLAYER IN THE GAME!! #1 FAN!!! ROBIN MAPLE IS JEALOUS!!\r\n<color=#00FFFF>xX Quasar Xx</color> - Whatever the hell FSU is\r\n<color=#00FFFF>xX HelperDroid Xx</color> - Steam key requests are currently <color=#00FFFF>LOCKED</color> until a future update of the PC version, because we have enough active testers reporting bugs. Stay tuned for when Steam key requests will be re-opened! Thank you for your patience :D\r\n<color=#00FFFF>xX Mocha Xx</color> - Coffee Delivery Guy Missing, Looking For New Employees";
                thanks.fontSize = 70;
            }
            foreach (var text in GameObject.FindObjectsOfType<TMP_Text>())
            {
                if (text.font != comicSans)
                    text.font = comicSans;
                // Turns visible text into digit-speak; for example "Settings" becomes "53tt1ng5".
                text.text = text.text.Replace('o', '0');
                text.text = text.text.Replace('O', '0');
                text.text = text.text.Replace('i', '1');
                text.text = text.text.Replace('I', '1');
                text.text = text.text.Replace('e', '3');
                text.text = text.text.Replace('E', '3');
                text.text = text.text.Replace('a', '4');
                text.text = text.text.Replace('A', '4');
                text.text = text.text.Replace('s', '5');
                text.text = text.text.Replace('S', '5');

                // Undoes the substitution inside rich-text tags: "color" had become "c0l0r" and
                // "<i" had become "<1", so they are restored to keep TextMeshPro markup working.
                // Matching is case-sensitive.
                text.text = text.text.Replace("c0l0r", "color");
                text.text = text.text.Replace("m5p4c3", "mspace");
                text.text = text.text.Replace("5tyl3", "style");
                text.text = text.text.Replace("<1", "<i");
            }

            MelonCoroutines.Start(ReplaceText());
        }

        private void MuteDefaultOST()
        {
            // Layered music is disabled on both objects only in Level scenes; the stop below runs
            // in every scene.
            if (curSceneName.Contains("Level"))
            {
                Controls.Instance.useLayeredMusic = false;
                MusicManager.Instance.useLayeredMusic = false;
            }

            GameObject levelNormalSource = GameObject.Find("MusicManager/InsideCalmSource");
            // If InsideCalmSource is missing, Find returns null and GetComponent throws, which
            // ends SwapOST before ReplaceOST starts.
            AudioSource defaultSource = levelNormalSource.GetComponent<AudioSource>();
            defaultSource.Stop();

            LoggerInstance.Msg("Default OST muted!");
        }

        private void LoadAudioFile()
        {
            LoggerInstance.Msg("Loading audio file...");

            // Reloaded on each swap, replacing the previous reference.
            ostClip = il2cppAssetBundle.Load<AudioClip>("mlg");

            LoggerInstance.Msg("Audio file loaded!");
        }

        private IEnumerator ReplaceOST()
        {
            // The object is found before the wait, so its reference is captured at the moment the
            // coroutine starts.
            GameObject levelNormalSource = GameObject.Find("MusicManager/InsideCalmSource");

            yield return new WaitForSeconds(0.75f);

            levelNormalSource.GetComponent<AudioSource>().clip = ostClip;
            levelNormalSource.GetComponent<AudioSource>().Play();
        }

        /// <summary>
        /// Called from the KillCharacter postfix; replays the custom track after a death.
        /// </summary>
        public void onDead()
        {
            MelonCoroutines.Start(ReplaceOST());
        }

        public AudioClip getTheCamera;
        public AudioClip sike;
        public AudioClip sikeohhh;

        public LaserCameraController camera;
        public UnityEngine.UI.Image thuglife;

        public void RegisterNewFollowingCamera(LaserCameraController camera)
        {
            // OnFollowPlayerEnter can fire repeatedly for the same camera; this guard stops
            // duplicate cleared listeners from being added.
            if (this.camera == camera) return;

            this.camera = camera;
            camera.m_onCleared.AddListener(new Action(OnLaserCameraCleared));
        }

        public void OnLaserCameraCleared()
        {
            MelonCoroutines.Start(OnLaserCameraClearedCoroutine());
        }

        /// <summary>
        /// Clears the stored camera so a later follow of the same controller registers again, then
        /// waits 3.75 seconds of real time, unaffected by time scaling, before swapping the music
        /// back in.
        /// </summary>
        private IEnumerator OnLaserCameraClearedCoroutine()
        {
            camera.m_onCleared.RemoveListener(new Action(OnLaserCameraCleared));
            camera = null;

            yield return new WaitForSecondsRealtime(3.75f);

            MelonCoroutines.Start(SwapOST());
        }

        public UnityEngine.Rendering.PostProcessing.ColorGrading colorGrading = null;
        public float hueShift = 0f;

        public override void OnLateUpdate()
        {
            if (colorGrading == null)
                return;

            // Advances 200 degrees per second; at 60 fps that is about 3.33 per frame. On wrap the
            // value resets to 0 instead of subtracting 360, so 359 + 3.33 becomes 0, not 2.33.
            hueShift += Time.deltaTime * 200f;
            if (hueShift >= 360f)
            {
                hueShift = 0f;
            }
            colorGrading.hueShift.Override(hueShift);

            // Reassigned every frame so keypads spawned later also get the sike clips; the checks
            // skip writes when nothing differs.
            foreach (var keycode in GameObject.FindObjectsOfType<KeycodeController>())
            {
                if (keycode.wrongSound != sike)
                    keycode.wrongSound = sike;
                if (keycode.winSound != sikeohhh)
                    keycode.winSound = sikeohhh;
            }

            // Same digit substitution as ReplaceText, but UILabel uses square-bracket tags, so
            // "[1" is restored to "[i" and "5up" to "sup"; for example "[sup]" becomes "[5up]" and
            // then "[sup]" again.
            foreach (var text in GameObject.FindObjectsOfType<UILabel>())
            {
                text.text = text.text.Replace('o', '0');
                text.text = text.text.Replace('O', '0');
                text.text = text.text.Replace('i', '1');
                text.text = text.text.Replace('I', '1');
                text.text = text.text.Replace('e', '3');
                text.text = text.text.Replace('E', '3');
                text.text = text.text.Replace('a', '4');
                text.text = text.text.Replace('A', '4');
                text.text = text.text.Replace('s', '5');
                text.text = text.text.Replace('S', '5');

                text.text = text.text.Replace("c0l0r", "color");
                text.text = text.text.Replace("5up", "sup");
                text.text = text.text.Replace("[1", "[i");
            }
        }
    }
}
