using UnityEngine;

/// <summary>
/// Writes each entry with its index through Debug.Log.
/// </summary>
public static class Log {
    public static void Str(string[] values) {
        Write(values);
    }
    public static void Int(int[] values) {
        Write(values);
    }
    private static void Write<T>(T[] values) {
        for (int i = 0; i < values.Length; i++) {
            Debug.Log(i + ":" + values[i]);
        }
    }
}
