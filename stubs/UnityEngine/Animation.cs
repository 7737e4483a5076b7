// Stand-in for the engine's Animator and ParticleSystem: settings held; particles live for their lifetime after an Emit.
namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		public AnimatorCullingMode cullingMode { get; set; }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1, CullCompletely = 2 }

	public sealed class ParticleSystem : Component
	{
		float aliveUntil = -1f;

		public float startLifetime { get; set; } = 5f;
		public int particleCount { get; private set; }

		public void Emit(int count)
		{
			particleCount += count;
			aliveUntil = Time.time + startLifetime;
		}
		public bool IsAlive() { return Time.time < aliveUntil; }
		public bool IsAlive(bool withChildren) { return IsAlive(); }
	}
}
