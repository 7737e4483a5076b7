/*
 * Shows a splash window and then loads "SceneIntro". A key press, or more than 4 seconds since the
 * level loaded, starts the window's fade-out, and the scene loads 0.5 seconds later. A
 * dedicated-server start requests the scene already in Awake.
 */
using UnityEngine;

// SplashScreenScript
public class SplashScreenScript : MonoBehaviour
{
    public Transform wdwSplashScreen;
    float fltNextLoadTimer;
    bool isFadingOut;

    protected void Awake()
    {
        if (WorldUtils.CheckIfStartedAsDedicatedServer())
        {
            Application.LoadLevel("SceneIntro");
        }
    }

    protected void OnEnable()
    {
        wdwSplashScreen.gameObject.SetActive(true);
    }

    protected void Update()
    {
        if (!isFadingOut && (Input.anyKey || Time.timeSinceLevelLoad > 4.0f))
        {
            wdwSplashScreen.GetComponent<NGuiPanelFade>().StartFadeOut();
            fltNextLoadTimer = 0.5f;
            isFadingOut = true;
        }

        if (isFadingOut)
        {
            fltNextLoadTimer -= Time.deltaTime;
            if (fltNextLoadTimer <= 0.0f)
            {
                Application.LoadLevel("SceneIntro");
            }
        }
    }
}
