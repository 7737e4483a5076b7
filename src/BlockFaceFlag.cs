using System;

/// <summary>
/// One bit per BlockFace: bit n is face n, so Top 1, Bottom 2, North 4, West 8, South 16, East 32.
/// </summary>
[Flags]
public enum BlockFaceFlag
{
	None = 0,
	Top = 1,
	Bottom = 2,
	North = 4,
	West = 8,
	South = 16,
	East = 32,
	All = 63
}
