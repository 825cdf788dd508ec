/*
 * Shows hit points as two stacked bars. On a loss the front bar drops at once and the back bar
 * drains down to it; on a gain the back bar jumps up and the front bar climbs to it. ChangeLife
 * records each value, spawns floating +N or -N text, picks the danger colour and starts a damage
 * pulse. Update moves the lagging bar and runs the pulse and warning blinks through BlinkLifeBar.
 * Objects tagged "Stamina" set the front bar directly on gains too, so the back bar just snaps up
 * to it.
 */
using UnityEngine;

public class LifeBar : MonoBehaviour {

    public GameObject _yellowBar;
    public GameObject _textFeedBack;
    public GameObject _bigTextFeedBack;

    public float _healingBarFactor = 1f;

    private UIProgressBar _myBar;
    private UIProgressBar _myYellowBar;

    private float _amountOfLife;
    private bool _isHealing;

    public bool _blink = true;
    public bool _useDangerColor;
    public float _dangerRatioLow = 0.5f;
    public float _dangerRatioHigh = 0.2f;
    public Color _currentColor;

    public Color _mainColor;
    public Color _colorToFlashNormal;

    public Color _lowDangerColor;
    public Color _colorToFlashLow;
    public float _blinkTimmer1 = 0.3f;

    public Color _highDangerColor;
    public Color _colorToFlashHigh;
    public float _blinkTimmer2 = 0.1f;

    public Color _backBarColor;

    public bool _warningBlink;

    public bool _flipText;

    private float _barRatio;
    private float _timeWrapFactor;

    private float _animationToggleTimmer;
    public float _animationToggleSwitch = 0.1f;
    private float _animationElapsedTime;
    public float _totalAnimationTime = 1f;

    private bool _animatePulse;

    public void Awake()
    {
        // Both bars start full; this needs a UIProgressBar on this object and on _yellowBar.
        _myBar = GetComponent<UIProgressBar>();
        _myBar.Value = 1f;
        _myBar.SetColor(_mainColor);

        _currentColor = _mainColor;

        _myYellowBar = _yellowBar.GetComponent<UIProgressBar>();
        _myYellowBar.Value = 1f;
        _myYellowBar.SetColor(_backBarColor);
    }

    public void ChangeLife(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        // Positive means hit points were lost and negative means gained; _amountOfLife starts at
        // 0, so the first call counts as a gain of the full current value.
        float amountToRemove = _amountOfLife - currentHitPoints;
        
        //Stamina does not count as Healing
        bool isStamina = (this.gameObject.tag == "Stamina") ? true : false;

        if (amountToRemove < 0)
        {
            _isHealing = true;
        }
        else if ((_isHealing) && (_myBar.Value >= _myYellowBar.Value) || isStamina)
        {
            // The test groups as (healing and front bar caught up) or stamina, so a Stamina object
            // leaves the gain state on any call that is not a gain.
            _isHealing = false;
        }

		float currentBarAmount = currentHitPoints / maxHitPoints;

        float diffBarAmount = 0;

        // While healing, the gap is measured from the back bar, which holds the target; otherwise
        // it is measured from the front bar. E.g. max 100, front bar 0.8, new value 60: diff is
        // 0.8 - 0.6 = 0.2.
        if (_isHealing)
        {
            diffBarAmount = _myYellowBar.Value - currentBarAmount;
        }
        else
        {
            diffBarAmount = _myBar.Value - currentBarAmount;
        }

        _amountOfLife = currentHitPoints;

        // Runs on a loss, or on a gain while healing; a call with no change against the compared
        // bar spawns no text and keeps the old drain factor.
        if ((diffBarAmount > 0) || ((diffBarAmount < 0) && (_isHealing)))
        {
            if (!_isHealing)
            {
                _animationElapsedTime = 0;
                _animatePulse = true;
            }

            // Stamina objects show text only for losses; other objects show it for gains as well.
            if (amountToRemove > 0 || !isStamina)
            {
                GameObject feedbackObject;

                if (useBigTextFeedback)
                {
                    feedbackObject = Instantiate(_bigTextFeedBack, Vector3.zero, Quaternion.identity) as GameObject;
                }
                else
                {
                    feedbackObject = Instantiate(_textFeedBack, Vector3.zero, Quaternion.identity) as GameObject;
                }

                feedbackObject.transform.parent = gameObject.transform;
                feedbackObject.transform.localPosition = Vector3.zero;
                feedbackObject.transform.localRotation = Quaternion.identity;

                if (_flipText)
                {
                    feedbackObject.transform.Rotate(0, 0, 180f);
                }

                // Gains are placed at the back bar, where the new value is already drawn; the
                // amount is truncated, so a gain of 2.7 shows +2.
                if (amountToRemove <= 0)
                {
                    Vector3[] yellowBarVertices = _myYellowBar.GetVertices();

                    feedbackObject.transform.localPosition = (yellowBarVertices[2] + yellowBarVertices[3]) / 2f;

                    amountToRemove *= -1;
                    feedbackObject.GetComponentInChildren<TextFeedback>().SetText("+" + (int)amountToRemove);
                    feedbackObject.GetComponentInChildren<TextFeedback>().GetComponent<SpriteText>().Color = Color.blue;
                }
                else
                {
                    Vector3[] barVertices;
                    if (_isHealing)
                    {
                        barVertices = _myYellowBar.GetVertices();
                    }
                    else
                    {
                        barVertices = _myBar.GetVertices();
                    }

                    feedbackObject.transform.localPosition = (barVertices[2] + barVertices[3]) / 2f;
                    feedbackObject.GetComponentInChildren<TextFeedback>().SetText("-" + ((int)amountToRemove).ToString());
                    feedbackObject.GetComponentInChildren<TextFeedback>().GetComponent<SpriteText>().Color = Color.red;
                }

                feedbackObject.GetComponentInChildren<TextFeedback>().Show();
                feedbackObject.GetComponentInChildren<SpriteText>().renderCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            }

            // This sets the back bar's drain speed in Update: a 0.2 loss drains at 0.7 / 0.3 *
            // 0.2, about 0.47 per second, closing the gap in about 0.43 s, so bigger hits drain
            // faster.
            _timeWrapFactor = diffBarAmount;
        }

        // On a gain only the back bar moves here; the front bar climbs to it in Update.
        if (_isHealing && !isStamina)
        {
            _myYellowBar.Value = currentBarAmount;
        }
        else
        {
            _myBar.Value = currentBarAmount;
        }


        _barRatio = currentHitPoints / maxHitPoints;
        
        // _dangerRatioLow is the higher threshold (0.5 by default) and _dangerRatioHigh the lower
        // one (0.2). Without _useDangerColor, a ratio at or below _dangerRatioLow keeps whatever
        // colour was set before.
        if (_barRatio > _dangerRatioLow)
        {
            _currentColor = _mainColor;
        }

        if (_useDangerColor)
        {
            if (_barRatio > _dangerRatioHigh
                && _barRatio <= _dangerRatioLow)
            {
                _currentColor = _lowDangerColor;
            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                _currentColor = _highDangerColor;
            }
        }
        _myBar.SetColor(_currentColor);
    }

