// Stand-in for NGUI's NGUITools: child creation from a prefab, activity test, parent search, UI sound.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;
	static AudioSource mSource;

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Plays the clip once on an audio source beside the scene's listener (or on a new UI sound object).
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		if (!mSource)
		{
			AudioListener listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			GameObject host = listener ? listener.gameObject : new GameObject("_UISound");
			mSource = host.GetComponent<AudioSource>();
			if (!mSource) mSource = host.AddComponent<AudioSource>();
		}
		mSource.pitch = pitch;
		mSource.PlayOneShot(clip, volume);
		return mSource;
	}
}
