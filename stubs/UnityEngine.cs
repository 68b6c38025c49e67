// Stand-in for the Unity engine (with UnityEngine.UI, UnityEngine.Events and Post Processing v2): a scene of GameObjects and components, no rendering or sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags
    {
        DontSave = 52
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        /// <summary>
        /// Copies only GameObjects and ignores the rotation, unlike Unity, which clones any object
        /// and applies the rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (original as GameObject).Copy(null);
            copy.transform.position = position;
            return copy as T;
        }

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.scene.SelectMany(go => go.GetComponentsInChildren<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public static List<GameObject> scene = new List<GameObject>();
        public List<Component> components = new List<Component>();
        public Transform transform;
        public int layer;

        public GameObject()
        {
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()));
        }

        /// <summary>
        /// A name without a slash matches only root objects here, while Unity's Find searches the
        /// whole hierarchy.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            var found = scene.FirstOrDefault(go => go.name == names[0]);
            foreach (var name in names.Skip(1))
                found = found?.transform.children.FirstOrDefault(child => child.gameObject.name == name)?.gameObject;
            return found;
        }

        public GameObject Copy(Transform parent)
        {
            var copy = new GameObject { name = name, layer = layer };
            copy.transform.parent = parent;
            foreach (var component in components.Where(c => !(c is Transform)))
            {
                var part = component.Copy();
                part.gameObject = copy;
                copy.components.Add(part);
            }
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public List<Transform> children = new List<Transform>();
        /// <summary>
        /// These are separate fields here; in Unity, setting position also changes localPosition,
        /// and the reverse.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform == null)
                    GameObject.scene.Remove(gameObject);
                else
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value == null)
                    GameObject.scene.Add(gameObject);
                else
                    value.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Camera : Component
    {
        /// <summary>
        /// Any camera here; Unity's Camera.main is the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public class Renderer : Component
    {
        public Material material;
        public bool castShadows = true;
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Application
    {
        public static string dataPath;
    }

    public static class Time
    {
        /// <summary>
        /// A settable field here; Unity's Time.deltaTime is read-only.
        /// </summary>
        public static float deltaTime;
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Derives from WaitForSeconds here, so the coroutine stub waits on it; in Unity it is a
    /// CustomYieldInstruction.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        public List<Action> listeners = new List<Action>();

        public void AddListener(Action call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(Action call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToList())
                call();
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        public PostProcessVolume forcedVolume;
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var effect = new T();
            settings.Add(effect);
            return effect;
        }
    }

    public class PostProcessEffectSettings : Object
    {
    }

    public class FloatParameter
    {
        public float value;

        /// <summary>
        /// Sets only the value; Post Processing's Override also sets overrideState to true.
        /// </summary>
        public void Override(float x)
        {
            value = x;
        }
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
        public FloatParameter contrast = new FloatParameter();
        public FloatParameter hueShift = new FloatParameter();
    }
}
