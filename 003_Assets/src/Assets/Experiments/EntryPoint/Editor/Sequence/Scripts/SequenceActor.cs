/*
 * Wraps one LogicActor as a row of a Sequence and holds its clips and track count. Serves as the
 * ILogicOwner for those clips, with the sequence's actors as the available targets.
 */
using UnityEngine;

using System.Collections.Generic;

using Inspector;
using Logic;

namespace Sequence
{
	[AdvancedInspector]
	public class SequenceActor : ComponentMonoBehaviour, ILogicOwner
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
			// Needs sequence to be set, which CreateActor does, because it repaints the sequence.
			set
			{
				name = value;
				sequence.Repaint();
			}
		}

		public int TrackCount
		{
			// A closed actor reports a single track, and the stored count never drops below 1.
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

		// The owner of its clips' actions: they act on its actor and may use the actors of its sequence.
		public LogicActor Actor
		{
			get { return actor; }
		}

		public LogicActor[] AvailableActors
		{
			get
			{
				// Includes this actor's own LogicActor.
				List<LogicActor> result = new List<LogicActor>();
				foreach (SequenceActor other in sequence.Actors)
				{
					result.Add(other.actor);
				}
				return result.ToArray();
			}
		}
	}
}
