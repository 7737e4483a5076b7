/// <summary>
/// What dealt a hit.
/// </summary>
public enum EnumDamageSourceType
{
	DamageBlock,
	Explosion
}
