/// <summary>
/// Holds lighting for one cell and its six axis neighbours in a seven-slot array indexed by Pos.
/// The first constructor builds one Lighting from sun, block and stability values and puts it in
/// every slot. The second takes each slot's Lighting separately, in the same order as the Pos
/// members.
/// </summary>
public class LightingAround
{
	public LightingAround(byte _sun, byte _block, byte _stabilityMiddle)
	{
		this[LightingAround.Pos.Middle] = new Lighting(_sun, _block, _stabilityMiddle);
		// Each neighbour gets the middle's value, giving a uniform surrounding.
		this[LightingAround.Pos.Xm1] = this[LightingAround.Pos.Middle];
		this[LightingAround.Pos.Xp1] = this[LightingAround.Pos.Middle];
		this[LightingAround.Pos.Zm1] = this[LightingAround.Pos.Middle];
		this[LightingAround.Pos.Zp1] = this[LightingAround.Pos.Middle];
		this[LightingAround.Pos.Ym1] = this[LightingAround.Pos.Middle];
		this[LightingAround.Pos.Yp1] = this[LightingAround.Pos.Middle];
	}
	public LightingAround(Lighting _sunBlockMiddle, Lighting _sunBlockXm1, Lighting _sunBlockXp1, Lighting _sunBlockZm1, Lighting _sunBlockZp1, Lighting _sunBlockYm1, Lighting _sunBlockYp1)
	{
		this[LightingAround.Pos.Middle] = _sunBlockMiddle;
		this[LightingAround.Pos.Xm1] = _sunBlockXm1;
		this[LightingAround.Pos.Xp1] = _sunBlockXp1;
		this[LightingAround.Pos.Zm1] = _sunBlockZm1;
		this[LightingAround.Pos.Zp1] = _sunBlockZp1;
		this[LightingAround.Pos.Ym1] = _sunBlockYm1;
		this[LightingAround.Pos.Yp1] = _sunBlockYp1;
	}
	public Lighting this[LightingAround.Pos _pos]
	{
		get
		{
			// Pos casts to 0..6, matching the array length; any other cast value throws
			// IndexOutOfRangeException.
			return this.lightingPos[(int)_pos];
		}
		set
		{
			this.lightingPos[(int)_pos] = value;
		}
	}
	public enum Pos
	{
		Middle,
		Xm1,
		Xp1,
		Zm1,
		Zp1,
		Ym1,
		Yp1
	}
	private Lighting[] lightingPos = new Lighting[7];
}
