// Stand-in for the engine's MonoBehaviour: the base of game scripts; coroutines. The frame loop (Player) sends its messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value, value != null, out bool found) as IEnumerator;
			if (!found || routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Player.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Player.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(this, c => c == routine); }

		// A copy of a script is a fresh instance (field initialisers run); the serialised fields are copied afterwards.
		internal override Object CloneObject(Dictionary<Object, Object> map)
		{
			var copy = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
			copy.enabled = enabled;
			return copy;
		}
	}
}
