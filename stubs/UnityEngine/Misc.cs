// Stand-in for the rest of the Unity engine API that the game calls: Application, Resources, Debug, Time,
// Screen, attributes, Sprite, TextAsset, CanvasGroup, Animator, GUI, Analytics, and the SocialPlatforms and
// Advertisements namespaces. Nothing is drawn; logs and analytics events go to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Russian
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity's platform folder, this comes from PERSISTENT_DATA_PATH or a .fightgame
        /// folder in the user profile, and it is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fightgame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only English or Russian, chosen by whether LANG starts with ru; Unity's SystemLanguage
        /// covers many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null)
            {
                return prefab;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
            if (!File.Exists(file))
            {
                return null;
            }
            return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("ERROR: " + message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time
        {
            get { return (float)Engine.Now; }
        }
    }

    /// <summary>
    /// Fixed at 1080 by 1920, where Unity reports the real screen size.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text)
        {
        }

        /// <summary>
        /// Always false, while Unity's GUI.Button returns true on the frame it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Advertisements
{
    internal static class NamespaceMarker
    {
    }
}
