using UnityEngine;

/// <summary>
/// A ring of pooled blood splat decals, made hidden; each Execute reuses the oldest one.
/// </summary>
public class SplatBuffer : MonoBehaviour {
    private GameObject[] splats;
    private int next;

    public void Initialize(GameObject prefab, int count) {
        splats = new GameObject[count];
        for (int i = 0; i < count; i++) {
            splats[i] = Instantiate(prefab);
            splats[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows a splat at the hit point, lying on the surface.
    /// </summary>
    public void Execute(RaycastHit hit) {
        GameObject splat = splats[next];
        next = (next + 1) % splats.Length;
        splat.transform.position = hit.point;
        splat.transform.rotation = Quaternion.LookRotation(hit.normal);
        splat.SetActive(true);
    }
}
