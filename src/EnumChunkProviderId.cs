/// <summary>
/// Chunk source identifiers numbered from 1, so the zero default names no member.
/// </summary>
public enum EnumChunkProviderId {
    Disc = 1, 
    GenerateFromDtm, 
    NetworkClient}
