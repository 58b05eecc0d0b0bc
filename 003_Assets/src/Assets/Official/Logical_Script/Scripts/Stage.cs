using Inspector;
using UnityEngine;

namespace Stage {
	public enum SceneState {
		Stop,
		Play,
		Resolved
	}

	/// <summary>
	/// A staged scene of a set length: Play starts it and it resolves when its time is up.
	/// </summary>
	[AdvancedInspector]
	public class Stage : MonoBehaviour {

		[SerializeField]
		[Inspect]
		float length = 1f;

		float time;
		SceneState state = SceneState.Stop;

		public SceneState State {
			get { return state; }
		}

		public void Play() {
			time = 0;
			state = SceneState.Play;
		}

		void Update() {
			if ( state != SceneState.Play ) {
				return;
			}

			time += Time.deltaTime;
			if ( time >= length ) {
				state = SceneState.Resolved;
			}
		}
	}
}
