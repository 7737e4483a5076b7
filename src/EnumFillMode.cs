/// <summary>
/// Fill modes, Full at zero by default, or one of two border modes.
/// </summary>
public enum EnumFillMode {
    Full, 
    Border1, 
    Border2}
