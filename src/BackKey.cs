using UnityEngine;

/// <summary>
/// The device's back key, which the engine reports as Escape.
/// </summary>
public class BackKey : MonoBehaviour
{
    public bool BackKeyDown()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }
}
