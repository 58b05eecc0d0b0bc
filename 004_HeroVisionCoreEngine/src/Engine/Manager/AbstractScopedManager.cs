/*
 * Keeps one static instance per manager type in a scene; a later copy destroys its own game object
 * in Awake, and Initialize runs only after Instance is set.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Manager
{
	public abstract class AbstractScopedManager<T> : MonoBehaviour where T : class, new()
	{
		public static T Instance { get; private set; }

		protected abstract void Initialize();

		private void Awake()
		{
			if (Instance != null)
            {
                Debug.LogWarning("[GameplayManager] Cannot have more than one instance of GameplayerManager in the scene!");
                Destroy(gameObject);
                return;
            }
                

			Instance = this as T;
			Initialize();
		}

        protected virtual void OnDestroy()
        {
            // This check stops a destroyed duplicate from clearing the surviving instance.
            if (Instance == this as T)
                Instance = null;
        }
    }
}
