// Stand-in for Unity's AndroidJavaObject, AndroidJavaClass and AndroidJNIHelper: the "Java class" is the C# class
// whose full name equals the Java class name (searched in the loaded assemblies); its members are called by
// reflection. A raw object handle is a small number that maps to the wrapped object until Dispose.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<IntPtr, object> Handles = new Dictionary<IntPtr, object>();
        static int lastHandle;
        protected Type type;
        readonly object target;
        IntPtr handle;

        protected AndroidJavaObject() { }

        internal AndroidJavaObject(object target)
        {
            this.target = target;
            type = target.GetType();
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, target, args);
        public T CallStatic<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, null, args));

        object Invoke(string methodName, object on, object[] args)
        {
            if (type == null) return null;
            var flags = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | (on == null ? BindingFlags.Static : BindingFlags.Instance);
            return type.InvokeMember(methodName, flags, null, on, args);
        }

        static T Wrap<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(result == null ? null : new AndroidJavaObject(result));
            return result == null ? default : (T)result;
        }

        public IntPtr GetRawObject()
        {
            if (target == null || handle != IntPtr.Zero) return handle;
            lock (Handles)
            {
                handle = (IntPtr)(++lastHandle);
                Handles[handle] = target;
            }
            return handle;
        }

        internal static object FromRaw(IntPtr raw)
        {
            lock (Handles) return Handles.TryGetValue(raw, out var o) ? o : null;
        }

        public void Dispose()
        {
            lock (Handles) Handles.Remove(handle);
            handle = IntPtr.Zero;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            // Unity throws AndroidJavaException for an unknown class; this stub only logs a
            // warning, and every later call on the object returns null.
            if (type == null) Debug.LogWarning("AndroidJavaClass: no class " + className);
        }
    }

    public static class AndroidJNIHelper
    {
        public static T ConvertFromJNIArray<T>(IntPtr array) => (T)AndroidJavaObject.FromRaw(array);
    }
}
