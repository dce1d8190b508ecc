// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject). A Java class name resolves to the
// C# class of the same full name in the plug-in stand-ins (stubs/AndroidPlugins): static members are called by name.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly Type type;
		internal readonly object instance;

		internal AndroidJavaObject(Type type, object instance) { this.type = type; this.instance = instance; }

		public AndroidJavaObject(string className, params object[] args)
		{
			type = Resolve(className);
			instance = Activator.CreateInstance(type, args);
		}

		internal static Type Resolve(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null) return t;
			}
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try
				{
					Type t = Assembly.LoadFrom(dll).GetType(className);
					if (t != null) return t;
				}
				catch (BadImageFormatException) { }
			}
			throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		static object[] Unwrap(object[] args)
		{
			object[] a = (object[])args.Clone();
			for (int i = 0; i < a.Length; i++)
				if (a[i] is AndroidJavaObject) a[i] = ((AndroidJavaObject)a[i]).instance;
			return a;
		}

		object Invoke(string name, object target, object[] args)
		{
			object[] a = Unwrap(args);
			// Picks the overload by the arguments' C# types and falls back to the method of that
			// name; Unity matches the Java signature.
			MethodInfo m = type.GetMethod(name, Array.ConvertAll(a, x => x == null ? typeof(object) : x.GetType()))
				?? type.GetMethod(name);
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + name);
			try { return m.Invoke(target, a); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		static object Wrap(object v, Type want)
		{
			if (want == typeof(AndroidJavaObject) && v != null) return new AndroidJavaObject(v.GetType(), v);
			return v;
		}

		object Field(string name, object target)
		{
			FieldInfo f = type.GetField(name);
			if (f != null) return f.GetValue(target);
			PropertyInfo p = type.GetProperty(name);
			if (p != null) return p.GetValue(target);
			throw new Exception("java.lang.NoSuchFieldError: " + name);
		}

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, null, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, null, args), typeof(T)); }
		public T GetStatic<T>(string fieldName) { return (T)Wrap(Field(fieldName, null), typeof(T)); }
		public void Call(string methodName, params object[] args) { Invoke(methodName, instance, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, instance, args), typeof(T)); }
		public T Get<T>(string fieldName) { return (T)Wrap(Field(fieldName, instance), typeof(T)); }

		/// <summary>
		/// Does nothing in this stub; in Unity it releases the reference to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Resolve(className), null) { }
	}
}
