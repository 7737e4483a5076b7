using UnityEngine;

/// <summary>
/// The colours of the sky, fog, sunlight and sun over a day, each a spectrum of colours at hours
/// of the day that is read at a day fraction ((world time % 24000) / 24000, where 0 is 8 o'clock,
/// as WorldUtils counts hours). The alpha is a weight: fog density for the fog, the light's
/// intensity for the sunlight, how much the sun shows for the sun. Humid air where the player
/// stands thickens the fog and fades in the second cloud layer.
/// </summary>
public class WorldColorSpectrums
{
	private static readonly float[] hours = { 0f, 5f, 6.5f, 8f, 18f, 19.5f, 21f, 24f };

	private static readonly Color[] skyColors =
	{
		new Color(0.02f, 0.03f, 0.08f, 1f), new Color(0.05f, 0.06f, 0.15f, 1f), new Color(0.85f, 0.55f, 0.4f, 1f), new Color(0.45f, 0.65f, 0.95f, 1f),
		new Color(0.45f, 0.65f, 0.95f, 1f), new Color(0.9f, 0.5f, 0.3f, 1f), new Color(0.05f, 0.06f, 0.15f, 1f), new Color(0.02f, 0.03f, 0.08f, 1f)
	};

	private static readonly Color[] fogColors =
	{
		new Color(0.05f, 0.05f, 0.1f, 0.6f), new Color(0.1f, 0.1f, 0.15f, 0.7f), new Color(0.8f, 0.7f, 0.65f, 0.8f), new Color(0.7f, 0.8f, 0.9f, 0.1f),
		new Color(0.7f, 0.8f, 0.9f, 0.1f), new Color(0.85f, 0.6f, 0.45f, 0.3f), new Color(0.1f, 0.1f, 0.15f, 0.5f), new Color(0.05f, 0.05f, 0.1f, 0.6f)
	};

	private static readonly Color[] sunlightColors =
	{
		new Color(0.4f, 0.45f, 0.7f, 0.25f), new Color(0.4f, 0.45f, 0.7f, 0.25f), new Color(1f, 0.7f, 0.5f, 0.6f), new Color(1f, 0.97f, 0.9f, 1f),
		new Color(1f, 0.97f, 0.9f, 1f), new Color(1f, 0.6f, 0.4f, 0.6f), new Color(0.4f, 0.45f, 0.7f, 0.25f), new Color(0.4f, 0.45f, 0.7f, 0.25f)
	};

	private static readonly Color[] sunColors =
	{
		new Color(1f, 0.5f, 0.3f, 0f), new Color(1f, 0.5f, 0.3f, 0f), new Color(1f, 0.6f, 0.35f, 0.8f), new Color(1f, 1f, 0.9f, 1f),
		new Color(1f, 1f, 0.9f, 1f), new Color(1f, 0.55f, 0.3f, 0.8f), new Color(1f, 0.5f, 0.3f, 0f), new Color(1f, 0.5f, 0.3f, 0f)
	};

	private World world;
	private IBiomeProvider biomeProvider;
	private Texture[] clouds = new Texture[2];
	private float humidity;

	public WorldColorSpectrums(World _world, IBiomeProvider _biomeProvider)
	{
		world = _world;
		biomeProvider = _biomeProvider;
		for (int i = 0; i < clouds.Length; i++)
			clouds[i] = (Resources.Load("Textures/Environment/Clouds" + (i + 1)) as Texture) ?? new Texture2D(1, 1);
	}

	/// <summary>
	/// Moves the humidity a twentieth of the way toward the humidity where the player stands.
	/// </summary>
	public void Update(EntityPlayer _player)
	{
		if (biomeProvider == null)
			return;
		Vector3i pos = World.WorldToBlockPos(_player.GetPosition());
		humidity += (Mathf.Clamp01(biomeProvider.GetHumidityAt(pos.x, pos.z)) - humidity) * 0.05f;
	}

	public Color GetSkyColor(float _dayFraction)
	{
		return at(skyColors, _dayFraction);
	}

	public Color GetFogColor(float _dayFraction)
	{
		Color c = at(fogColors, _dayFraction);
		c.a = Mathf.Clamp01(c.a + humidity * 0.3f);
		return c;
	}

	public Color GetSunlightColor(float _dayFraction)
	{
		return at(sunlightColors, _dayFraction);
	}

	public Color GetSunColor(float _dayFraction)
	{
		return at(sunColors, _dayFraction);
	}

	public Texture GetClouds(int _idx)
	{
		return clouds[_idx];
	}

	public float GetCloudsFadeIntensity()
	{
		return humidity;
	}

	private static Color at(Color[] _spectrum, float _dayFraction)
	{
		float hour = ((_dayFraction * 24f + 8f) % 24f + 24f) % 24f;
		int i = 1;
		while (i < hours.Length - 1 && hours[i] <= hour)
			i++;
		return Color.Lerp(_spectrum[i - 1], _spectrum[i], (hour - hours[i - 1]) / (hours[i] - hours[i - 1]));
	}
}
