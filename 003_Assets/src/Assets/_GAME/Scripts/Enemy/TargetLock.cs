/*
 * Each frame turns this object toward the camera passed to Init, then 180° about Y; it does
 * nothing before Init.
 */
using UnityEngine;

public class TargetLock : MonoBehaviour
{
    private GameObject viewCamera;

    private bool isCameraSet;

    public void Init(GameObject viewCamera)
    {
        this.viewCamera = viewCamera;
        isCameraSet = true;
    }
    
    private void Update()
    {
        if (!isCameraSet) return;

        transform.LookAt(viewCamera.transform.position);
        transform.Rotate(0,180,0);
    }
}
