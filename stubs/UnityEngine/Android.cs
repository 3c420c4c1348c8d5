// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): no Java runs. UnityPlayer's
// currentActivity plays the activity with the ad SDK: isAdReady is true, ShowAd prints that an ad shows and
// a second of engine time later sends "ad_closed" to DordevelAds.MessageHandler; other calls are printed.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Get<T>(string fieldName)
        {
            return fieldName == "isAdReady" ? (T)(object)true : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName != "ShowAd")
            {
                Debug.Log("Android call: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
                return;
            }
            Debug.Log("Ad shown");
            double closeAt = Engine.Now + 1;
            Action close = null;
            close = () =>
            {
                if (Engine.IsDue(closeAt))
                {
                    Engine.Ticked -= close;
                    Engine.SendMessage("DordevelAds", "MessageHandler", "ad_closed");
                }
            };
            Engine.Ticked += close;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
