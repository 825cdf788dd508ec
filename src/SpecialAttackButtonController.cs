/*
 * Drives a special-attack button made of a fill bar, a level number and one object per level.
 * setBarValues sets the fill and level; on a level change it calls triggerNewLevel to swap the
 * visible level object and, when the level rises, to show and animate the focus sprites. Update
 * rewrites the number text only on frames where the level differs from the previous frame.
 * setEnableButton sets full or half alpha, and restoreState reapplies level visibility and hidden
 * focus.
 */
using UnityEngine;

public class SpecialAttackButtonController : MonoBehaviour {

    public GameObject _focusObject;
    public GameObject _blinkObject;
    public GameObject[] _barLevels;
    public Color[] _TextLevelColors;
    public GameObject _progressBarObject;
    public GameObject _progressBarNumberObject;

    public GameObject _focusInSprite;

    //Local references
    private UIProgressBar _progressBar;
    private SpriteText _progressBarNumber;

    private float _barMaxAmount;
    private float _barCurrentAmount;
    private int _previousBarLevel;
    private int _barLevel;

    private bool _hiddenFocus;

    void Awake()
    {
        _barMaxAmount = 0f;
        _barCurrentAmount = 0f;
        _progressBarNumber = _progressBarNumberObject.GetComponent<SpriteText>();

        // The loop starts at 1, leaving level 0's object as the only one active.
        for (int i = 1; i < _barLevels.Length; i++)
        {
            _barLevels[i].SetActiveRecursively(false);
        }

        _progressBar = _progressBarObject.GetComponent<UIProgressBar>();
        _progressBar.Value = 0f;
        _barLevel = 0;
        _progressBarNumber.Text = _barLevel.ToString();

        _hiddenFocus = true;
        _blinkObject.GetComponent<Renderer>().enabled = false;
        _focusInSprite.GetComponent<Renderer>().enabled = false;
    }
    void Start()
    {
        
    }

    void Update()
    {
        if (_previousBarLevel != _barLevel)
        {
            _progressBarNumber.Text = _barLevel.ToString();
        }

        // setBarValues changes _barLevel, so the new number appears on the next Update.
        _previousBarLevel = _barLevel;

    }
    public void restoreState()
    {
        for (int i = 0; i < _barLevels.Length; i++)
        {
            _barLevels[i].SetActiveRecursively(false);
        }

        // Reactivates the current level object, which also covers level changes made while this
        // object was inactive and triggerNewLevel did nothing.
        _barLevels[_barLevel].SetActiveRecursively(true);

        if (_hiddenFocus)
        {
            _blinkObject.GetComponent<Renderer>().enabled = false;
            _focusInSprite.GetComponent<Renderer>().enabled = false;
        }
    }
    public void setEnableButton(bool enabled)
    {
        if (enabled)
        {
            _barLevels[_barLevel].GetComponent<PackedSprite>().PlayAnim("enable");
            Color c = _progressBar.color;
            c.a = 1f;
            _progressBar.SetColor(c);
            c = _progressBarNumber.Color;
            c.a = 1f;
            _progressBarNumber.SetColor(c);
        }
        else
        {
            _barLevels[_barLevel].GetComponent<PackedSprite>().PlayAnim("disable");

            Color c = _progressBar.color;
            c.a = 0.5f;
            _progressBar.SetColor(c);
            c = _progressBarNumber.Color;
            c.a = 0.5f;
            _progressBarNumber.SetColor(c);
        }
    }
    public void triggerNewLevel(int newLevel, bool lvlUp)
    {
        if (gameObject.active)
        {
            // _barLevel still holds the old level here, because setBarValues overwrites it only
            // after this call.
            _barLevels[_barLevel].SetActiveRecursively(false);
            _barLevels[newLevel].SetActiveRecursively(true);

            PackedSprite filledLayer = _progressBar.filledLayers[0] as PackedSprite;
            // Levels 0 and 1 both use animation 0, and level n uses n - 1; e.g. level 3 plays
            // filled animation 2.
            int animId = newLevel;
            if (animId > 0)
            {
                animId--;
            }
            filledLayer.PlayAnim(animId);

            // Dropping a level only swaps objects; the focus sprites keep their current state.
            if (lvlUp)
            {
                _hiddenFocus = false;
                _blinkObject.GetComponent<Renderer>().enabled = true;
                _focusInSprite.GetComponent<Renderer>().enabled = true;

                Animation[] anims = _focusObject.GetComponentsInChildren<Animation>();

                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].Play();
                }
            }
        }
    }
    public void setBarValues(float currentAmount, float maxAmount, int barLevel)
    {
       _barCurrentAmount = currentAmount;
       _barMaxAmount = maxAmount;

       if (_barLevel != barLevel)
       {
           if (_barLevel < barLevel)
                triggerNewLevel(barLevel, true);
           else
                triggerNewLevel(barLevel, false);
       }

       _barLevel = barLevel;
       int animId = _barLevel;
       if (animId > 0)
       {
           animId--;
       }

       // Uses the same level-to-index mapping, so level 3 takes _TextLevelColors[2].
       _progressBarNumberObject.GetComponent<SpriteText>().color = _TextLevelColors[animId];
       // E.g. 30 of 120 gives 0.25; a maxAmount of 0 makes the float division infinite or NaN.
       _progressBar.Value = _barCurrentAmount / _barMaxAmount;
    }
}
