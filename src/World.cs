/*
 * Runs a day and night cycle on a static clock shared by every caller. Awake gathers the exterior
 * lamps and traffic flares, records the sky's starting rotation and the fog range, sets the clock
 * to midday, and starts AdvanceTime. Each fixed step, AdvanceTime advances the clock modulo a
 * 1440-second day. On non-server instances it also rotates the sky, wraps the cloud and ocean
 * tiles around the camera, and takes fog, background and cloud colours from the sky texture. It
 * then ripples the water mesh and recolours the traffic lights. ClUpdateTime overwrites the clock
 * from a network update, and GetIntersectionColor derives light phases from that same clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class World : MonoBehaviour {
	[SerializeField] private float waterDepth;
	[SerializeField] private Mesh waterTile;
	[SerializeField] private float timeScale;
	[SerializeField] private float heightScale;
	private Vector3[] vertices;
	[SerializeField] private Vector3 cloudOffset;
	[SerializeField] private GameMan gameMan;
	[SerializeField] private Transform skyT;
	public Transform worldT;
	[SerializeField] private Transform cloudsT;
	[SerializeField] private Transform oceanT;
	[SerializeField] private Material cloudsMaterial;
	[SerializeField] private ParticleSystem starParticles;
	[SerializeField] private Light mainLight;
	private List<Light> lonIntersections = new List<Light>();
	private List<Light> latIntersections = new List<Light>();
	private List<Light> exteriorLights = new List<Light>();
	private float range;
	private float span;
	private const float day = 1440;
	[SerializeField] private float[] offsetsRYG;
	[SerializeField] private Color[] colorsRYG;
	private const int cycleTime = 15;
	[NonSerialized] public bool dayTime;
	private Vector3 rotateAround;
	private Quaternion reference;
	/// <summary>
	/// Seconds into the current day, from 0 up to but not including 1440; it is static, so every
	/// instance shares it.
	/// </summary>
	public static float time;
	[SerializeField] private Material skyMat;

	public void DestroyExtras() {
		Destroy(worldT.gameObject);
		Destroy(cloudsT.gameObject);
		Destroy(oceanT.gameObject);
	}

	/// <summary>
	/// Converts the measured network delay from milliseconds to seconds and adds it to the sent
	/// time, so 700 plus 120 ms gives 700.12. The result is not wrapped here; the next AdvanceTime
	/// step wraps it modulo day.
	/// </summary>
	public void ClUpdateTime(float timescale, float t, int timestamp) {
		gameMan.SetTimescale(timescale);
		byte error;
		float delay = 0.001f*NetworkTransport
				.GetRemoteDelayTimeMS(gameMan.clNetMan.host, 1, timestamp, out error);
		time = t + delay;
	}

	private void Awake () {
		// Only children of the first space that carry no MonoBehaviour count as exterior, and
		// their lights switch with day and night.
		foreach(Transform child in gameMan.spaces[0]) {
			if(!child.GetComponent<MonoBehaviour>()) {
				foreach(Light light in child.GetComponentsInChildren<Light>()) exteriorLights.Add(light);
			}
		}
		Intersection[] intersections = FindObjectsOfType<Intersection>();
		foreach (Intersection i in intersections) {
			lonIntersections.AddRange(i.lonFlares);
			latIntersections.AddRange(i.latFlares);
		}
		// The starting rotation and axis are captured once, so each sky rotation is absolute
		// rather than cumulative.
		reference = skyT.localRotation;
		rotateAround = skyT.up;
		range = RenderSettings.fogEndDistance;
		// Clouds and ocean tiles wrap inside a square whose side is twice the fog end distance.
		span = 2*range;
		// The clock starts at midday with dayTime true, so SetLights begins in a state consistent
		// with the clock.
		time = day/2;
		dayTime = true;
		SetLights();
		// Mesh.vertices returns a copy, so the heights edited in AdvanceTime only take effect when
		// the array is assigned back.
		this.vertices = this.waterTile.vertices;
		StartCoroutine(AdvanceTime());
	}

	private void SetLights() {
		if(dayTime) {
			foreach(Light light in exteriorLights) light.enabled = false;
			mainLight.enabled = true;
			starParticles.Stop();
		} else {
			foreach(Light light in exteriorLights) light.enabled = true;
			mainLight.enabled = false;
			starParticles.Play();
		}
	}

	/// <summary>
	/// Wraps a tile into the square from origin to origin plus span. The double modulo keeps
	/// negatives inside: with span 200, an offset of -30 becomes (-30 + 200) % 200 = 170.
	/// </summary>
	private void SetInRange(Transform child, Vector3 origin) {
		Vector3 diff = new Vector3(child.localPosition.x-origin.x, 0, child.localPosition.z-origin.z);
		child.localPosition = new Vector3(
			origin.x + ((diff.x % span)+span) % span,
			0,
			origin.z + ((diff.z % span)+span) % span
		);
	}

	private IEnumerator AdvanceTime() {
		while(true) {
			time = (time+Time.deltaTime) % day;
			if(!gameMan.isServer) {
				float t = time/day;
				// Slow Perlin noise, r, drives the fog start, the cloud scale and the sky texture
				// row together. For fog, r = 0 gives a start at 0.9 of the end distance, and r = 1
				// gives 0.
				float r = Mathf.PerlinNoise(0, 0.02f * Time.time);
				RenderSettings.fogStartDistance = (0.9f - r * 0.9f) * RenderSettings.fogEndDistance;
				worldT.position = gameMan.mainCamera.worldCameraT.position;
				// Corner of a square of side span that is centred on the camera.
				Vector3 origin = new Vector3(
					gameMan.mainCamera.worldCameraT.position.x-range,
					0,
					gameMan.mainCamera.worldCameraT.position.z-range
				);
				float scale = 0.5f+r*3;
				foreach(Transform child in cloudsT) {
					child.localScale = new Vector3(scale, 1, scale);
					child.Translate(cloudOffset);
					SetInRange(child, origin);
				}
				foreach(Transform child in oceanT) SetInRange(child, origin);
				skyT.localRotation = Quaternion.AngleAxis(t*360, rotateAround) * reference;
				// Day covers t in [0.25, 0.75), which is time 360 to 1080; the lights switch only
				// when that changes.
				if(((t < 0.75f) && (t >= 0.25f)) != dayTime) {
					dayTime = !dayTime;
					SetLights();
				}
				// Intensity is 1 at noon, 0.25 at t = 0.25, and falls below zero toward midnight.
				mainLight.intensity = 1-Mathf.Abs(0.5f-t)*3;
				// The column follows the time of day. Sky and fog colours come from the lower half
				// of the texture and cloud colour from the upper half. The texture must be a
				// Texture2D.
				int i = (int)(t*skyMat.mainTexture.width);
				int j = (int)(r*(skyMat.mainTexture.height/2));
				Color color = ((Texture2D)skyMat.mainTexture).GetPixel(i, j);
				gameMan.mainCamera.worldCamera.backgroundColor = color;
				RenderSettings.fogColor = color;
				cloudsMaterial.color = ((Texture2D)skyMat.mainTexture).GetPixel(i, j+skyMat.mainTexture.height/2);
				// Each height uses the absolute x and z, so the ripple is mirrored across both
				// axes.
				for(int c = 0; c < vertices.Length; ++c) {
					float dx = Mathf.Abs(vertices[c].x);
					float dz = Mathf.Abs(vertices[c].z);
					vertices[c].y = heightScale*Mathf.PerlinNoise((Time.time+dx)*timeScale, (Time.time+dz)*timeScale)-waterDepth;
				}
				this.waterTile.vertices = vertices;
				UpdateLights();
			}
			yield return new WaitForFixedUpdate();
		}
	}

	public int GetIntersectionColor(Direction direction) {
		// Works on the whole second within a 15-second cycle. Longitude is green for 0 to 5,
		// yellow at 6 and red for 7 to 14; latitude is red for 0 to 6, green for 7 to 13 and
		// yellow at 14. For example, time 366.4 gives 6, so longitude is yellow and latitude red.
		int leftover = (int)(time%cycleTime);
		if(direction == Direction.Longitude) {
			if(leftover == 6) return LightColor.Yellow;
			else if(leftover < 7) return LightColor.Green;
			return LightColor.Red;
		}
		if(leftover == 14) return LightColor.Yellow;
		else if(leftover >= 7) return LightColor.Green;
		return LightColor.Red;
	}

	/// <summary>
	/// Checks only the first flare of each list, so both lists must be non-empty; all flares are
	/// recoloured only when that colour differs.
	/// </summary>
	public void UpdateLights() {
		int i = GetIntersectionColor(Direction.Longitude);
		Color color = colorsRYG[i];
		if(lonIntersections[0].color != color) {
			foreach(Light flare in lonIntersections) ChangeColor(flare, color, offsetsRYG[i]);
		}
		i = GetIntersectionColor(Direction.Latitude);
		color = colorsRYG[i];
		if(latIntersections[0].color != color) {
			foreach(Light flare in latIntersections) ChangeColor(flare, color, offsetsRYG[i]);
		}
	}

	/// <summary>
	/// Also moves the flare vertically to that colour's offset, keeping z and setting x to zero.
	/// </summary>
	private void ChangeColor(Light flare, Color newColor, float offset) {
		flare.color = newColor;
		Transform t = flare.transform;
		t.localPosition = new Vector3(0, offset, t.localPosition.z);
	}
}
