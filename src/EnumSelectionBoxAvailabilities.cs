/// <summary>
/// Selection box options valued 1 and 2, so zero names no member.
/// </summary>
public enum EnumSelectionBoxAvailabilities {
    CanSetInvisible = 1, 
    CanShowProperties = 2}
