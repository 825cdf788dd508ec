/*
 * Pulses a sprite's alpha between 0.5 and 1 once StartBouncing is called and writes the current
 * alpha to the sprite every frame, bouncing or not; resetAlpha stops the pulse at full opacity.
 */
using UnityEngine;

public class BounceAlpha : MonoBehaviour
{
    private SpriteRoot _mySprite;

    private float _alphaBounce;
    private float _alphaAnimation;

    private bool _bouncing;

    // Use this for initialization
    void Start()
    {
        // Start runs once before the first Update, so a sprite passed to setSprite before then is
        // replaced by this object's own SpriteRoot.
        _mySprite = gameObject.GetComponent<SpriteRoot>();
        _alphaBounce = 1f;
        _alphaAnimation = 1f;
    }

    public void resetAlpha()
    {
        _bouncing = false;
        _alphaAnimation = 1f;
        _alphaBounce = 1f;
    }
    
    public void setSprite(SpriteRoot sprite)
    {
        _mySprite = sprite;
    }
    
    public void StartBouncing()
    {
        _bouncing = true;
    }

	// Update is called once per frame
	void Update ()
    {
        if (_bouncing)
        {

            // Bounds are checked before stepping, so alpha can sit just past a bound (e.g. 1.02)
            // for one frame before it is clamped and the direction flips.
            if (_alphaAnimation > 1.0f)
            {
                _alphaAnimation = 1.0f;
                _alphaBounce = -1.0f;
            }
            else if (_alphaAnimation < 0.5f)
            {
                _alphaAnimation = 0.5f;
                _alphaBounce = 1.0f;
            }
            else
            {
                _alphaAnimation += Time.deltaTime * _alphaBounce * 2f;
            }
        }
        Color tmpColor = _mySprite.color;
        tmpColor.a = _alphaAnimation;
        _mySprite.SetColor(tmpColor);
    }
}
