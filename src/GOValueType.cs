/// <summary>
/// Value kinds Bool, Int and String, numbered 0 to 2 in that order.
/// </summary>
public enum GOValueType {
    Bool, 
    Int, 
    String}
