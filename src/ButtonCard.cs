/*
 * Shows a card's title, subtitle and value labels selectively. Awake hides all three renderers,
 * then one of the Setup overloads turns on only the labels that fit the case. Any label may be
 * unassigned, so every access is null-checked.
 */
using UnityEngine;

public class ButtonCard : MonoBehaviour {

	public SpriteText _lblTitle;
	public SpriteText _lblSubTitle;
	public SpriteText _lblValue;
	
	public void Awake()
	{
		HideComponents();
	}
	
	public void HideComponents() {
		if (_lblTitle != null) {
			_lblTitle.renderer.enabled = false;
		}
		if (_lblSubTitle != null) {
			_lblSubTitle.renderer.enabled = false;
		}
		if (_lblValue != null) {
			_lblValue.renderer.enabled = false;
		}
	}

	/// <summary>
	/// This overload does nothing without a value label. A positive value shows the title plus the
	/// value, prefixed "&lt;" when isHc is true and "&gt;" otherwise (isHc false, val 5 gives
	/// "&gt;5"). Zero or a negative value shows only the subtitle.
	/// </summary>
	public void Setup(bool isHc, int val) {
        if (_lblValue != null) {
            if (val > 0) {
				if (_lblTitle != null) {
                	_lblTitle.renderer.enabled = true;	
				}
                if (isHc) {
                    _lblValue.Text = "<" + val.ToString();    
                } else {
                    _lblValue.Text = ">" + val.ToString();
                }
                _lblValue.renderer.enabled = true;
            } else if (_lblSubTitle != null) {
                _lblSubTitle.renderer.enabled = true;
            }
        }
    }
	
	/// <summary>
	/// Replaces the title text and reveals it; the other labels keep whatever visibility they
	/// already had.
	/// </summary>
	public void Setup(string text) {
        if (_lblTitle != null) {
            _lblTitle.Text = text;
            _lblTitle.renderer.enabled = true;
        }
    }
	
	public void Setup() {
		if (_lblTitle != null) {
			_lblTitle.renderer.enabled = true;
		}
	}
}
