/*
 * Base for points the camera follows or aims at, giving a position and an orientation, with an
 * empty Init hook.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraTarget : ComponentMonoBehaviour
	{
		public abstract Vector3 GetPosition();
		public abstract Quaternion GetOrientation();

		public virtual void Init()
		{
		}
	}
}
