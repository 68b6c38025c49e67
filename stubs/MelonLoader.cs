// Stand-in for MelonLoader: the mod base, its logger, Melon<T>.Instance, the coroutine runner and the Il2Cpp asset bundle helper.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelonLoader
{
    public class MelonMod
    {
        public MelonLogger.Instance LoggerInstance = new MelonLogger.Instance();

        public virtual void OnInitializeMelon()
        {
        }

        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
        }

        public virtual void OnLateUpdate()
        {
        }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            /// <summary>
            /// Prints bare text; MelonLoader's logger also adds a time and the mod's name.
            /// </summary>
            public void Msg(string txt)
            {
                System.Console.WriteLine(txt);
            }
        }
    }

    public static class Melon<T> where T : MelonMod
    {
        public static T Instance;
    }

    public static class MelonCoroutines
    {
        public static float time;
        public static List<(IEnumerator routine, float resumeAt)> waiting = new List<(IEnumerator, float)>();

        public static object Start(IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((routine, time + ((routine.Current as UnityEngine.WaitForSeconds)?.seconds ?? 0)));
            return routine;
        }

        public static void Process()
        {
            time += UnityEngine.Time.deltaTime;
            foreach (var due in waiting.Where(w => w.resumeAt <= time).ToList())
            {
                waiting.Remove(due);
                Start(due.routine);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Il2CppAssetBundleManager
    {
        public static Il2CppAssetBundle LoadFromFile(string path)
        {
            // Reads a text file of "Type name" lines, not a Unity asset bundle; Load makes a fresh
            // object for each listed name.
            return new Il2CppAssetBundle { lines = File.ReadAllLines(path) };
        }
    }

    public class Il2CppAssetBundle
    {
        public string[] lines;

        public T Load<T>(string name) where T : Object, new()
        {
            if (!lines.Contains(typeof(T).Name + " " + name))
                return null;
            var asset = new T { name = name };
            if (asset is GameObject prefab)
            {
                GameObject.scene.Remove(prefab);
                foreach (var line in lines.Where(l => l.StartsWith("Renderer " + name + "/")))
                {
                    var part = new GameObject { name = line.Substring(line.IndexOf('/') + 1) };
                    part.AddComponent<Renderer>();
                    part.transform.parent = prefab.transform;
                }
            }
            return asset;
        }
    }
}
