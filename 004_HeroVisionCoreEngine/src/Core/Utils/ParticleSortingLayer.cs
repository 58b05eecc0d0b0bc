/*
 * On Start, moves the renderer of each active ParticleSystem on this object and its children to
 * the "ParticleUI" sorting layer.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Utils
{
	public class ParticleSortingLayer : MonoBehaviour 
	{

		void Start ()
		{
			var particules = gameObject.GetComponentsInChildren<ParticleSystem> ();
			for (var i = 0; i < particules.Length; i++) {
				particules [i].GetComponent<Renderer> ().sortingLayerName = "ParticleUI";
			}
		}
	}	
}
