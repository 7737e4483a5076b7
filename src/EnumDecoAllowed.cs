/// <summary>
/// Whether a column can still take a decoration; a placed decoration closes its footprint.
/// </summary>
public enum EnumDecoAllowed
{
    Everything,
    Nothing
}
