/*
 * Eases a pivot and its camera toward a target position, distance and pitch each LateUpdate, then
 * hands control to CameraController. When close enough it re-enables the controller with zeroed
 * orbit speeds, and once it arrives it sets isFinish and passes on the final camera distance.
 */
using UnityEngine;

public class LookAtGameObject : MonoBehaviour
{
    public float height;
    public float anlge;
    public float radius;
    public float x;
    public float dist = -100f;
    public float z;
    public bool isFinish;
    public float distanceRotate;
    public float distanceFinish;
    public float cameraYPos;
    public CameraController cameraScript;
    public Camera cameraObj;

    void Start()
    {
        isFinish = false;
    }

    public void SetNull()
    {
        cameraObj.transform.localPosition = new Vector3(0, 0, 0);
        cameraScript.enabled = false;
    }

    void LateUpdate()
    {
        if(!isFinish)
        {
            // Lerping by deltaTime*2 each frame covers a fraction of the remaining gap, so the
            // target is approached but never quite reached; the checks below therefore use
            // tolerances.
            transform.position = Vector3.Lerp(transform.position, new Vector3(x, height, z), Time.deltaTime * 2);
            transform.LookAt(transform.position);

            cameraObj.transform.localPosition = Vector3.Lerp(cameraObj.transform.localPosition, new Vector3(0, -cameraYPos, dist), Time.deltaTime * 2);

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(cameraScript.minRotX, 0, 0), Time.deltaTime * 2);

            if(Mathf.Abs(Mathf.Abs(transform.localPosition.x) - Mathf.Abs(x)) <= distanceFinish)
            {
                if(Mathf.Abs(Mathf.Abs(transform.localPosition.z) - Mathf.Abs(z)) <= distanceFinish)
                {
                    // Distances are compared rounded to whole units, e.g. -99.6 and -100 both give
                    // 100.
                    if(Mathf.Round(Mathf.Abs(cameraObj.transform.localPosition.z)) == Mathf.Round(Mathf.Abs(dist)))
                    {
                        isFinish = true;
                        // Passing the reached z on lets later pinch zooms start from here.
                        cameraScript.dist = cameraObj.transform.localPosition.z;
                    }
                }
            }

            if(!cameraScript.isActiveAndEnabled)
            {
                if(Mathf.Abs(Mathf.Abs(Mathf.Round(transform.localPosition.x)) - Mathf.Round(Mathf.Abs(x))) <= distanceRotate)
                {
                    if(Mathf.Abs(Mathf.Abs(Mathf.Round(transform.localPosition.z)) - Mathf.Round(Mathf.Abs(z))) <= distanceRotate)
                    {
                        // Orbit speeds are zeroed so no leftover spin is applied when the
                        // controller resumes.
                        cameraScript.enabled = true;
                        cameraScript.orbitSpeedX = 0f;
                        cameraScript.orbitSpeedY = 0f;
                    }
                }
            }
        }
    }
}
