/*
 * Stores a start-colour range for each particle system and applies the ranges on request.
 * SetColours only edits the stored values, so Recolour must be called afterwards to push them to
 * the systems.
 */
using UnityEngine;

[System.Serializable]
public class PFXColourInfo
{
    public ParticleSystem sys;
    public Color minCol;
    public Color maxCol;
}

public class PFXRecolour : MonoBehaviour
{
	public PFXColourInfo[] colors;

	public void SetColours(Color _minCol, Color _maxCol, int index)
	{
		// A colour with zero alpha leaves the stored value unchanged.
		if (_minCol.a != 0f)
		{
			colors[index].minCol = _minCol;
		}
		if (_maxCol.a != 0f)
		{
			colors[index].maxCol = _maxCol;
		}
	}

	public void Recolour()
	{
		for (int i = 0; i < colors.Length; i++)
		{
            ParticleSystem.MainModule col = colors[i].sys.main;
			col.startColor = new ParticleSystem.MinMaxGradient(colors[i].minCol, colors[i].maxCol);
		}
	}
}
