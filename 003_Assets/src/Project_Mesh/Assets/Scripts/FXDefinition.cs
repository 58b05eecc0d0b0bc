using UnityEngine;

namespace FX
{
	// An effect asset: Spawn puts a copy of its prefab where the owner is (the prefab cleans itself up, e.g. SelfDestructFX).
	[CreateAssetMenu(menuName = "FX/FX Definition")]
	public class FXDefinition : ScriptableObject
	{
		[SerializeField]
		private GameObject prefab;

		public GameObject Spawn(GameObject owner)
		{
			return Instantiate(prefab, owner.transform.position, owner.transform.rotation);
		}
	}
}
