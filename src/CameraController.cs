/*
 * Orbits and zooms a camera around its parent pivot from touch gestures. One finger sets orbit
 * speeds that rotate the parent and decay each frame. Two fingers change dist, which is applied to
 * the camera's local z only while pinching, after LookAtGameObject has finished its move.
 * LookAtGameObject also writes dist and the orbit speeds when it hands control over.
 */
using DG.Tweening;
using TouchScript.Gestures;
using UnityEngine;
public class CameraController : MonoBehaviour
{
    public float dist;

    public ScreenTransformGesture ManipulationGesture;

    public float rotXSpeedModifier = 0.25f;
    public float rotYSpeedModifier = 0.25f;
    public float zoomSpeedModifier = 5f;
    public float minRotX = -20f;
    public float maxRotX = 70f;
    public float panSpeedModifier = 1f;

    public ScreenTransformGesture TwoFingerMoveGesture;

    /// <summary>
    /// Distances are negative local z values, and the clamp in the gesture handler compares their
    /// magnitudes.
    /// </summary>
    public float maxDistance = -20f;
    public float minDistance = -20f;
    public float maxHeight = -2.1f;
    public float minHeight = 1.6f;
    public float orbitSpeedX;
    public float orbitSpeedY;
    private float zoomSpeed;
    public bool isNeedReciveInput = true;
    public LookAtGameObject lookScript;
    private float scaleSpeed;
    public float zoom = 200f;
    private bool isChangedOrientation;
    private ScreenOrientation currentOrientation;
    private float curZPos;

    private void Start()
    {
        dist = transform.localPosition.z;
        currentOrientation = Screen.orientation;
    }

    private void OnEnable()
    {
        ManipulationGesture.Transformed += manipulationTransformedHandler;
    }

    private void OnDisable()
    {
        ManipulationGesture.Transformed -= manipulationTransformedHandler;
    }

    private void Update()
    {
        if(!isNeedReciveInput)
            return;

        // After the screen orientation changes, the camera is reset to half the maximum distance,
        // e.g. -20 gives -10.
        if(currentOrientation != Screen.orientation)
        {
            currentOrientation = Screen.orientation;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, maxDistance / 2);
            dist = maxDistance / 2;
        }

        float eulerX = transform.rotation.eulerAngles.x;
        float eulerY = transform.rotation.eulerAngles.y;

        // Euler x comes back in 0..360, so 340 becomes -20 before it is clamped against minRotX
        // and maxRotX.
        if(eulerX > 180.0f)
            eulerX = eulerX - 360.0f;

        var qY = Quaternion.Euler(0, eulerY, 0) * Quaternion.Euler(0, orbitSpeedY, 0);
        var qX = Quaternion.Euler(Mathf.Clamp(eulerX + orbitSpeedX, minRotX, maxRotX), 0, 0);

        if((ManipulationGesture.DeltaScale - 1) != 0 && lookScript.isFinish)
            transform.localPosition = new Vector3(0f, -lookScript.cameraYPos, dist);

        if(orbitSpeedX != 0 || orbitSpeedY != 0)
            transform.parent.rotation = qY * qX;

        // Multiplicative decay each frame: at 60 fps x keeps about 80% and y about 95%, so
        // vertical orbiting stops sooner.
        orbitSpeedX *= (1f - (Time.deltaTime * 12f));
        orbitSpeedY *= (1f - (Time.deltaTime * 3f));
        zoomSpeed *= (1f - (Time.deltaTime * 4f));
        zoomSpeed += Input.GetAxis("Mouse ScrollWheel") * 500f * zoomSpeedModifier;
    }

    private void manipulationTransformedHandler(object sender, System.EventArgs e)
    {
        if(ManipulationGesture.NumTouches == 1)
        {
            // Dragging up gives a negative x speed, so the pitch moves opposite to the finger.
            orbitSpeedX = -ManipulationGesture.DeltaPosition.y * rotXSpeedModifier;
            orbitSpeedY = ManipulationGesture.DeltaPosition.x * rotYSpeedModifier;
        }
        else 
        {
            // A pinch scale of 1.05 with zoom 200 adds 10; a positive result snaps to minDistance,
            // and magnitudes outside the range are clamped to its ends.
            dist += ((ManipulationGesture.DeltaScale - 1) * zoom);

            if(dist > 0)
                dist = minDistance;
            else if(Mathf.Abs(dist) > Mathf.Abs(maxDistance))
                dist = maxDistance;
            else if(Mathf.Abs(dist) < Mathf.Abs(minDistance))
                dist = minDistance;
        }
    }
}
