/*
 * Grabs the renderer's material instance at Start, then writes Z into its render queue every
 * frame, so Z edits apply live.
 */
using UnityEngine;

public class MaterialOrder:MonoBehaviour
{
	public Material material;
	public int Z;
	private MeshRenderer mr;
	void Start ()
	{
		mr = GetComponent<MeshRenderer> ();
		if (mr != null) {
			material = mr.material;
		}
	}
	
	void Update ()
	{
		if (material != null) {
			material.renderQueue = Z;
		}
	}
}
