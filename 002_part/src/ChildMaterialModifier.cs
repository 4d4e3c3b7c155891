using UnityEngine;

public class ChildMaterialModifier : MonoBehaviour {

	public static void ChangeChildMaterialColour(Transform parentObject, Color col){
		Renderer[] temp = parentObject.GetComponentsInChildren<Renderer>();
		int size = temp.Length;
		for(int i = 0; i < temp.Length; i++){
			// Renderer.material gives a per-renderer instance, so shared materials on other
			// objects are not recoloured.
			Material tempMat = temp[i].material;
			tempMat.SetColor("_Color",col);
			temp[i].material = tempMat;
		}
	}
}
