/*
 * Shared shrinking death zone. On enable the radius resets to 1350, and each physics step shrinks
 * it by 6 units per second, scaling the position transform's x and z to match. It reaches zero
 * after 225 seconds and then stays there.
 */
using UnityEngine;

public class ShDeathZone : ShEntity {

    [System.NonSerialized]
    public float radius;

	protected void OnEnable () {
        radius = 1350;
	}
	
	protected void FixedUpdate () {
        if (radius > 0) {
            radius = Mathf.Max(radius - Time.deltaTime * 6.0f, 0.0f);
            Vector3 scale = GetPositionT().localScale;
            GetPositionT().localScale = new Vector3(radius, scale.y, radius);
        } else {
            radius = 0.0f;
        }
    }
}
