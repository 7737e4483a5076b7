/// <summary>
/// Input kinds where Radiolist equals Dropdown, so the two compare as identical.
/// </summary>
public enum GOInputType {
    Dropdown, 
    Textbox,
    Radiolist = Dropdown}
