/*
 * Returns a random spawn position inside a box centred on this transform, with per-axis
 * half-extents given by randomization, and draws that box as a magenta wire gizmo in the editor.
 */
using UnityEngine;

namespace Gameplay
{
    public class SpawnPoint : MonoBehaviour
    {
        #region SerializeFields
        [SerializeField]
        private Vector3 randomization;
        #endregion
        #region Public Properties
        /// <summary>
        /// Each read rolls new values. With randomization (1, 0, 2), x falls in [-1, 1], y stays at
        /// the point's height and z falls in [-2, 2].
        /// </summary>
        public Vector3 Get
        {
            get
            {
                var result = new Vector3(Random.Range(-randomization.x, randomization.x),
                    Random.Range(-randomization.y, randomization.y),
                    Random.Range(-randomization.z, randomization.z));
                return transform.position + result;
            }
        }
        #endregion
        #region Unity Methods
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            // The size is doubled because randomization holds half-extents.
            Gizmos.DrawWireCube(transform.position, randomization * 2f);
        }
        #endregion
    }
}
