/*
 * Keeps a list of SequenceActor components added to the same GameObject, plus a length and a
 * playhead time clamped to it. Adding actors and changing activation raise Updated through Repaint
 * so listeners can redraw. Activating enables every actor, while deactivating only clears the
 * flag.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Inspector;

namespace Sequence
{
	[AdvancedInspector]
	[Descriptor(Name = "Sequence")]
	public class Sequence : MonoBehaviour
	{
		private float time;

		[SerializeField]
		private bool activated = false;

		[SerializeField]
		private List<SequenceActor> actors = new List<SequenceActor>();

		[SerializeField]
		private string name = string.Empty;

		[SerializeField]
		private float length = 10f;

		public List<SequenceActor> Actors
		{
			get { return actors; }
		}

		[Inspect]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public float Length
		{
			get { return length; }
			set { length = Mathf.Clamp(value, 0.5f, float.MaxValue); }
		}

		public float Time
		{
			get { return time; }
			set
			{
				// Clamped to the current length, so with a length of 10, setting 12 gives 10 and
				// setting -1 gives 0.
				time = Mathf.Clamp(value, 0, length);
			}
		}

		[Inspect]
		public bool Activated
		{
			get { return activated; }
			set
			{
				// Only a real change runs Enable or Disable, so reassigning true does not
				// re-enable the actors.
				if (activated != value)
				{
					activated = value;

					if (activated)
					{
						Enable();
					}
					else
					{
						Disable();
					}
				}
			}
		}

		public int TrackCount
		{
			get
			{
				int result = 0;
				for (int i = 0; i < actors.Count; i++)
				{
					// Closed actors count as one track each.
					result += actors[i].TrackCount;
				}
				return result;
			}
		}

		public event EventHandler Updated;

		public void Repaint()
		{
			if (Updated != null)
			{
				Updated(this, null);
			}
		}

		private void Enable()
		{
			activated = true;
			foreach (SequenceActor actor in Actors)
			{
				actor.Enable();
			}

			Repaint();
		}

		private void Disable()
		{
			activated = false;
			Repaint();
		}

		/// <summary>
		/// Fills in a default name and guarantees at least one actor.
		/// </summary>
		public void CheckIntegrity()
		{
			if (name == string.Empty)
			{
				name = "Unnamed Sequence";
			}

			if (actors.Count == 0)
			{
				CreateActor();
			}
		}

		public SequenceActor CreateActor()
		{
			SequenceActor actor = gameObject.AddComponent<SequenceActor>();
			actor.sequence = this;
			actor.Owner = this;
			actors.Add(actor);
			Repaint();
			return actor;
		}

		public void CreateTrack(SequenceActor actor)
		{
			// Opening the actor first makes TrackCount return the stored count, so a closed actor
			// with 3 tracks goes to 4 rather than 2. The previous open state is then restored.
			bool open = actor.open;
			actor.open = true;
			actor.TrackCount++;
			actor.open = open;
		}
	}
}
