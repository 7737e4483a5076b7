/*
 * Defines direction and disable-condition codes in which -1 means reverse, plus an option for what
 * to do on enable.
 */
using UnityEngine;

namespace AnimationOrTween
{
  public enum Direction
  {
    Reverse = -1,
    Toggle,
    Forward
  }
  public enum DisableCondition
  {
    DisableAfterReverse = -1,
    DoNotDisable,
    DisableAfterForward
  }
  public enum EnableCondition
  {
    DoNothing,
    EnableThenPlay
  }
}
