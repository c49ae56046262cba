// Stand-in for Unity's engine (UnityEngine): Android Java calls. There is no Java side: objects
// are made, each call is printed and does nothing but the internet check's answer, and values read
// back are default (a Java object is a new empty one).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        internal static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            return default(T);
        }

        static void Print(string name, object[] args) { Debug.Log("Android: " + name + "(" + string.Join(", ", args) + ")"); }

        // The game's activity answers its internet check as a connected device does, by UnitySendMessage.
        public void Call(string methodName, params object[] args)
        {
            Print(methodName, args);
            if (methodName == "isConnectedInternet") GameObject.Find("AndroidManager")?.SendMessage("GetConnectedInternet", "true");
        }
        public T Call<T>(string methodName, params object[] args) { Print(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Print(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Print(methodName, args); return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
