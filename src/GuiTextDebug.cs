using UnityEngine;

/// <summary>
/// The game's debug line; it goes to the log.
/// </summary>
public static class GuiTextDebug
{
    public static void Log(string text)
    {
        Debug.Log(text);
    }
}
