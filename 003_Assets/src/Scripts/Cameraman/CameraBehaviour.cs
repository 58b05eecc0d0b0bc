using Inspector;
using UnityEngine;

namespace Cameraman
{
	/// <summary>
	/// Runs a CameraContext onto its camera each frame, blends to another context over a time,
	/// and fades an additive context in and out on top.
	/// </summary>
	[AdvancedInspector]
	[RequireComponent(typeof(Camera))]
	public class CameraBehaviour : MonoBehaviour
	{
		[Inspect]
		public CameraContext defaultContext = new CameraContext();

		private Camera camera;
		private CameraContext context;
		private CameraContext previousContext;
		// The active context's own result, the pose before the additive, and the pose a transition starts from.
		private CameraTransform state;
		private CameraTransform pose;
		private CameraTransform from;
		private float transitionTime;
		private float transitionTimer;

		private CameraContext additive;
		private float additiveWeight;
		private float additiveTarget;
		private float additiveTime;

		public CameraContext PreviousContext
		{
			get
			{
				return previousContext;
			}
		}

		private void Awake()
		{
			camera = GetComponent<Camera>();
		}

		private void Start()
		{
			if(context == null) ContextReset();
		}

		private void LateUpdate()
		{
			float deltaTime = Time.deltaTime;
			state = context.Update(state, deltaTime);
			pose = state;
			if(transitionTimer < transitionTime)
			{
				transitionTimer += deltaTime;
				pose = CameraTransform.Merge(from, state, Mathf.Clamp01(transitionTimer / transitionTime));
			}

			CameraTransform output = pose;
			if(additive != null)
			{
				additiveWeight = Mathf.MoveTowards(additiveWeight, additiveTarget, additiveTime > 0 ? deltaTime / additiveTime : 1);
				output = CameraTransform.Add(pose, additive.AdditiveUpdate(), additiveWeight);
				if(additiveWeight == 0 && additiveTarget == 0) additive = null;
			}
			Apply(output);
		}

		/// <summary>
		/// Makes context the active one, blending from the present pose over time seconds.
		/// </summary>
		public void Transition(CameraContext context, float time)
		{
			if(context == null) return;
			if(this.context == null) ContextReset();

			previousContext = this.context;
			this.context = context;
			context.Init();
			from = pose;
			state = pose;
			transitionTime = time;
			transitionTimer = 0;
		}

		public void AdditiveTransition(CameraContext context, float time)
		{
			additive = context;
			context.Init();
			additiveWeight = 0;
			additiveTarget = 1;
			additiveTime = time;
		}

		public void RemoveAdditive(float time)
		{
			additiveTarget = 0;
			additiveTime = time;
		}

		/// <summary>
		/// Cuts to the default context, dropping the previous one and the additive.
		/// </summary>
		public void ContextReset()
		{
			previousContext = null;
			additive = null;
			transitionTime = 0;
			context = defaultContext;
			context.Init();
			state = context.JumpCut(new CameraTransform(camera.fieldOfView, transform.position, transform.rotation));
			pose = state;
			Apply(pose);
		}

		private void Apply(CameraTransform output)
		{
			transform.position = output.position;
			transform.rotation = output.rotation;
			camera.fieldOfView = output.fieldOfView;
		}
	}
}