    public void Update()
    {
        //Remove Healing if isStamina
        bool isStamina = (this.gameObject.tag == "Stamina") ? true : false;
        // The front bar climbs by 1/30 of a bar per second times _healingBarFactor, so with factor
        // 1 an empty-to-full climb takes 30 s; once it passes the back bar it is clamped and
        // healing ends.
        if (_isHealing && !isStamina)
        {
            if (_myBar.Value < _myYellowBar.Value)
            {
                _myBar.Value += Time.deltaTime / 30f * _healingBarFactor;
            }
            else if (_myBar.Value > _myYellowBar.Value)
            {
                _myBar.Value = _myYellowBar.Value;
                _isHealing = false;
            }
        }
        else
        {
            if (_myYellowBar.Value > _myBar.Value)
            {
                _myYellowBar.Value -= .7f * (Time.deltaTime / 0.3f) * _timeWrapFactor;
            }
            else if (_myYellowBar.Value < _myBar.Value)
            {
                _myYellowBar.Value = _myBar.Value;
            }
        }

        // The damage pulse toggles colour every _animationToggleSwitch seconds until
        // _totalAnimationTime has passed, then restores _currentColor; with _blink false it never
        // runs.
        if (_animatePulse && _blink)
        {
            _animationElapsedTime += Time.deltaTime;

            _animationToggleTimmer += Time.deltaTime;
            
            if (_animationToggleTimmer > _animationToggleSwitch)
            {
                _animationToggleTimmer = 0;
                BlinkLifeBar();
            }

            if (_animationElapsedTime >= _totalAnimationTime)
            {
                _myBar.SetColor(_currentColor);
                _animatePulse = false;
            }
        }

        // The warning blink shares both timers with the pulse and has no end time. It does not
        // toggle above _dangerRatioLow; below that, it toggles every _blinkTimmer1 in the low band
        // or every _blinkTimmer2 in the high band.
        if (_warningBlink)
        {
            _animationElapsedTime += Time.deltaTime;

            _animationToggleTimmer += Time.deltaTime;

            if (_barRatio > _dangerRatioHigh
                && _barRatio <= _dangerRatioLow)
            {
                if (_animationToggleTimmer > _blinkTimmer1)
                {
                    _animationToggleTimmer = 0;
                    BlinkLifeBar();
                }
            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                if (_animationToggleTimmer > _blinkTimmer2)
                {
                    _animationToggleTimmer = 0;
                    BlinkLifeBar();
                }
            }
        }
    }

    private void BlinkLifeBar()
    {
        // Alternates between _currentColor and a flash colour chosen by band; at exactly
        // _dangerRatioLow the normal flash is used here, while ChangeLife treats that ratio as the
        // low-danger band.
        if (_myBar.Color == _currentColor)
        {
            if (_barRatio >= _dangerRatioLow)
            {
                _myBar.SetColor(_colorToFlashNormal);
            }
            else if (_barRatio > _dangerRatioHigh 
                && _barRatio <= _dangerRatioLow)
            {
                _myBar.SetColor(_colorToFlashLow);
            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                _myBar.SetColor(_colorToFlashHigh);
            }
        }
        else
        {
            _myBar.SetColor(_currentColor);
        }
    }

    public void setFullLife(float maxHitPoints)
    {
        // maxHitPoints is not read, and _amountOfLife and the colour stay unchanged, so the next
        // ChangeLife still measures from the last value it was given.
        _myBar.Value = 1f;
        _myYellowBar.Value = 1f;
    }
}
