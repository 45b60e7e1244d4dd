using UnityEngine;

/// <summary>
/// A ring of pooled bullet trails; each Execute reuses the oldest one.
/// </summary>
public class TrailBuffer : MonoBehaviour {
    private Transform[] trails;
    private int next;

    public void Initialize(GameObject prefab, int count) {
        trails = new Transform[count];
        for (int i = 0; i < count; i++) {
            trails[i] = Instantiate(prefab).transform;
        }
    }

    /// <summary>
    /// The trail is one unit long along its forward axis, so it is set at the start, turned to the
    /// end and stretched to the distance between them.
    /// </summary>
    public void Execute(Vector3 start, Vector3 end) {
        Transform trail = trails[next];
        next = (next + 1) % trails.Length;
        Vector3 direction = end - start;
        trail.position = start;
        trail.rotation = Quaternion.LookRotation(direction);
        trail.localScale = new Vector3(1, 1, direction.magnitude);
    }
}
