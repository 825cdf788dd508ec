/*
 * Tints the object's text or sprite from the ViolenceEnabled pref: gray when it is 1, dark red
 * otherwise. Awake colors only the first of SpriteText, PackedSprite and SimpleSprite it finds.
 * Each frame, Update rechecks the pref and recolors the first of them, in that order, whose color
 * is the opposite tint, so any other color set on a component is left alone.
 */
using UnityEngine;

public class ViolenceControlEnabler : MonoBehaviour {

    private Color _redColor;
    private Color _grayColor;

    private void Awake()
    {
        // ConsistentColor compares component colors against these two fields, so changing them
        // changes which colors count as tints.
        _redColor = new Color(0.625f, 0, 0);
        _grayColor = new Color(0.3f, 0.3f, 0.3f);

        SpriteText st = GetComponent<SpriteText>();
        PackedSprite ps = GetComponent<PackedSprite>();
        SimpleSprite ss = GetComponent<SimpleSprite>();

        Color color;
        // GetInt returns 0 for a missing key, so an unset pref gives red.
        if (PlayerPrefs.GetInt("ViolenceEnabled") == 1)
        {
            color = _grayColor;
        }
        else
        {
            color = _redColor;
        }

        if (st != null)
        {
            st.Color = color;
        }
        else if (ps != null)
        {
            ps.Color = color;
        }
        else if (ss != null)
        {
            ss.Color = color;
        }
    }

    public void Update()
    {
        SpriteText st = GetComponent<SpriteText>();
        PackedSprite ps = GetComponent<PackedSprite>();
        SimpleSprite ss = GetComponent<SimpleSprite>();

        Color color;
        if (PlayerPrefs.GetInt("ViolenceEnabled") == 1)
        {
            color = _grayColor;
        }
        else
        {
            color = _redColor;
        }

        // When the SpriteText exists but its color is consistent, the chain moves on to check
        // PackedSprite and then SimpleSprite.
        if (st != null && !ConsistentColor(st.Color))
        {
            st.Color = color;
        }
        else if (ps != null && !ConsistentColor(ps.Color))
        {
            ps.Color = color;
        }
        else if (ss != null && !ConsistentColor(ss.Color))
        {
            ss.Color = color;
        }
    }

    private bool ConsistentColor(Color col)
    {
        int violencePrefs = PlayerPrefs.GetInt("ViolenceEnabled");
        // A mismatch is red while the pref is 1, or gray while it is anything else, as in Awake.
        if ((col == _redColor && violencePrefs == 1) || (col == _grayColor && violencePrefs != 1))
        {
            // False means the color must be replaced. Any color other than the two tints counts as
            // consistent and is kept.
            return false;
        }
        else
        {
            return true;
        }
    }
} 
