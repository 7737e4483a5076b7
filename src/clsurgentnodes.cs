/*
 * Serializable Unity holder for transform arrays grouped by spine, head, both arms and both legs.
 */
using System;
using UnityEngine;

[Serializable]
public class clsurgentnodes {
    public Transform[] vargamspine;
    public Transform[] vargamhead;
    public Transform[] vargamarmleft;
    public Transform[] vargamarmright;
    public Transform[] vargamlegleft;
    public Transform[] vargamlegright;
}
