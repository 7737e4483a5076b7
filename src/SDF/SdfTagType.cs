/*
 * SDF tag type codes, where Unknown is -1 and End is 0.
 */
using System;
using UnityEngine;

namespace SDF{
  public enum SdfTagType : int
  {
    Unknown = -1,
    End,
    Int,
    String,
    Bool,
    ByteArray,
    Compound,
    Float,
    Binary
  }
}
