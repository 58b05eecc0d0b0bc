/*
 * An abstract serializable clip that ties a LogicAction to its actor, a track index, a start and a
 * length.
 */
using System;
using Inspector;
using Logic;

namespace Sequence
{
	[Serializable]
	[AdvancedInspector]
	public abstract class SequenceClip
	{
		[Inspect]
		[DisplayAsParent]
		public LogicAction action;

		public SequenceActor actor;

		public int index;

		public float start;

		public float length;
	}
}
