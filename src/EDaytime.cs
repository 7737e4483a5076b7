/// <summary>
/// Time-of-day choice with Any at zero as default, then Day and Night.
/// </summary>
public enum EDaytime {
    Any, 
    Day, 
    Night}
