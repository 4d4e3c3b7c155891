/*
 * Holds one character skin's settings as serializable data with no behaviour of its own: models
 * for each player, particle colours, rope look, trail, animator, shop rarity and cost, and sound
 * names. Defaults come from the field initialisers, and the player 2 override fields start empty
 * or at their type defaults.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;
using System;

[Serializable]
public class GameSkin
{
	public string name = "Character";
	public GameObject player1Model;
	public GameObject player2Model;
	/// <summary>
	/// Two colours by default, but nothing here checks the array length.
	/// </summary>
	public Color[] puffColors = new Color[2];
	public Color[] explodyBitsColors = new Color[2];
	public Material ropeMat;
	public float ropeWidth = 0.25f;
	public RuntimeAnimatorController playerAnimatorController;
	public Vector2 ropeOffset;
	public SmoothTrail playerTrail;
	public RarityLevel rarity;
	public challengeTypes challengeType;
	public float Cost = 1f;
	public bool ropeNeedsFlip;
	public bool isFree;
	public bool showRopeOnCharSelect;
	public Vector2 UVScrollRate = Vector2.zero;
	public Vector3[] previewRopePositions;
	public float previewRopeWidth;
	public PLAYSIDEBUTTONS myButton = PLAYSIDEBUTTONS.NONE;

	[Header("Overrides for player 2 (Leave blank to use the above values)")]
	public RuntimeAnimatorController playerAnimatorController2;
	public Vector2 ropeOffset2;
	public SmoothTrail playerTrail2;
	public Color[] puffColors2 = new Color[2];
	public Color[] explodyBitsColors2 = new Color[2];

    //Sound Effects
    [Header ("Sound Effects")]
    public string death = "VO_Death";
    public string jump = "Jump";
    public string exert = "VO_Exert";
    public string land = "Land";
    public string impact = "Impact";
    public string pain = "VO_Pain";

    /// <summary>
    /// The player 2 sound names start empty, while the player 1 names above have non-empty
    /// defaults.
    /// </summary>
    public string death2 = String.Empty;
    public string jump2 = String.Empty;
    public string exert2 = String.Empty;
    public string land2 = String.Empty;
    public string impact2 = String.Empty;
    public string pain2 = String.Empty;
}
