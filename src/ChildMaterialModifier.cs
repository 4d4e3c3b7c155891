/*
 * Sets "_Color" on each renderer that GetComponentsInChildren finds under the given transform, the
 * transform itself included. Reading .material gives each renderer its own material instance, so
 * renderers that share the material elsewhere keep their colour.
 */
using UnityEngine;

public class ChildMaterialModifier : MonoBehaviour {

	public static void ChangeChildMaterialColour(Transform parentObject, Color col){
		Renderer[] renderers = parentObject.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++){
			Material material = renderers[i].material;
			material.SetColor("_Color",col);
			renderers[i].material = material;
		}
	}
}
