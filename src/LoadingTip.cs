/*
 * Puts a title and a body text on a loading tip's two labels; both labels must be assigned.
 */
using UnityEngine;

public class LoadingTip : MonoBehaviour {
	
	public SpriteText _tipTitle;
	public SpriteText _tipText;
	
	public void SetTip(string title, string text) {
		_tipTitle.Text = title;
		_tipText.Text = text;
	}
}
