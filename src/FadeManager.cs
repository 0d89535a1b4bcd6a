using UnityEngine;

/// <summary>
/// The screen fade, kept as a level from 0 (clear) to 1 (black) over Time.realtimeSinceStartup.
/// </summary>
public static class FadeManager {
    public static bool isToTitle;
    private static float startTime;
    private static float outTime;
    private static float inTime;

    /// <summary>To black in the first half of the seconds, back in the second.</summary>
    public static void FadeOuttoIn(float seconds) {
        Begin(seconds / 2, seconds / 2);
    }
    /// <summary>From black back to clear in one second.</summary>
    public static void FadeIn() {
        Begin(0, 1);
    }
    public static void FadeReset() {
        Begin(0, 0);
    }
    public static float Level() {
        float t = Time.realtimeSinceStartup - startTime;
        if (t < outTime) {
            return t / outTime;
        }
        if (t < outTime + inTime) {
            return 1 - (t - outTime) / inTime;
        }
        return 0;
    }
    private static void Begin(float toBlack, float toClear) {
        startTime = Time.realtimeSinceStartup;
        outTime = toBlack;
        inTime = toClear;
    }
}
