/*
 * Plain serializable holder of the lens values that ZapparLens loads and saves as JSON.
 * JsonUtility writes the private [SerializeField] fields, so the JSON keys are the field names,
 * not the property names. A renamed field therefore reads its default from older files.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Zappar
{
	[Serializable]
	internal class ZapparLensConfig : IZapparLensConfig
	{
		/// <summary>
		/// Initializers are the values written to disk when no saved file exists, and the values a
		/// field keeps when the file lacks its key.
		/// </summary>
		[SerializeField] private float interLensDistance = 0.064f;
	    [SerializeField] private float verticalDistanceToLensCenter = 0.0345f;
	    [SerializeField] private float verticalDistanceToLensCenterAndroid = 0.0310f;
	    /// <summary>
	    /// The JSON key follows this field name, which differs from the property
	    /// TheiPhoneXVerticalDistanceToLensCenter.
	    /// </summary>
	    [SerializeField] private float iPhoneXverticalDistanceToLensCenter = 0.1304f;
		[SerializeField] private float screenToLensDistance = 0.0305f;
		[SerializeField] private float distortionK1 = 0.33f;
		[SerializeField] private float distortionK2 = 0.3f;

		#region IZapparLensConfig Implementation
		public float InterLensDistance
		{
			get { return interLensDistance; }
			set { interLensDistance = value; }
		}

		public float VerticalDistanceToLensCenter
		{
			get { return verticalDistanceToLensCenter; }
			set { verticalDistanceToLensCenter = value; }
		}

		public float VerticalDistanceToLensCenterAndroid
		{
			get { return verticalDistanceToLensCenterAndroid; }
			set { verticalDistanceToLensCenterAndroid = value; }
		}

		public float TheiPhoneXVerticalDistanceToLensCenter
		{
			get { return iPhoneXverticalDistanceToLensCenter; }
			set { iPhoneXverticalDistanceToLensCenter = value; }
		}

		public float ScreenToLensDistance
		{
			get { return screenToLensDistance; }
			set { screenToLensDistance = value; }
		}

		public float DistortionK1
		{
			get { return distortionK1; }
			set { distortionK1 = value; }
		}

		public float DistortionK2
		{
			get { return distortionK2; }
			set { distortionK2 = value; }
		}
		#endregion
	}
}
