// Stand-in for the engine's NetworkView: RPC calls reach the [RPC] methods of the scripts on the views of the same id within this process.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
		static int lastId;

		public NetworkViewID viewID { get; set; } = new NetworkViewID(System.Threading.Interlocked.Increment(ref lastId));
		public Component observed { get; set; }
		public int group { get; set; }
		public NetworkPlayer owner { get { return Network.player; } }
		public bool isMine { get { return true; } }

		// All: every view of the id here; Others: the other views of the id; Server: every view when this process is the server, else the others.
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool includeSelf = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			Deliver(name, includeSelf, args);
		}
		public void RPC(string name, NetworkPlayer target, params object[] args) { Deliver(name, target == Network.player, args); }

		void Deliver(string name, bool includeSelf, object[] args)
		{
			var info = new NetworkMessageInfo { sender = Network.player, timestamp = Time.realtimeSinceStartup, networkView = this };
			foreach (NetworkView view in (NetworkView[])FindObjectsOfType(typeof(NetworkView)))
			{
				if (view.viewID != viewID || (!includeSelf && view == this)) continue;
				foreach (Component c in view.gameObject.components.ToArray())
					if (c is MonoBehaviour mb) Invoke(mb, name, args, info);
			}
		}

		static void Invoke(MonoBehaviour target, string name, object[] args, NetworkMessageInfo info)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					var call = new List<object>(args ?? new object[0]);
					if (ps.Length == call.Count + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo)) call.Add(info);
					if (ps.Length != call.Count) { Debug.LogError("RPC " + name + " was called with the wrong number of parameters"); return; }
					try { m.Invoke(target, call.ToArray()); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
					return;
				}
		}
	}
}
