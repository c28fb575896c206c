// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement,
// UnityEngine.Networking): only the members that src/splash.cs calls, with plain behaviour.
// The engine is a host that is not rebuilt; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference converts to false here, unlike Unity, where a destroyed object
        /// also converts to false.
        /// </summary>
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null); }

        public static GameObject Instantiate(GameObject original)
        {
            // The copy is a new, empty GameObject that has only the name, unlike Unity, which
            // clones the original's components and children.
            return new GameObject(original.name + "(Clone)");
        }

        /// <summary>
        /// The object leaves the scene at once here, while Unity destroys it only at the end of the
        /// current frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToList())
                Destroy(child.gameObject);
            gameObject.transform.parent = null;
            GameObject.scene.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            AddComponent<Transform>();
            if (inScene)
                scene.Add(this);
        }

        public static GameObject Find(string name)
        {
            // Inactive objects are found here too, unlike Unity, which returns only active ones.
            return scene.FirstOrDefault(gameObject => gameObject.name == name);
        }

        public Transform transform { get { return GetComponent<Transform>(); } }
        public bool activeSelf { get { return active; } }
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>())
                .FirstOrDefault(found => found != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine through; a yielded IEnumerator is run through in its place.
        public void StartCoroutine(IEnumerator routine)
        {
            // Each routine runs to its end within this call and WaitForSeconds does not wait,
            // while Unity resumes a coroutine over later frames.
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator nested)
                    StartCoroutine(nested);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            // Only the links change here and the local values stay as they were, whereas Unity by
            // default keeps the world position and changes the local values.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class CanvasRenderer : Component
    {
        internal float alpha = 1;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    public class MeshRenderer : Behaviour { }
    public class Font : Object { }
    public class GUIStyle { }
    public class AnimationClip : Object { }
    public class AudioClip : Object { }

    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        internal readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
        public AnimationClip GetClip(string name) { AnimationClip clip; clips.TryGetValue(name, out clip); return clip; }
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public AudioClip clip;
    }

    // A bundle is a text file, one asset a line: "<Type> <name>" (GameObject, AnimationClip, AudioClip).
    public class AssetBundle : Object
    {
        static readonly List<string> loaded = new List<string>();
        Dictionary<string, string> assets;

        public static AssetBundle LoadFromFile(string path)
        {
            path = Path.GetFullPath(path);
            if (!File.Exists(path) || loaded.Contains(path))
                return null;
            loaded.Add(path);
            return new AssetBundle
            {
                name = Path.GetFileName(path),
                assets = File.ReadAllLines(path).Select(line => line.Trim().Split(new[] { ' ' }, 2))
                    .Where(parts => parts.Length == 2).ToDictionary(parts => parts[1], parts => parts[0])
            };
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects) { loaded.Clear(); }

        public Object LoadAsset(string name)
        {
            string type;
            if (name == null || !assets.TryGetValue(name, out type))
                return null;
            switch (type)
            {
                case "GameObject": return new GameObject(name, false);
                case "AnimationClip": return new AnimationClip { name = name };
                case "AudioClip": return new AudioClip { name = name };
                default: return null;
            }
        }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }
    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        public static ScreenOrientation orientation;
    }

    public static class Debug
    {
        public static bool developerConsoleVisible;
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "splash")).FullName;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    public static class SystemInfo
    {
        // A stable 40-hex id of this machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 sha1 = SHA1.Create())
                    return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
            }
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        }
        internal byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }

    // Makes the real HTTP request at once: a POST of the form's fields, or a GET without a form.
    public class WWW
    {
        public readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        public string error;
        public string text = "";
        public byte[] bytes = new byte[0];
        /// <summary>
        /// This is always true, because the constructor finishes the request before returning,
        /// while in Unity isDone stays false as long as the download runs.
        /// </summary>
        public bool isDone { get { return true; } }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = null;
            HttpWebResponse response;
            try
            {
                if (form != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] data = form.data;
                    using (Stream body = request.GetRequestStream())
                        body.Write(data, 0, data.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
                error = (int)response.StatusCode + " " + response.StatusDescription;
            }
            catch (WebException)
            {
                error = "Cannot connect to destination host";
                return;
            }
            using (response)
            using (MemoryStream content = new MemoryStream())
            {
                foreach (string key in response.Headers.AllKeys)
                    responseHeaders[key.ToUpperInvariant()] = response.Headers[key];
                responseHeaders["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription;
                response.GetResponseStream().CopyTo(content);
                bytes = content.ToArray();
                text = Encoding.UTF8.GetString(bytes);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // The alpha is set at once here, unlike Unity, which fades it over the given duration.
            GetComponent<CanvasRenderer>().SetAlpha(alpha);
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Only the name is printed here and no scene is loaded.
        /// </summary>
        public static void LoadScene(string sceneName) { Console.WriteLine("LoadScene: " + sceneName); }
    }
}

namespace UnityEngine.Networking { }
