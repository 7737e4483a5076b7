/// <summary>
/// Two gun aiming styles, HoldInFront being zero and therefore the default value.
/// </summary>
public enum GunAimingType {
    HoldInFront, 
    PressOnBody}
