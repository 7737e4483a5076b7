using UnityEngine;

/// <summary>
/// Fades the panel it sits on out: its alpha goes from 1 to 0 over fadeTime
/// seconds, a step each frame.
/// </summary>
public class NGuiPanelFade : MonoBehaviour
{
    public float fadeTime = 0.5f;

    private float direction;

    private UIPanel panel
    {
        get { return base.GetComponent<UIPanel>(); }
    }

    public void StartFadeOut()
    {
        this.panel.alpha = 1f;
        this.direction = -1f;
    }

    protected void Update()
    {
        if (this.direction == 0f)
            return;
        this.panel.alpha = Mathf.Clamp01(this.panel.alpha + this.direction * Time.deltaTime / this.fadeTime);
        if (this.panel.alpha == 0f || this.panel.alpha == 1f)
            this.direction = 0f;
    }
}
