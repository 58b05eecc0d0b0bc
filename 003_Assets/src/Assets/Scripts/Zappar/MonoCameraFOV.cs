using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZapparNative;

public class MonoCameraFOV : MonoBehaviour, ZapparManager.ICameraFrameListener
{

    private Camera cam;
    private int frameWidth = -1;
    private int frameHeight = -1;
    private float frameFocal;
    private float[] frameTransformation = new float[4];

    private int camWidth = -1;
    private int camHeight = -1;

    private bool hadFrame = false;

    private float[] tmpTransformation = new float[4];

    void Start()
    {
        cam = this.GetComponent<Camera>();
        ZapparManager.Instance.RegisterCameraFrameListener(this);
    }

    /// <summary>
    /// Does nothing until a valid frame reference has arrived and the viewport has a non-zero size.
    /// </summary>
    void UpdateFOV()
    {
        if (!hadFrame || camWidth <= 0 || camHeight <= 0)
            return;

        //Unpack the frame transformation and work out the x,y,z extents in pixel space without perspective scaling
        float frameExtentsX = Mathf.Max(Mathf.Abs(frameWidth*frameTransformation[0]) , Mathf.Abs(frameHeight*frameTransformation[1]));
        float frameExtentsY = Mathf.Max(Mathf.Abs(frameWidth*frameTransformation[2]) , Mathf.Abs(frameHeight*frameTransformation[3]));
        float fovV;


        // Cross-multiplied comparison of camWidth/camHeight against frameExtentsX/frameExtentsY,
        // avoiding division.
        if (camWidth*frameExtentsY > frameExtentsX*camHeight)
        {
            //Camera viewport is wider than the ideal frame extents: we cover the full narrow dimension, but overflow the wider one.
            float fovH = (0.5f * frameExtentsX) / frameFocal;
            // fovV is the tangent of half the vertical angle, scaled from the horizontal one by
            // the viewport aspect.
            fovV = (fovH * camHeight) / camWidth;
        }
        else
        {
            //Camera viewport is narrower than the ideal frame extents: we can directly compute the vertical FOV using the focal length and
            //vertical size of the frame.
            fovV = (0.5f * frameExtentsY) / frameFocal;
        }

        // The half-angle tangent becomes the full vertical angle in degrees, as Camera.fieldOfView
        // expects.
        cam.fieldOfView = Mathf.Atan(fovV) * 2 * Mathf.Rad2Deg;
    }

    void Update()
    {
        // The FOV is recomputed only when the viewport pixel size changes.
        if (camWidth == cam.pixelWidth && camHeight == cam.pixelHeight)
            return;

        camWidth = cam.pixelWidth;
        camHeight = cam.pixelHeight;
        UpdateFOV();
    }

    public void OnFrameUpdated()
    {
        //This reads the same for every camera, but will only update when it changes
        int newFrameWidth = ZS.zs_getFrameReferenceWidth();
        int newFrameHeight = ZS.zs_getFrameReferenceHeight();
        float newFrameFocal = ZS.zs_getFrameReferenceFocalLength();

        // The focal length is compared exactly, so any float change counts as a new reference.
        if (frameWidth == newFrameWidth && frameHeight == newFrameHeight && frameFocal == newFrameFocal)
        {
            //Frame reference hasn't changed.
            //Check the transformation
            ZS.zs_getFrameTransformation(tmpTransformation);
            if (frameTransformation.SequenceEqual(tmpTransformation))
            {
                //Transformation hasn't changed either.
                return;
            }
        }

        // A zero or negative reference is ignored and the previous values stay in use.
        if (newFrameWidth > 0 && newFrameHeight > 0 && newFrameFocal > 0.0f)
        {
            //If we got a valid frame reference then read in the transformation, update our values, and update the FOV
            frameWidth = newFrameWidth;
            frameHeight = newFrameHeight;
            frameFocal = newFrameFocal;
            ZS.zs_getFrameTransformation(tmpTransformation);
            // Copied so that the next read into tmpTransformation can be compared against these
            // stored values.
            tmpTransformation.CopyTo(frameTransformation, 0);

            hadFrame = true;

            UpdateFOV();
        }
    }
}
