// Stands in for AndroidJavaClass and AndroidJavaObject of Unity's engine, behind which the Android ad SDK
// (Java class com.SDKProxy) answers on a phone. This machine has no Android and no ad SDK: each static call
// prints the Java call with its arguments and answers the type's default; no ad is shown. The SDK's replies
// come from the start's `sdk` command.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject { }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args) =>
            Console.WriteLine(className + "." + methodName + "(" + string.Join(", ", args.Select(Format)) + ")");

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default;
        }

        public T GetStatic<T>(string fieldName) => default;

        static string Format(object arg) => arg switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            IEnumerable list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
            _ => arg.ToString()
        };
    }
}
