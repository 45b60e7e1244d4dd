/*
 * Drives the world camera through its phases. Before the game, Awake starts two coroutines that
 * share cameraIndex and stopTime: one steps through the cameraLocations children every sweepTime
 * seconds, and the other moves the camera between each location's first and second child.
 * InitializeGame stops that sweep, removes menu-only components, widens the pitch limit and
 * records the field of view. SetToPlayer must be called before anything that reads player. In play
 * the camera either sits on the player or floats free under key control, and StartCameraEffects
 * runs a random drift until the player's current effect ends.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class MainCamera: MonoBehaviour {
    public Transform worldCameraT;
    public Transform firstPersonT;
    public Camera worldCamera;
    public Camera firstPersonCamera;
    public Behaviour fogComponent;
    public Behaviour occlusionComponent;
    public Behaviour bloomComponent;
    public Behaviour sunShaftsComponent;
    public string fogKey;
    public string occlusionKey;
    public string bloomKey;
    public string sunShaftsKey;
    [SerializeField] private CameraEffects[] effects;
    [SerializeField] private Component[] mainMenuComponents;
    [SerializeField] private Transform cameraLocations;
    [SerializeField] private float sweepTime;
    private int cameraIndex = 0; 
    private ShPlayer player;
    private Vector2 goalRotation = Vector2.zero;
    [NonSerialized] public float defaultFOV;
    /// <summary>
    /// Pitch limit in degrees for looking down; Orient clamps localEulerAngles.x to this value.
    /// </summary>
    private const float range = 89;
    private float stopTime;
    /// <summary>
    /// Bound for looking up, in the 180 to 360 range of Euler angles. It stays 0 until
    /// InitializeGame, so upward pitch is unclamped before then.
    /// </summary>
    private float upperRange;
    [NonSerialized] public bool onPlayer;
    string screenshotFolder;
    int screenshotCounter;

    public void ResetGraphics() {
        if (PlayerPrefs.HasKey(fogKey)) {
            // A stored nonzero int enables the effect. With no stored key, fog and occlusion
            // default to on and bloom and sun shafts to off.
            fogComponent.enabled = Convert.ToBoolean(PlayerPrefs.GetInt(fogKey));
        } else {
            fogComponent.enabled = true;
        }
        
        if (PlayerPrefs.HasKey(occlusionKey)) {
            occlusionComponent.enabled = Convert.ToBoolean(PlayerPrefs.GetInt(occlusionKey));
        } else {
            occlusionComponent.enabled = true;
        }
        
        if (PlayerPrefs.HasKey(bloomKey)) {
            bloomComponent.enabled = Convert.ToBoolean(PlayerPrefs.GetInt(bloomKey));
        } else {
            bloomComponent.enabled = false;
        }
        
        if (PlayerPrefs.HasKey(sunShaftsKey)) {
            sunShaftsComponent.enabled = Convert.ToBoolean(PlayerPrefs.GetInt(sunShaftsKey));
        } else {
            sunShaftsComponent.enabled = false;
        }
    }

    public IEnumerator Screenshot() {
        if (screenshotFolder == null) {
            // On the first call only, the folder is created if needed and numbering starts at its
            // current file count, so with 3 files the next shot is 3.png.
            screenshotFolder = Application.dataPath;
            screenshotFolder += "/Screenshots";

            Directory.CreateDirectory(screenshotFolder);
            
            screenshotCounter = Directory.GetFiles(screenshotFolder).Length;
        }
        
        string filename = String.Format(screenshotFolder + "/" + screenshotCounter + ".png");
        
        //Prepare graphics
        fogComponent.enabled = false;
        occlusionComponent.enabled = true;
        bloomComponent.enabled = true;
        sunShaftsComponent.enabled = true;
        // Forward rendering with MSAA and 8x antialiasing is used only for the capture.
        worldCamera.renderingPath = RenderingPath.Forward;
        worldCamera.allowMSAA = true;
        firstPersonCamera.allowMSAA = true;
        QualitySettings.antiAliasing = 8;
        
        //The actual screenshot
        yield return null;
        // One frame passes so the changed settings are rendered before the capture, and another
        // passes before they are restored.
        Application.CaptureScreenshot(filename);
        yield return null;
        
        //Back to normal graphics
        QualitySettings.antiAliasing = 0;
        firstPersonCamera.allowMSAA = false;
        worldCamera.allowMSAA = false;
        worldCamera.renderingPath = RenderingPath.DeferredShading;

        // Effects return to the saved preferences, not to whatever state they had before the shot.
        ResetGraphics();
        
        //Next time we take a screenshot we don't overwrite the last
        screenshotCounter++;
    }
    

    /// <summary>
    /// dx changes pitch and dy changes yaw; roll is always reset to 0.
    /// </summary>
    public void Orient(float dx, float dy) {
        Vector3 rotation = player.GetRotationT().localEulerAngles;
        rotation.x += dx;
        rotation.y += dy;
        rotation.z = 0;
        //Clamp things
        if (rotation.x > range && rotation.x < 180) {
            rotation.x = range;
        } else if (rotation.x < upperRange && rotation.x > 180) {
            rotation.x = upperRange;
        }
        //Actually rotate things
        player.GetRotationT().localEulerAngles = rotation;
    }

    public void GetMouseInput() {
        if (!player.clPlayer.UI.lockedCursor) {
            return;
        }
        // Sensitivity shrinks with zoom: at 30 degrees against a default of 60, the same mouse
        // motion turns half as far.
        float scale = worldCamera.fieldOfView / defaultFOV;
        Orient(-Input.GetAxis("Mouse Y") * player.gameMan.sensitivity * scale, Input.GetAxis("Mouse X") * player.gameMan.sensitivity*scale);
    }

    public void GetCameraInputs() {
        // Movement speed scales with the distance to the head, so from 10 units away the camera
        // moves 10 units per second.
        float delta = Time.deltaTime*Vector3.Distance(worldCameraT.position, player.clPlayer.headBone.position);
        
        //Move inputs
        if (player.gameMan.GetKeyDown(Key.CameraUp)) {
            worldCameraT.Translate(0, delta, 0, Space.Self);
        }
        if (player.gameMan.GetKeyDown(Key.CameraDown)) {
            worldCameraT.Translate(0, -delta, 0, Space.Self);
        }
        if (player.gameMan.GetKeyDown(Key.CameraLeft)) {
            worldCameraT.Translate(-delta, 0, 0, Space.Self);
        }
        if (player.gameMan.GetKeyDown(Key.CameraRight)) {
            worldCameraT.Translate(delta, 0, 0, Space.Self);
        }
        if (player.gameMan.GetKeyDown(Key.CameraIn)) {
            worldCameraT.Translate(0, 0, delta, Space.Self);
        }
        if (player.gameMan.GetKeyDown(Key.CameraOut)) {
            worldCameraT.Translate(0, 0, -delta, Space.Self);
        }
        //Zoom inputs
        if (player.gameMan.GetKeyDown(Key.CameraZoomIn)) {
            // Zoom changes the field of view by a fraction of its current value each frame, so
            // each step is proportional to the current value rather than fixed.
            worldCamera.fieldOfView -= Time.deltaTime * worldCamera.fieldOfView;
        }
        if (player.gameMan.GetKeyDown(Key.CameraZoomOut)) {
            worldCamera.fieldOfView += Time.deltaTime * worldCamera.fieldOfView;
        }
    }

    public void HandleCamera() {
        if (!onPlayer) {
            GetCameraInputs();
            // While the camera is free, each frame covers Time.deltaTime*6 of the remaining turn
            // toward the player's head.
            worldCameraT.rotation = Quaternion.Slerp(worldCameraT.rotation, Quaternion.LookRotation(player.clPlayer.headBone.position-worldCameraT.position), Time.deltaTime*6f);
        }
    }

    public void DestroyExtras() {
        Destroy(cameraLocations.gameObject);
    }

    //Starts the network game w/ the camera
    public void InitializeGame() {
        worldCameraT.parent = null;
        //Stop sweep
        StopAllCoroutines();
        //Destroy main menu components
        foreach (Component component in mainMenuComponents) {
            Destroy(component);
        }
        //Destroy camera hints
        DestroyExtras();
        //Allow looking straight down
        upperRange = 271;
        //Remember fov
        defaultFOV = worldCamera.fieldOfView;
    }

    public void SetToPlayer(ShPlayer player) {
        this.player = player;
    }
    
    public void SetCamera(bool onPlayer) {
        //Snap the camera somewhere, or back to the player
        if (onPlayer) {
            worldCameraT.SetParent(player.originT, false);
            worldCameraT.localPosition = Vector3.zero;
            worldCameraT.localRotation = Quaternion.identity;
            worldCamera.fieldOfView = defaultFOV;
        } else {
            // CancelZoom runs before onPlayer is updated below, so it acts only when the camera
            // was on the player until now.
            CancelZoom();
            worldCameraT.SetParent(null);
            // The free camera starts ahead of the player, at its origin plus one second of current
            // velocity, 4 units forward and 2 units up.
            worldCameraT.position = player.GetOrigin()+player.ActiveMovable().positionRB.velocity+player.GetPositionT().forward*4+player.GetPositionT().up*2;
        }

        this.onPlayer = onPlayer;
        player.clPlayer.SetFirstPerson(onPlayer);
        player.gameMan.UI.HUD.Show(onPlayer);
        player.clPlayer.HeadHidden(onPlayer);
    }

    //Cancel the zoom and go back to normal 3rd person
    public void CancelZoom() {
        if (onPlayer) {
            player.clPlayer.zoom = false;
            // The first-person camera is reattached to the world camera, and both return to the
            // default field of view.
            firstPersonT.parent = worldCameraT;
            firstPersonT.localPosition = Vector3.zero;
            firstPersonT.localRotation = Quaternion.identity;
            firstPersonCamera.fieldOfView = worldCamera.fieldOfView = defaultFOV;
        }
    }

    IEnumerator ChangeCamera() {
        for(;;) {
            //Wait for it to settle
            stopTime = Time.time + sweepTime;
            while (Time.time < stopTime) {
                yield return new WaitForSeconds(0.1f);
            }
            //Change the index
            cameraIndex = (cameraIndex + 1) % cameraLocations.childCount;
        }
    }
    
    IEnumerator SweepDirection() {
        for(;;) {
            //Position sweeping stuff
            Transform start = cameraLocations.GetChild(cameraIndex).GetChild(0);
            Transform end = cameraLocations.GetChild(cameraIndex).GetChild(1);
            // Progress runs from 0 at the start to 1 at stopTime; with a sweepTime of 10 and 4
            // seconds left, it is 0.6. Lerp and Slerp clamp it, so any overshoot from the
            // 0.1-second waits holds the end pose.
            float normalTime = 1-(stopTime - Time.time)/sweepTime;
            worldCameraT.position = Vector3.Lerp(start.position, end.position, normalTime);
            worldCameraT.rotation = Quaternion.Slerp(start.rotation, end.rotation, normalTime);
            yield return null;
        }
    }
    
    void Awake() {
        //Start camera shenanigans
        StartCoroutine(ChangeCamera());
        StartCoroutine(SweepDirection());
    }

    public void ClearEffects() {
        foreach (CameraEffects e in effects) {
            foreach (Behaviour b in e.behaviors) {
                b.enabled = false;
            }
        }
    }

    //Start screen shake, drug trip, whatever
    public void StartCameraEffects(byte index) {
        //Interrupt all other coroutines
        StopAllCoroutines();
        
        //Activate the camera components
        foreach (Behaviour b in effects[index].behaviors) {
            b.enabled = true;
        }
        
        //Start screen shake or whatever
        StartCoroutine(RandomOrient());
    }

    IEnumerator RandomOrient() {
        //Coroutine to change the random orientation animation curve and all that jazzerino
        StartCoroutine(RandomDirection());
        //The actual random orient
        Vector2 randomDirection = Vector2.zero;
        // Each frame the drift eases toward goalRotation and is applied as a further rotation, so
        // the view keeps turning while the player's current effect is active.
        while (player.effects[player.currentEffect].active) {
            randomDirection = Vector2.Lerp(randomDirection, goalRotation, Time.deltaTime);
            Orient(randomDirection.x, randomDirection.y);
            yield return null;
        }
        //This effect is no longer active
        //Deactivate the components
        foreach (Behaviour b in effects[player.currentEffect].behaviors) {
            // Behaviours are switched off using player.currentEffect, not the index that
            // StartCameraEffects was given.
            b.enabled = false;
        }
    }

    IEnumerator RandomDirection() {
        while (player.effects[player.currentEffect].active) {
            // A new random goal inside the unit circle is chosen once per second until the effect
            // ends.
            goalRotation = UnityEngine.Random.insideUnitCircle;
            yield return new WaitForSeconds(1);
        }
    }
}
