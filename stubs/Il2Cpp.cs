// Stand-in for Il2CppInterop's reference array, for TextMeshPro as the game ships it (Il2CppTMPro), and for the game's own classes (Il2Cpp).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    /// <summary>
    /// A growable List here, unlike Il2CppInterop's reference array, which wraps a fixed-length
    /// IL2CPP array.
    /// </summary>
    public class Il2CppReferenceArray<T> : List<T>
    {
        public Il2CppReferenceArray(T[] array) : base(array)
        {
        }
    }
}

namespace Il2CppTMPro
{
    public class TMP_FontAsset : Object
    {
    }

    public class TMP_Text : MonoBehaviour
    {
        public TMP_FontAsset font;
        public string text;
        public float fontSize = 36;
    }
}

namespace Il2Cpp
{
    using Il2CppInterop.Runtime.InteropTypes.Arrays;

    public class Controls : MonoBehaviour
    {
        public static Controls Instance;
        public AudioClip healthpackPickupSound;
        public AudioClip jetPackPickupSound;
        public AudioClip taserAmmoPickupSound;
        public AudioClip healSound;
        public AudioClip dodgeSound;
        public AudioClip gunPickupSound;
        public Il2CppReferenceArray<AudioClip> jumpSounds;
        public Il2CppReferenceArray<AudioClip> deathSounds;
        public Il2CppReferenceArray<AudioClip> hurtSounds;
        public bool useLayeredMusic = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillCharacter(bool instant, bool silent)
        {
        }
    }

    public class TimeManipulator : MonoBehaviour
    {
        public static TimeManipulator Instance;
        public AudioClip m_loopSound;
    }

    public class GunController : MonoBehaviour
    {
        public static GunController Instance;
        public Il2CppReferenceArray<AudioClip> shootSounds;
        public Il2CppReferenceArray<AudioClip> hyperShotSounds;
    }

    public class MusicManager : MonoBehaviour
    {
        public static MusicManager Instance;
        public bool useLayeredMusic = true;
    }

    public class LaserCameraController : MonoBehaviour
    {
        public UnityEvent m_onCleared = new UnityEvent();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnFollowPlayerEnter()
        {
        }
    }

    public class KeycodeController : MonoBehaviour
    {
        public AudioClip wrongSound;
        public AudioClip winSound;
    }

    public class UILabel : MonoBehaviour
    {
        public string text;
    }
}
