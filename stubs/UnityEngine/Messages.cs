// Stand-in for the engine's message dispatch: finds a script's method by name through reflection (non-public too, walking base classes) and calls it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

		// The methods of that name with at most one parameter, most derived class first.
		internal static MethodInfo[] Find(Type type, string name)
		{
			return cache.GetOrAdd((type, name), key =>
			{
				var found = new List<MethodInfo>();
				for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(Declared))
						if (m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) found.Add(m);
				return found.ToArray();
			});
		}

		internal static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

		internal static object Call(MonoBehaviour target, string name, object arg, bool hasArg, out bool found)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			found = methods.Length > 0;
			if (!found) return null;
			MethodInfo pick = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasArg && ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
				if (!hasArg && ps.Length == 0) { pick = m; break; }
			}
			if (pick == null) pick = Array.Find(methods, m => m.GetParameters().Length == 0) ?? methods[0];
			object[] args = null;
			ParameterInfo[] pars = pick.GetParameters();
			if (pars.Length == 1)
			{
				Type pt = pars[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument is a " + arg.GetType().Name);
					return null;
				}
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return pick.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// Calls the message on the script; a coroutine it returns is started. True when the script has the method.
		internal static bool Send(MonoBehaviour target, string name, object arg = null, bool hasArg = false)
		{
			object result = Call(target, name, arg, hasArg, out bool found);
			if (result is IEnumerator routine && target && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
			return found;
		}

		internal static bool SendToObject(GameObject g, string name, object value)
		{
			if (!g.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Send(mb, name, value, value != null);
			return any;
		}

		// Copies the serialised fields of a script into its copy, pointing references at the copies in the map.
		internal static void CopyFields(MonoBehaviour from, MonoBehaviour to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(from);
					if (v is Object o) f.SetValue(to, map.TryGetValue(o, out Object c) ? c : o);
					else if (v is Array a) f.SetValue(to, CopyArray(a, map));
					else if (v is IList list && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						var copy = (IList)Activator.CreateInstance(ft);
						foreach (object item in list) copy.Add(item is Object io && map.TryGetValue(io, out Object ic) ? ic : item);
						f.SetValue(to, copy);
					}
					else if (ft.IsValueType || ft == typeof(string) || (ft.IsSerializable && !typeof(IDictionary).IsAssignableFrom(ft))) f.SetValue(to, v);
				}
		}

		static Array CopyArray(Array a, Dictionary<Object, Object> map)
		{
			var copy = (Array)a.Clone();
			for (int i = 0; i < copy.Length; i++)
				if (copy.GetValue(i) is Object o && map.TryGetValue(o, out Object c)) copy.SetValue(c, i);
			return copy;
		}
	}
}
