/*
 * Connects Unity to the current Android activity and falls back to an on-screen placeholder ad
 * when there is none. Start keeps the object across scenes and stores the UnityPlayer's current
 * activity in a static field, and the static LoadButton, ShowAd and isAdReady all go through that
 * field. String callbacks come in through MessageHandler, ButtonReceiver and PushReceiver, which
 * raise static events. All of this state is static, so every instance shares it.
 */
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// Inside this namespace this class shadows UnityEngine.Debug, and it prints only when
    /// DordevelSettings.Logging is true.
    /// </summary>
    public static class Debug
    {

        public static void Log(string message)
        {
            if (DordevelSettings.Logging)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        public static void LogError(object message)
        {
            if (DordevelSettings.Logging)
            {
                UnityEngine.Debug.LogError(message);
            }
        }
    }

    public class DordevelAds : MonoBehaviour
    {
        static private DordevelAds instance;

        static private AndroidJavaObject DordevelSDKObject;

        static private bool DummyAdShow;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised with no null check even
        /// when nothing has subscribed.
        /// </summary>
        public static event System.Action AdClosed = delegate { };

        public static event System.Action AdLeftApplication = delegate { };

        public static event System.Action ButtonLoaded = delegate { };

        public static event System.Action PushReceived = delegate { };

        public bool isAdReady
        {
            get
            {
                // Reads a Java field named isAdReady on the activity, and returns false until
                // Start has fetched the activity.
                return DordevelSDKObject != null ? DordevelSDKObject.Get<bool>("isAdReady") : false;
            }
        }

        public DordevelAds Instance
        {
            get
            {
                // The first instance whose getter is read is stored, and every later read returns
                // that stored instance.
                if (instance == null) instance = this;
                return instance;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Keeps the object, and so the OnGUI placeholder, alive when scenes load.
            DontDestroyOnLoad(gameObject);

            InitRenvanexSDK();
        }

        private void InitRenvanexSDK()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            // LoadButton, ShowAd and isAdReady all call into this activity object.
            DordevelSDKObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        // Event Handlers

        public void MessageHandler(string message)
        {
            switch (message)
            {
                // Only "ad_closed" is recognised; any other string goes to LogError, which prints
                // only while logging is on.
                case "ad_closed":
                    AdClosed();
                    break;
                default:
                    Debug.LogError("Unhandled message : " + message);
                    break;
            }
        }

        public void ButtonReceiver(string buttonData)
        {
            Debug.Log("ButtonReceived : " + buttonData);

            // buttonData is only logged; subscribers get no payload.
            ButtonLoaded();
        }

        public void PushReceiver(string message)
        {
            Debug.Log("PushReceived : " + message);

            PushReceived();
        }

        static public void LoadButton()
        {
            // LoadButton does nothing before Start has run; ShowAd then shows the placeholder ad.
            if (DordevelSDKObject != null) DordevelSDKObject.Call("LoadButton");
        }

        static public void ShowAd()
        {
            // With no activity object, the call becomes a request to draw the placeholder.
            if (DordevelSDKObject != null) DordevelSDKObject.Call("ShowAd");
            else DummyAdShow = true;
        }

        public void OnGUI()
        {
            if (DummyAdShow)
            {
                // The box covers the middle 80% of the screen; on a 1920x1080 screen it sits at
                // (192,108) with size 1536x864.
                GUI.Box(new Rect(Screen.width / 10, Screen.height / 10, 0.8f * Screen.width, 0.8f * Screen.height), "Dordevel waz here");

                if (GUI.Button(new Rect(Screen.width / 5, 3 * Screen.height / 5, 0.6f * Screen.width, 0.1f * Screen.height), "Close"))
                {
                    // The flag is cleared before AdClosed, so a handler that calls ShowAd again
                    // reopens the placeholder instead of having it cleared afterwards.
                    DummyAdShow = false;

                    AdClosed();
                }
            }
        }
    }
}
