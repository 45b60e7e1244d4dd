using UnityEngine;

/// <summary>
/// A ring of pooled particle effects; each Execute reuses the oldest one.
/// </summary>
public class ParticleBuffer : MonoBehaviour {
    private ParticleSystem[] particles;
    private int next;

    public void Initialize(GameObject prefab, int count) {
        particles = new ParticleSystem[count];
        for (int i = 0; i < count; i++) {
            particles[i] = Instantiate(prefab).GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Plays at the hit point, facing out of the surface.
    /// </summary>
    public void Execute(RaycastHit hit) {
        ParticleSystem particle = particles[next];
        next = (next + 1) % particles.Length;
        particle.transform.position = hit.point;
        particle.transform.rotation = Quaternion.LookRotation(hit.normal);
        particle.Play();
    }
}
