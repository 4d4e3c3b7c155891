/*
 * Asset holding the weighted set of promoted apps that the popup reads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "AdDataScriptable", order = 1)]
public class PromoDataObject : ScriptableObject {
	public PromoDataProbabilitySet adInfo;
}
