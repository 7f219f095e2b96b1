// Stand-in for third-party assets: CnControls (on-screen input), a UI transitions asset (TransitionalObject, TransitionGroup) and the Appodeal ad wrapper.
using UnityEngine;

namespace CnControls
{
    // With no on-screen control touched, the asset reads UnityEngine.Input.
    public static class CnInputManager
    {
        public static bool GetButton(string buttonName) => Input.GetButton(buttonName);
        public static bool GetButtonDown(string buttonName) => Input.GetButtonDown(buttonName);
        public static bool GetButtonUp(string buttonName) => Input.GetButtonUp(buttonName);
        public static float GetAxis(string axisName) => Input.GetAxis(axisName);
        public static float GetAxisRaw(string axisName) => Input.GetAxisRaw(axisName);
    }
}

// Showing activates the object, fading out deactivates it; no animation. shown is stand-in only.
public class TransitionalObject : MonoBehaviour
{
    bool? m_shown;
    public bool shown => m_shown ?? gameObject.activeSelf;
    public void TriggerTransition() { gameObject.SetActive(true); m_shown = true; }
    public void TriggerFadeOut() { gameObject.SetActive(false); m_shown = false; }
    public void JumpToStart() { gameObject.SetActive(false); m_shown = false; }
    public void Stop() { }
    public void TriggerTransitionIfIdle() { if (!shown) TriggerTransition(); }
    public void TriggerFadeOutIfActive() { if (shown) TriggerFadeOut(); }
}

public class TransitionGroup : MonoBehaviour
{
    bool? m_shown;
    public bool shown => m_shown ?? gameObject.activeSelf;
    public void TriggerGroupTransition() { gameObject.SetActive(true); m_shown = true; }
    public void TriggerGroupFadeOut() { gameObject.SetActive(false); m_shown = false; }
}

// Ad requests are logged and counted; no ad is shown.
public class AppodealControlAdvertise : MonoBehaviour
{
    public int interstitialCount, bannerCount;
    public void AppodShowINTERSTITIAL() { interstitialCount++; Debug.Log("Appodeal: interstitial requested"); }
    public void AppodShowBanner() { bannerCount++; Debug.Log("Appodeal: banner requested"); }
}
