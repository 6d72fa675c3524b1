// Stand-in for the Android side's ad calls (AndroidJavaClass, AndroidJavaObject): an ad service that prints the call
// and shows nothing. A rewarded video unlocks a level or a bus, so it is a purchase check: this stand-in never
// grants the reward and never calls back.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();

        public void Call(string methodName) => Engine.Log.WriteLine($"[Android] {methodName} asked for: no ad is shown here");

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
