using UnityEngine;

/// <summary>
/// The camera components one effect turns on while it runs.
/// </summary>
[System.Serializable]
public class CameraEffects {
    public Behaviour[] behaviors;
}
