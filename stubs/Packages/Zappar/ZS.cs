// Stand-in for Zappar's native tracking library (ZapparNative.ZS): answers from state the host sets, no camera.
using System.Collections.Generic;
using UnityEngine;

namespace ZapparNative
{
	public static class ZS
	{
		internal static readonly Dictionary<int, float[]> mapPoses = new Dictionary<int, float[]>();
		public static float[] FrameTransformation = { 1, 0, 0, -1 };
		public static int FrameWidth = 640, FrameHeight = 480;
		public static float FrameFocalLength = 500;
		public static int AutoFocusCount;
		public static bool ShortExposure;
		public static float[] HeadsetParameters = new float[5];
		public static float[] HeadsetMaxEyeFOV = { 45, 45, 45, 45 };
		public static bool HeadsetSingleViewport;

		static ZS()
		{
			Host.OnReset += () =>
			{
				mapPoses.Clear();
				FrameTransformation = new float[] { 1, 0, 0, -1 };
				FrameWidth = 640;
				FrameHeight = 480;
				FrameFocalLength = 500;
				AutoFocusCount = 0;
				ShortExposure = false;
				HeadsetParameters = new float[5];
				HeadsetMaxEyeFOV = new float[] { 45, 45, 45, 45 };
				HeadsetSingleViewport = false;
			};
		}

		internal static void SetMapPose(int mapIndex, Vector3 position, Quaternion rotation)
		{
			var pose = new float[12];
			Put(pose, 0, 1, position);
			Put(pose, 3, 3, rotation * Vector3.right);
			Put(pose, 4, 3, rotation * Vector3.forward);
			Put(pose, 5, 3, rotation * Vector3.up);
			mapPoses[mapIndex] = pose;
		}

		static void Put(float[] pose, int first, int stride, Vector3 v)
		{
			float[] f = FrameTransformation;
			float det = f[0] * f[3] - f[1] * f[2], y = -v.y;
			pose[first] = (f[3] * v.x - f[1] * y) / det;
			pose[first + stride] = (f[0] * y - f[2] * v.x) / det;
			pose[first + 2 * stride] = v.z;
		}

		public static void zs_getFrameMapTransformation(int mapIndex, float[] position, float[] rotation)
		{
			float[] pose;
			if (!mapPoses.TryGetValue(mapIndex, out pose)) pose = new float[12];
			System.Array.Copy(pose, 0, position, 0, 3);
			System.Array.Copy(pose, 3, rotation, 0, 9);
		}

		public static void zs_getFrameTransformation(float[] transformation) { FrameTransformation.CopyTo(transformation, 0); }
		public static void zs_toggleShortExposure() { ShortExposure = !ShortExposure; }
		/// <summary>
		/// Only counts calls, since there is no camera here; the native call asks the device camera
		/// to refocus.
		/// </summary>
		public static void zs_triggerAutoFocus() { AutoFocusCount++; }
		public static int zs_getFrameReferenceWidth() { return FrameWidth; }
		public static int zs_getFrameReferenceHeight() { return FrameHeight; }
		public static float zs_getFrameReferenceFocalLength() { return FrameFocalLength; }

		public static void zs_setHeadsetParameters(float interLensDistance, float verticalDistanceToLensCenter, float screenToLensDistance, float k1, float k2)
		{
			HeadsetParameters = new[] { interLensDistance, verticalDistanceToLensCenter, screenToLensDistance, k1, k2 };
		}

		public static void zs_setHeadsetMaxEyeFOVDegrees(float inner, float outer, float top, float bottom)
		{
			HeadsetMaxEyeFOV = new[] { inner, outer, top, bottom };
		}

		public static void zs_setHeadsetSingleViewport(int single) { HeadsetSingleViewport = single != 0; }
		public static int zs_getHeadsetViewportWidth() { return Screen.width; }
		public static int zs_getHeadsetViewportHeight() { return Screen.height; }

		public static Matrix4x4 zs_getHeadsetLeftEyeProjection(float near, float far)
		{
			float right = near * Mathf.Tan(HeadsetMaxEyeFOV[0] * Mathf.Deg2Rad), left = -near * Mathf.Tan(HeadsetMaxEyeFOV[1] * Mathf.Deg2Rad);
			float top = near * Mathf.Tan(HeadsetMaxEyeFOV[2] * Mathf.Deg2Rad), bottom = -near * Mathf.Tan(HeadsetMaxEyeFOV[3] * Mathf.Deg2Rad);
			var m = new Matrix4x4();
			m.m00 = 2 * near / (right - left);
			m.m02 = (right + left) / (right - left);
			m.m11 = 2 * near / (top - bottom);
			m.m12 = (top + bottom) / (top - bottom);
			m.m22 = -(far + near) / (far - near);
			m.m23 = -2 * far * near / (far - near);
			m.m32 = -1;
			return m;
		}

		/// <summary>
		/// Empty here, so the mesh keeps what it held, while the native call builds the headset's
		/// distortion mesh.
		/// </summary>
		public static void zs_updateDistortionMesh(int subdivisions, ref Mesh mesh) { }
	}
}
