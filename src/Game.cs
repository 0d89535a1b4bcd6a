using UnityEngine;

/// <summary>
/// The wait that holds the title's commands and the paddle, timed on Time.realtimeSinceStartup.
/// </summary>
public static class Game {
    public static bool waiting;
    private static float endTime;
    private static bool waitControlled;

    public static void Wait(float seconds) {
        waiting = true;
        endTime = Time.realtimeSinceStartup + seconds;
    }
    public static void Update() {
        if (waiting && Time.realtimeSinceStartup >= endTime) {
            waiting = false;
        }
    }
    public static bool Waiting() {
        return waiting;
    }
    public static void init() {
        waiting = false;
        waitControlled = false;
    }
    /// <summary>
    /// Only the first call after init() waits, so a caller may call it every frame.
    /// </summary>
    public static void WaitControl(float seconds) {
        if (waitControlled == false) {
            waitControlled = true;
            Wait(seconds);
        }
    }
}
