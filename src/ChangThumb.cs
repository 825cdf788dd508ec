/*
 * Swaps an item thumbnail's texture by language: SPANISH takes thumbs[0], PORUGESE takes
 * thumbs[1], and any other language keeps the texture already assigned.
 */
using UnityEngine;

public class ChangThumb : MonoBehaviour {
	
	public Texture2D[] thumbs;
	
    // Use this for initialization
    void Start () {
		ItemThumb itemThumb = gameObject.GetComponent<ItemThumb>();
		if( itemThumb )
		{
			switch (GameVersion.curLanguageText)
	        {
	            case GameVersion.Language.SPANISH:
	                // Start runs after ItemThumb.Awake, so this assignment replaces the texture
	                // set there.
	                itemThumb.renderer.material.mainTexture = thumbs[0];
	                break;
	            case GameVersion.Language.PORUGESE:
	                itemThumb.renderer.material.mainTexture = thumbs[1];
	                break;
	            default:
	                break;
	        }
		}
	}
    // Update is called once per frame
    void Update () {
	
	}
}
