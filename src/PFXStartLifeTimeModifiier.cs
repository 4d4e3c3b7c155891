/*
 * Outside a PlayerObject hierarchy, this rescales particle start sizes every frame from the
 * parent's world X scale. Under a PlayerObject, the component destroys itself in Start.
 */
using UnityEngine;

public class PFXStartLifeTimeModifiier : MonoBehaviour
{
	[System.Serializable]
	public class PFXModification
	{
        public ParticleSystem PFX;
		public float startSize;
		[HideInInspector]
		public float defaultSize;
	}

	[SerializeField]
	private PFXModification[] myPFX;

	private void Start()
	{
		if (GetComponentInParent<PlayerObject>() != null)
		{
			Destroy(this);
			return;
		}
		for (int i = 0; i < myPFX.Length; i++)
		{
			myPFX[i].defaultSize = myPFX[i].startSize;
		}
	}

	private void Update()
	{
		if (GetComponentInParent<PlayerObject>() == null)
		{
			for (int i = 0; i < myPFX.Length; i++)
			{
				// Example: startSize 2 with parent lossyScale.x 4 gives 2 * 4 / 2 = 4.
				myPFX[i].PFX.startSize = myPFX[i].defaultSize * transform.parent.lossyScale.x / 2f;
			}
		}
	}
}
