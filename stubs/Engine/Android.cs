// Stands in for the Unity engine's Android bridge: the device prints one line for what it is asked to do.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        string cls;
        public AndroidJavaObject(string className, params object[] args) { cls = className; }
        public override string ToString() { return cls; }

        // The activity runs what it is given for its UI thread at once.
        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable) ((AndroidJavaRunnable)args[0])();
            else Device(cls + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(cls + "." + fieldName);
            Device(cls + "." + fieldName);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName == "Vibrate") Device("vibrate " + string.Join(",", (long[])args[1]) + " repeat " + args[2]);
            else if (methodName == "VibrateCancel") Device("vibrate cancel");
            else if (cls.EndsWith(".FlashLight")) Device("flashlight " + methodName.ToLowerInvariant());
            else Device(cls + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        static void Device(string what) { Console.WriteLine("[device] " + what); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
