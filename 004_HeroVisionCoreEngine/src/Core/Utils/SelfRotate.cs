/*
 * Rotates the transform each frame by VectorRot times Speed degrees per second, in local space.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Utils
{
	public class SelfRotate : MonoBehaviour 
	{
		public float Speed;
		public Vector3 VectorRot = new Vector3 (0f, 1f, 0f);
		
		void Update ()
		{
			this.transform.Rotate (VectorRot * (Speed * Time.deltaTime));
		}
	}
}
