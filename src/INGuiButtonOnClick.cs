/*
 * Receives NGUI button clicks together with a Transform passed by the click.
 */
using UnityEngine;

public interface INGuiButtonOnClick {
    void NGuiButtonOnClick(Transform _t);
}
