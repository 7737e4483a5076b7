/// <summary>
/// Sound play modes: one-shot, looping, or the loop's end and stop states.
/// </summary>
public enum EnumSoundPlayMode {
    OneShot, 
    Loop, 
    LoopEnd, 
    LoopStop}
