// Stand-in for the Unity engine (Android Java interop): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    // A Java object is a C# object of the stand-in class whose namespace and name spell the Java
    // class name ("$" = nested class). Members are called by reflection; arguments that are
    // AndroidJavaObjects are passed as the objects they wrap.
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type type;
        internal readonly object instance;
        private GCHandle handle;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = JavaBridge.FindClass(className);
            instance = JavaBridge.Construct(type, args ?? new object[] { null });
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public void Call(string methodName, params object[] args)
        {
            JavaBridge.Invoke(type, instance, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return JavaBridge.ToResult<T>(JavaBridge.Invoke(type, instance, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaBridge.Invoke(type, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return JavaBridge.ToResult<T>(JavaBridge.Invoke(type, null, methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            return JavaBridge.ToResult<T>(JavaBridge.Read(type, instance, fieldName));
        }

        public T GetStatic<T>(string fieldName)
        {
            return JavaBridge.ToResult<T>(JavaBridge.Read(type, null, fieldName));
        }

        // A handle that AndroidJNIHelper.ConvertFromJNIArray turns back into the wrapped object.
        public IntPtr GetRawObject()
        {
            if (!handle.IsAllocated)
            {
                handle = GCHandle.Alloc(instance);
            }
            return GCHandle.ToIntPtr(handle);
        }

        // Frees the raw handle only; the object stays usable (a worker may still hold it).
        public void Dispose()
        {
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(JavaBridge.FindClass(className), null)
        {
        }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// This stub attaches nothing and always returns 0; in Unity, this call attaches the
        /// calling thread to the Java VM and returns 0 on success.
        /// </summary>
        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// This stub only casts back the object behind a handle from GetRawObject; in Unity, this
        /// call copies a Java array into a new C# array.
        /// </summary>
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            return (ArrayType)GCHandle.FromIntPtr(array).Target;
        }
    }

    internal static class JavaBridge
    {
        private static readonly ConcurrentDictionary<string, Type> Classes = new ConcurrentDictionary<string, Type>();

        public static Type FindClass(string className)
        {
            return Classes.GetOrAdd(className, name =>
            {
                string clrName = name.Replace('$', '+');
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = assembly.GetType(clrName, false);
                    if (t != null)
                    {
                        return t;
                    }
                }
                // Failed lookups throw a plain Exception whose message names the Java error; Unity
                // throws AndroidJavaException here.
                throw new Exception("java.lang.ClassNotFoundException: " + name);
            });
        }

        public static object Construct(Type type, object[] args)
        {
            args = Unwrap(args);
            foreach (var ctor in type.GetConstructors())
            {
                if (Matches(ctor.GetParameters(), args))
                {
                    return Call(() => ctor.Invoke(args));
                }
            }
            throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + ".<init>");
        }

        public static object Invoke(Type type, object target, string name, object[] args)
        {
            args = Unwrap(args ?? new object[] { null });
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (var method in type.GetMethods(flags))
            {
                if (method.Name == name && Matches(method.GetParameters(), args))
                {
                    return Call(() => method.Invoke(target, args));
                }
            }
            throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + name);
        }

        // A field, or else a property, of that name.
        public static object Read(Type type, object target, string name)
        {
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var field = type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(target);
            }
            var property = type.GetProperty(name, flags);
            if (property != null)
            {
                return property.GetValue(target, null);
            }
            throw new Exception("java.lang.NoSuchFieldError: " + type.FullName + "." + name);
        }

        // Objects come back wrapped, arrays of objects as AndroidJavaObject[]; the rest as is.
        public static T ToResult<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)Wrap(value);
            }
            if (typeof(T) == typeof(AndroidJavaObject[]))
            {
                if (value == null)
                {
                    return default(T);
                }
                var items = (Array)value;
                var wrapped = new AndroidJavaObject[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    wrapped[i] = Wrap(items.GetValue(i));
                }
                return (T)(object)wrapped;
            }
            if (value == null || value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        private static AndroidJavaObject Wrap(object value)
        {
            return value == null ? null : new AndroidJavaObject(value.GetType(), value);
        }

        private static object[] Unwrap(object[] args)
        {
            var result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                var o = args[i] as AndroidJavaObject;
                result[i] = o != null ? o.instance : args[i];
            }
            return result;
        }

        private static bool Matches(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                var p = parameters[i].ParameterType;
                if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        // The stand-in's own exception, not the reflection wrapper.
        private static object Call(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                // An exception from the called member is rethrown as itself, with its original
                // stack; in Unity, a Java exception reaches C# as an AndroidJavaException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
