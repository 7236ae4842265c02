// Stand-in for the Unity engine's Java bridge: a Java class's full name reaches the stand-in class of
// the same full name in stubs/Android/.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private Type type;
		private object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			type = JavaClass(className);
			instance = Activator.CreateInstance(type, Unwrap(args));
		}

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(instance, methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Invoke(null, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			object result = Invoke(null, methodName, args);
			return result == null ? default(T) : (T)result;
		}

		/// <summary>
		/// A static field or property; an object is wrapped when T is AndroidJavaObject.
		/// </summary>
		public T GetStatic<T>(string fieldName)
		{
			MemberInfo member = type.GetMember(fieldName, BindingFlags.Static | BindingFlags.Public).First();
			object value = member is FieldInfo ? ((FieldInfo)member).GetValue(null) : ((PropertyInfo)member).GetValue(null);
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			}
			return (T)value;
		}

		/// <summary>
		/// Releases the reference; the object can't be used after this.
		/// </summary>
		public void Dispose()
		{
			type = null;
			instance = null;
		}

		protected static Type JavaClass(string className)
		{
			Type found = typeof(AndroidJavaObject).Assembly.GetType(className);
			if (found == null)
			{
				throw new TypeLoadException("No Java class " + className);
			}
			return found;
		}

		// A Java exception stays pending for AndroidJNI and the call returns nothing.
		private object Invoke(object target, string methodName, object[] args)
		{
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			MethodInfo method = type.GetMethods(flags).First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			try
			{
				return method.Invoke(target, Unwrap(args));
			}
			catch (TargetInvocationException)
			{
				AndroidJNI.exceptionPending = true;
				return null;
			}
		}

		private static object[] Unwrap(object[] args)
		{
			return args.Select(arg => arg is AndroidJavaObject ? ((AndroidJavaObject)arg).instance : arg).ToArray();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaClass(className), null)
		{
		}
	}

	public static class AndroidJNI
	{
		internal static bool exceptionPending;

		public static IntPtr ExceptionOccurred()
		{
			return exceptionPending ? new IntPtr(1) : IntPtr.Zero;
		}

		public static void ExceptionClear()
		{
			exceptionPending = false;
		}
	}
}
