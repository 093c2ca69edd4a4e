// Stand-in for Unity's engine: the components, input, files, assets and scenes that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum KeyCode { None }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class SpriteRenderer : Component
    {
        public Vector2 size;
        public string sortingLayerName;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Rigidbody2D : Component { }

    public class FixedJoint2D : Component
    {
        public bool autoConfigureConnectedAnchor;
        public float dampingRatio;
        public Rigidbody2D connectedBody;
        public Vector2 anchor, connectedAnchor;
    }

    public class Camera : Component
    {
        public float orthographicSize;

        public static Camera main => Engine.Scene.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        // An orthographic view: the screen's height spans twice orthographicSize about the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 pixel)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            return transform.position + new Vector3((pixel.x - Screen.width / 2f) * unitsPerPixel, (pixel.y - Screen.height / 2f) * unitsPerPixel, pixel.z);
        }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    // The mouse as the engine's part sets it; a press or release lasts one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool buttonDown, buttonUp;

        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;
    }

    public static class Application
    {
        public static string persistentDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/unity3d/DefaultCompany/Spaceship Builder";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    // The assets that the running game holds, by their path under a Resources folder.
    public static class Resources
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}
