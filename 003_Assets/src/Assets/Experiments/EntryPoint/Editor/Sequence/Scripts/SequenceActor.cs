using UnityEngine;

using System.Collections.Generic;

using Inspector;
using Logic;

namespace Sequence
{
	[AdvancedInspector]
	public class SequenceActor : ComponentMonoBehaviour
	{
		public const float HEIGHT = 18f;
		public const float LENGTH = 128f;

		private string name;

		[SerializeField]
		public Sequence sequence;

		[Inspect]
		[CreateDerived]
		public LogicActor actor;

		[SerializeField]
		private List<SequenceClip> actions = new List<SequenceClip>();

		[SerializeField]
		private int trackCount = 1;

		public bool open = true;

		[Inspect]
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				sequence.Repaint();
			}
		}

		public int TrackCount
		{
			get { return open ? trackCount : 1; }
			set { trackCount = Mathf.Clamp(value, 1, int.MaxValue); }
		}

		public void Enable()
		{
			actor.Enable();
		}

		public GameObject Instance
		{
			get { return actor.Instance; }
			set { actor.Instance = value; }
		}
	}
}
