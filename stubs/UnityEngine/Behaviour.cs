// Stand-in for the engine's Behaviour: a component that can be enabled; a MonoBehaviour gets OnEnable/OnDisable when this changes on an active object.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb) Player.EnabledChanged(mb);
			}
		}
	}
}
