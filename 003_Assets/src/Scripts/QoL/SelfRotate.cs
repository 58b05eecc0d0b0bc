/*
 * Spins the object every frame by Speed degrees per second around VectorRot. When UseWave is set,
 * it also bobs the local height in a sine wave around the height captured at Start.
 */
using UnityEngine;

namespace IXSARIA
{

    public class SelfRotate : MonoBehaviour
    {

        public float Speed;
        public Vector3 VectorRot;

        public bool UseWave;
        public float SinFreq;
        public float SinAmp;

        private float OriginalHeight;

        private void Start()
        {
            OriginalHeight = transform.localPosition.y;
        }

        private void Update()
        {
            // Multiplying on the right applies the turn about VectorRot in the object's own local
            // axes.
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(Speed * Time.deltaTime, VectorRot);

            if (UseWave)
            {
                // The world z position shifts the wave's phase, so objects at different depths bob
                // out of step. A z of 20 adds one second of phase.
                float Height = OriginalHeight + Mathf.Sin((Time.time + (transform.position.z * 0.05f)) * SinFreq) * SinAmp;
                transform.localPosition = new Vector3(transform.localPosition.x, Height, transform.localPosition.z);
            }
        }

    }



}

/// <summary>
/// Selects the rotation axis for SpinFigure.
/// </summary>
enum Axis
{

    X,
    Y,
    Z


}
