/// <summary>
/// Camera shake strengths ordered from None at zero up to Big.
/// </summary>
public enum EnumCameraShake {
    None, 
    Tiny, 
    Small, 
    Big}
