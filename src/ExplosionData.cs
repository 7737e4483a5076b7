/// <summary>
/// Blast settings read from a block's or entity class's properties: Explosion.ParticleIndex,
/// Explosion.BlockRadius and Explosion.EntityRadius, 0 when absent.
/// </summary>
public class ExplosionData
{
	public int ParticleIndex;

	public int BlockRadius;

	public int EntityRadius;

	public ExplosionData(DynamicProperties _properties)
	{
		if (_properties.Values.ContainsKey("Explosion.ParticleIndex"))
		{
			int.TryParse(_properties.Values["Explosion.ParticleIndex"], out ParticleIndex);
		}
		if (_properties.Values.ContainsKey("Explosion.BlockRadius"))
		{
			int.TryParse(_properties.Values["Explosion.BlockRadius"], out BlockRadius);
		}
		if (_properties.Values.ContainsKey("Explosion.EntityRadius"))
		{
			int.TryParse(_properties.Values["Explosion.EntityRadius"], out EntityRadius);
		}
	}
}
