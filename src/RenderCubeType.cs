/// <summary>
/// Cube rendering kinds: six single faces, three full-block variants, then None.
/// </summary>
public enum RenderCubeType
{
  FaceN,
  FaceS,
  FaceE,
  FaceW,
  FaceTop,
  FaceBottom,
  FullBlockBothSides,
  FullBlockOuterSides,
  FullBlockInnerSides,
  None
}
