// Stands in for the Unity engine, which can't run here: only the members that src/ and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine through at once: a WaitForSeconds is waited out, a web request is already complete.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is WaitForSeconds wait) Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
            }
        }
    }

    public class GameObject
    {
        readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject() { transform = AddComponent<Transform>(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;

        public void SetActive(bool value) { activeSelf = value; }
    }

    public class Transform : Component
    {
        public Quaternion rotation = Quaternion.identity;
    }

    public struct Quaternion
    {
        System.Numerics.Quaternion value;

        public static Quaternion identity => new Quaternion { value = System.Numerics.Quaternion.Identity };

        // Unity turns about z, then x, then y, as yaw-pitch-roll does.
        public static Quaternion Euler(float x, float y, float z)
        {
            const float radians = MathF.PI / 180;
            return new Quaternion { value = System.Numerics.Quaternion.CreateFromYawPitchRoll(y * radians, x * radians, z * radians) };
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { value = a.value * b.value };
    }

    public class WaitForSeconds(float seconds)
    {
        public readonly float seconds = seconds;
    }

    public static class Screen
    {
        /// <summary>
        /// Only prints the size and ignores fullscreen, where Unity changes the player's
        /// resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Console.WriteLine($"Resolution {width}x{height}"); }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Prints the address, where Unity opens it in the browser, so callers can read it from
        /// standard output.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine(url); }

        /// <summary>
        /// Only raises quitting: Unity also ends the player, but here the process goes on unless a
        /// handler exits, as the example's handler does.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        // As in Unity, no constructor runs.
        public static T FromJson<T>(string json)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
            JsonConvert.PopulateObject(json, obj);
            return (T)obj;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        string url;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public string error;

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

        // Fetches the address at once (http, https or file); the request is the operation to yield; error tells a failure.
        public UnityWebRequest SendWebRequest()
        {
            try
            {
                Uri uri = new Uri(url);
                byte[] body = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : new HttpClient().GetByteArrayAsync(uri).GetAwaiter().GetResult();
                downloadHandler.Receive(body);
            }
            catch (Exception e) { error = e.Message; }
            return this;
        }
    }

    public class DownloadHandler
    {
        public string text { get; private set; } = "";

        internal virtual void Receive(byte[] body) { text = Encoding.UTF8.GetString(body); }
    }

    public class DownloadHandlerFile(string path) : DownloadHandler
    {
        internal override void Receive(byte[] body) { File.WriteAllBytes(path, body); }
    }
}
