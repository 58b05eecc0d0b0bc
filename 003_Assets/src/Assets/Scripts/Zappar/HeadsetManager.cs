/*
 * Switches the scene between one mono camera and headset stereo rendering. In stereo, copies of
 * monoCamera render into a shared RenderTexture, and a distortion mesh seen by its own
 * orthographic camera samples that texture. At start a coroutine waits for GameManager, may take
 * the stereo choice from it, and calls ApplyStereoSettings. ApplyStereoSettings picks a mode and
 * rebuilds camera objects only when the mode changes. It then passes lens and FOV limits to the
 * native ZS layer, sizes the texture to the native viewport, and sets projection matrices from ZS
 * results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using ZapparNative;

public class HeadsetManager : MonoBehaviour
{

    /// <summary>
    /// Overwritten by GameManager when the scene was started from main, before ApplyStereoSettings
    /// first runs.
    /// </summary>
    public bool useStereo;
    public float maxEyeFOVInner;
    public float maxEyeFOVOuter;
    public float maxEyeFOVTop;
    public float maxEyeFOVBottom;
    /// <summary>
    /// Zero selects the single-viewport mode; any other value selects dual viewports, with the eyes
    /// placed at plus and minus half this value.
    /// </summary>
    public float stereoSeparation = 0.06f;
    public GameObject monoCamera;
    //Distortion settings
    public Shader distortionMeshShader;
    /// <summary>
    /// Used as a bit shift for the distortion camera's culling mask, so it must be a Unity layer
    /// index from 0 to 31.
    /// </summary>
    public int distortionMeshLayer = 30;
    /// <summary>
    /// Passed to zs_updateDistortionMesh each time settings are applied.
    /// </summary>
    public int distortionMeshSubdivisions = 40;
    /// <summary>
    /// Zero or less disables the height cap in createOrResizeFramebuffer.
    /// </summary>
    public int maxRenderTextureHeight;
    public RenderTextureFormat renderTextureFormat = RenderTextureFormat.RGB565;

    private GameObject leftCamera;
    private GameObject rightCamera;
    private GameObject singleStereoCamera;
    private RenderTexture stereoRenderTexture;
    private GameObject distortionCamera;
    private GameObject distortionMeshObj;
    private Mesh distortionMesh;

    enum StereoMode
    {
        MONO,                   // Just the single normal monocular camera
        STEREO_SINGLE_VIEWPORT, // Single camera over the full screen, with appropriate FOV to match both eyes and properly set projection view offset matrix
        STEREO_DUAL_VIEWPORTS   // Separate camera per eye sharing near and farplane distance, off-axis projection and unity stereo offset application. Used along side distortion when needed.
    }

    /// <summary>
    /// Defaults to MONO, so the initial scene state counts as mono without setupMonoGameObjects
    /// having run.
    /// </summary>
    private StereoMode stereoMode;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(WaitInit());
    }

    private IEnumerator WaitInit()
    {
        // Polls once per frame until the GameManager singleton exists.
        while (GameManager.Instance == null)
            yield return null;
        if (GameManager.Instance.IsStartedFromMain)
            useStereo = GameManager.Instance.IsStereoSelected;

        if (useStereo) ApplyStereoSettings();
    }

    public void ApplyStereoSettings()
    {

        // For example, useStereo true with stereoSeparation 0.06 gives STEREO_DUAL_VIEWPORTS.
        StereoMode newMode = StereoMode.MONO;
        if (useStereo)
        {
            if (stereoSeparation == 0.0f)
                newMode = StereoMode.STEREO_SINGLE_VIEWPORT;
            else
                newMode = StereoMode.STEREO_DUAL_VIEWPORTS;
        }

        // Objects are only torn down and rebuilt on a mode change; a first call in MONO does
        // nothing because stereoMode already starts as MONO.
        if (newMode != stereoMode)
        {
            switch (newMode)
            {
                case StereoMode.MONO:
                    setupMonoGameObjects();
                    break;
                case StereoMode.STEREO_SINGLE_VIEWPORT:
                    setupSingleStereoGameObjects();
                    break;
                case StereoMode.STEREO_DUAL_VIEWPORTS:
                    setupDualStereoGameObjects();
                    break;
            }
            stereoMode = newMode;
        }
        // Mono needs no native headset setup, projection matrices or distortion mesh.
        if (stereoMode == StereoMode.MONO)
        {
            return;
        }

        // Get the info for current headset
        var headsetSettings = HeroCore.ZapparLens;
        ZS.zs_setHeadsetParameters(headsetSettings.InterLensDistance, headsetSettings.VerticalDistanceToLensCenter, headsetSettings.ScreenToLensDistance, headsetSettings.DistortionK1, headsetSettings.DistortionK2);
        ZS.zs_setHeadsetMaxEyeFOVDegrees(maxEyeFOVInner, maxEyeFOVOuter, maxEyeFOVTop, maxEyeFOVBottom);

        // Must run before the viewport size is read, because the size read on the next line
        // depends on this single-viewport flag.
        ZS.zs_setHeadsetSingleViewport(stereoMode == StereoMode.STEREO_SINGLE_VIEWPORT ? 1 : 0);
        bool renderBufferChanged = createOrResizeFramebuffer(ZS.zs_getHeadsetViewportWidth(), ZS.zs_getHeadsetViewportHeight());

        // If we've changed render target
        if (renderBufferChanged)
        {
            // A new texture means the old one was released, so every existing camera and the mesh
            // material must be pointed at the replacement.
            if (singleStereoCamera != null)
                singleStereoCamera.GetComponent<Camera>().targetTexture = stereoRenderTexture;
            if (leftCamera != null)
                leftCamera.GetComponent<Camera>().targetTexture = stereoRenderTexture;
            if (rightCamera != null)
                rightCamera.GetComponent<Camera>().targetTexture = stereoRenderTexture;

            if (distortionMeshObj != null)
            {
                MeshRenderer meshRenderer = distortionMeshObj.GetComponent<MeshRenderer>();
                meshRenderer.material.mainTexture = stereoRenderTexture;
            }
        }

        // Update the (left) camera's projection
        if (stereoMode == StereoMode.STEREO_SINGLE_VIEWPORT)
        {
            // In single-viewport mode one full-screen camera uses the left-eye projection from ZS.
            Camera camera = singleStereoCamera.GetComponent<Camera>();
            Matrix4x4 projMatrix = ZS.zs_getHeadsetLeftEyeProjection(camera.nearClipPlane, camera.farClipPlane);
            camera.projectionMatrix = projMatrix;
        }
        else if (stereoMode == StereoMode.STEREO_DUAL_VIEWPORTS)
        {
            //Move the left and right cameras to their offset and set their projection matrices
            leftCamera.transform.position = new Vector3(-0.5f * stereoSeparation, 0, 0);
            // Example: with separation 0.06 the left eye sits at x = -0.03 and the right eye at x
            // = 0.03.
            rightCamera.transform.position = new Vector3(0.5f * stereoSeparation, 0, 0);
            
            var camera = leftCamera.GetComponent<Camera>();
            Matrix4x4 leftProjMatrix = ZS.zs_getHeadsetLeftEyeProjection(camera.nearClipPlane, camera.farClipPlane);
            camera.projectionMatrix = leftProjMatrix;
            //Mirror the left camera projection matrix to get the right one
            Matrix4x4 rightProjMatrix = leftProjMatrix;
            // Negating these six entries equals flipping the x axis on both sides of the matrix.
            // Diagonal terms stay, while the off-centre x term m02 changes sign, mirroring the
            // left frustum.
            rightProjMatrix.m01 = -rightProjMatrix.m01;
            rightProjMatrix.m02 = -rightProjMatrix.m02;
            rightProjMatrix.m03 = -rightProjMatrix.m03;
            rightProjMatrix.m10 = -rightProjMatrix.m10;
            rightProjMatrix.m20 = -rightProjMatrix.m20;
            rightProjMatrix.m30 = -rightProjMatrix.m30;
            rightCamera.GetComponent<Camera>().projectionMatrix = rightProjMatrix;
        }


        //Update the distortion mesh
        ZS.zs_updateDistortionMesh(distortionMeshSubdivisions, ref distortionMesh);
    }


    /// <summary>
    /// Returns true only when a new texture was created, which tells the caller to rebind targets.
    /// </summary>
    bool createOrResizeFramebuffer(int desiredWidth, int desiredHeight)
    {
        // Apply the max height if appropriate
        if (maxRenderTextureHeight > 0 && desiredHeight > maxRenderTextureHeight)
        {
            Debug.Log("Reducing desired resolution of stereo framebuffer - original " + desiredWidth + " x " + desiredHeight);
            // Integer arithmetic multiplies before dividing and truncates. For example, 2560 x
            // 1440 with a cap of 1080 becomes 1080 * 2560 / 1440 = 1920 x 1080.
            desiredWidth = maxRenderTextureHeight * desiredWidth / desiredHeight;
            desiredHeight = maxRenderTextureHeight;
            Debug.Log("Final stereo framebuffer resolution - " + desiredWidth + " x " + desiredHeight);
        }

        // Check if it's the correct size
        if (stereoRenderTexture != null)
        {
            // A change of format alone also forces a new texture.
            if (stereoRenderTexture.width == desiredWidth && stereoRenderTexture.height == desiredHeight && stereoRenderTexture.format == renderTextureFormat)
                return false;
            // The old texture is released here because it is replaced below.
            stereoRenderTexture.Release();
        }
        // If not, create it
        stereoRenderTexture = new RenderTexture(desiredWidth, desiredHeight, 24, renderTextureFormat);
        Debug.Log("Constructed RenderTexture: " + desiredWidth + " x " + desiredHeight);
        return true;
    }

    //Object management code for creating and releasing the game objects required for stereo rendering

    void createSingleStereoCamera()
    {
        if (singleStereoCamera == null)
        {
            // The copy is parented to this object and inherits the mono camera's settings.
            singleStereoCamera = Instantiate(monoCamera, transform);

            // Destroy is deferred to the end of the frame, which is enough here because nothing
            // clones this camera.
            Destroy(singleStereoCamera.GetComponent<MonoCameraFOV>());
            Destroy(singleStereoCamera.GetComponent<AudioListener>());

            singleStereoCamera.name = "SingleStereoCamera";
            singleStereoCamera.transform.SetSiblingIndex(monoCamera.transform.GetSiblingIndex() + 1);
            singleStereoCamera.GetComponent<Camera>().enabled = true;
            singleStereoCamera.GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
            singleStereoCamera.GetComponent<Camera>().targetTexture = stereoRenderTexture;

            singleStereoCamera.transform.position = new Vector3(0, 0, 0); // Unity stereo render doesn't like the transform of the head being moved.
        }
    }
    void removeSingleStereoCamera()
    {
        if (singleStereoCamera != null)
        {
            Destroy(singleStereoCamera);
            singleStereoCamera = null;
        }
    }

    void createDualStereoCameras()
    {
        if (leftCamera == null)
        {
            leftCamera = Instantiate(monoCamera, transform);

            // Immediate removal is needed because rightCamera is cloned from leftCamera just
            // below; a deferred Destroy would let the clone copy these components.
            DestroyImmediate(leftCamera.GetComponent<MonoCameraFOV>());
            DestroyImmediate(leftCamera.GetComponent<AudioListener>());

            leftCamera.name = "LeftCamera";
            leftCamera.transform.SetSiblingIndex(monoCamera.transform.GetSiblingIndex() + 1);
            leftCamera.GetComponent<Camera>().enabled = true;
            // The left eye takes the left half of the target; the right camera takes the right
            // half.
            leftCamera.GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 1);
            leftCamera.GetComponent<Camera>().targetTexture = stereoRenderTexture;
        }
        if (rightCamera == null)
        {
            // Cloning the finished left camera also carries over its target texture and its
            // removed components.
            rightCamera = Instantiate(leftCamera, transform);
            rightCamera.name = "RightCamera";
            rightCamera.transform.SetSiblingIndex(leftCamera.transform.GetSiblingIndex() + 1);
            rightCamera.GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);
        }
    }
    void removeDualStereoCameras()
    {

        if (leftCamera != null)
        {
            Destroy(leftCamera);
            leftCamera = null;
        }
        if (rightCamera != null)
        {
            Destroy(rightCamera);
            rightCamera = null;
        }
    }

    void createDistortionGameObjects()
    {

        if (distortionCamera == null)
        {
            distortionCamera = new GameObject("DistortionCamera");
            var camera = distortionCamera.AddComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.black;
            // Only the distortion mesh's layer is drawn by this camera.
            camera.cullingMask = 1 << distortionMeshLayer;
            camera.orthographic = true;
            // With an identity projection and near and far at -1 and 1, the mesh's coordinates in
            // camera space map directly to clip space.
            camera.nearClipPlane = -1;
            camera.farClipPlane = 1;
            camera.projectionMatrix = Matrix4x4.identity;
        }
        // Built once and kept, so zs_updateDistortionMesh can refill it by reference on each
        // apply.
        if (distortionMesh == null)
            distortionMesh = new Mesh();

        if (distortionMeshObj == null)
        {

            distortionMeshObj = new GameObject("DistortionMesh");
            // Parented to the distortion camera so it stays at the camera's origin.
            distortionMeshObj.transform.SetParent(distortionCamera.transform);
            distortionMeshObj.layer = distortionMeshLayer;

            MeshFilter meshFilter = distortionMeshObj.AddComponent<MeshFilter>();
            meshFilter.mesh = distortionMesh;
            MeshRenderer meshRenderer = distortionMeshObj.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.material = new Material(distortionMeshShader);
            meshRenderer.material.mainTexture = stereoRenderTexture;
        }
    }
    void removeDistortionGameObjects()
    {
        if (distortionMeshObj != null)
        {
            Destroy(distortionMeshObj);
            distortionMeshObj = null;
            // Clearing the mesh reference makes the next create build a fresh Mesh.
            distortionMesh = null;
        }
        if (distortionCamera != null)
        {
            Destroy(distortionCamera);
            distortionCamera = null;
        }
    }

    /// <summary>
    /// Removes every stereo object, frees the texture and re-enables the mono camera.
    /// </summary>
    void setupMonoGameObjects()
    {
        removeSingleStereoCamera();
        removeDualStereoCameras();
        removeDistortionGameObjects();
        if (stereoRenderTexture != null)
        {
            stereoRenderTexture.Release();
            stereoRenderTexture = null;
        }

        // Defaults
        monoCamera.GetComponent<Camera>().enabled = true;
    }

    /// <summary>
    /// Keeps any existing single camera and distortion objects, and creates whichever are missing.
    /// </summary>
    void setupSingleStereoGameObjects()
    {
        removeDualStereoCameras();
        createSingleStereoCamera();
        createDistortionGameObjects();

        singleStereoCamera.SetActive(true);
        // The mono camera stays in the scene as the template for stereo copies, but stops
        // rendering.
        monoCamera.GetComponent<Camera>().enabled = false;
    }

    /// <summary>
    /// Reuses existing distortion objects; the cameras get their texture and matrices in
    /// ApplyStereoSettings afterwards.
    /// </summary>
    void setupDualStereoGameObjects()
    {
        removeSingleStereoCamera();
        createDualStereoCameras();
        createDistortionGameObjects();

        leftCamera.SetActive(true);
        rightCamera.SetActive(true);
        monoCamera.GetComponent<Camera>().enabled = false;
    }

}
