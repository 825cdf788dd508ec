using UnityEngine;

public class ItemThumb : MonoBehaviour {

	
	public Texture2D _thumb;
	// Use this for initialization
	void Awake () {
		// Runs in Awake, so it runs before ChangThumb.Start can swap the texture for a language.
		renderer.material.mainTexture = _thumb;
	}
}
