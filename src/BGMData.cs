/*
 * Holds a display label and a background music clip; the clip is read through AssetId.Resolve
 * together with a hidden id string.
 */
using UnityEngine;

public class BGMData : ScriptableObject
{
	public string _backgroundMusicLabel;
	[Late] public AudioClip _backgroundMusic;

	[HideInInspector]
	public string _backgroundMusicId;
	
	public string BackgroundMusicLabel{ get{return _backgroundMusicLabel;}}
	public AudioClip BackgroundMusic{ get{return AssetId.Resolve(_backgroundMusic, _backgroundMusicId);}}
	
}
