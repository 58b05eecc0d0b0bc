/*
 * Ties a GameObject to a tracked map. Start registers it with ZapparManager under mapIdentifier.
 * On each transform update, the map position and rotation from ZS have their x and y parts passed
 * through the 2x2 frame transformation, and the results become the local pose. OnSeen and
 * OnNotSeen are empty hooks for subclasses.
 */
using UnityEngine;
using ZapparNative;

public class MapTargetListener : MonoBehaviour, ZapparManager.IMapTargetListener {

    public int mapIdentifier;
    /// <summary>
    /// Reported to ZapparManager through minimumCodes.
    /// </summary>
    public int requiredCodes = 1;

    /// <summary>
    /// Buffers are reused on every update, so the transform logic allocates nothing per frame.
    /// </summary>
    protected float[] zsTransformPosition = new float[3];
    protected float[] zsTransformRotation = new float[9];
    protected float[] zsFrameTransformation = new float[4];

    public int minimumCodes {
        get {
            return requiredCodes;
        }
    }

    protected virtual void Start()
    {
        ZapparManager.Instance.RegisterMapTargetListener(mapIdentifier, this);
    }

    public virtual void OnSeen() { }

    public virtual void OnNotSeen() { }

    public virtual void OnTransformUpdate(int mapIndex, bool isWorldMap) {
        ZS.zs_getFrameMapTransformation(mapIndex, zsTransformPosition, zsTransformRotation);
        ZS.zs_getFrameTransformation(zsFrameTransformation);

        // The frame transformation is applied as a 2x2 matrix to x and y, and y is then negated.
        float x = zsTransformPosition[0] * zsFrameTransformation[0] + zsTransformPosition[1] * zsFrameTransformation[1];
        float y = zsTransformPosition[0] * zsFrameTransformation[2] + zsTransformPosition[1] * zsFrameTransformation[3];
        transform.localPosition = new Vector3(x, -y, zsTransformPosition[2]);

        // Rotation elements 1, 4 and 7 become the forward vector and 2, 5 and 8 the up vector,
        // after the same 2x2 transform and y flip.
        float t0 = zsTransformRotation[1] * zsFrameTransformation[0] + zsTransformRotation[4] * zsFrameTransformation[1];
        float t1 = -(zsTransformRotation[1] * zsFrameTransformation[2] + zsTransformRotation[4] * zsFrameTransformation[3]);
        float o0 = zsTransformRotation[2] * zsFrameTransformation[0] + zsTransformRotation[5] * zsFrameTransformation[1];
        float o1 = -(zsTransformRotation[2] * zsFrameTransformation[2] + zsTransformRotation[5] * zsFrameTransformation[3]);
        Vector3 transformedFwd = new Vector3(t0, t1, zsTransformRotation[7]);
        Vector3 transformedUp = new Vector3(o0, o1, zsTransformRotation[8]);
        transform.localRotation = Quaternion.LookRotation(transformedFwd, transformedUp);
    }
}
