/*
 * Fills a reusable popup window from a PopupInfo and plays its panel transitions. SetInfo records
 * the popup id and places icon prefabs looked up in PopupManager.Instance.Icons. It then copies
 * the title, message and button labels and wires each button to the script and method named in the
 * PopupInfo. Last, it shows one, two or three buttons according to how many labels were supplied.
 * CentralizeButton reads the id stored at the start of SetInfo. PlayTransition drives every panel
 * in _animatedPanels and, when dismissing, ties closing to PopupManager.
 */
using UnityEngine;

public class PopupControl : MonoBehaviour
{
    private int _popupID;
    public Transform _iconOne;
    public Transform _iconTwo;
    public UIButton _buttonOne;
    public UIButton _buttonTwo;
    public UIButton _buttonThree;
    public UIButton _buttonCancel;
    public SpriteText _titleLabel;
    public SpriteText _msgLabel;
    public SpriteText _buttonOneLabel;
    public SpriteText _buttonTwoLabel;
    public SpriteText _buttonThreeLabel;

    /// <summary>
    /// Overwritten by PopupInfo.IsAnimated on every SetInfo call.
    /// </summary>
    public bool _hasTransitionAnimation = false;
    public UIPanel[] _animatedPanels;
    public bool HasTransitionAnimation
    {
        get
        {
            return _hasTransitionAnimation;
        }
        set
        {
            _hasTransitionAnimation = value;
        }
    }

    public int PopupID
    {
        get { return _popupID; }
    }

    public void Awake()
    {
    }

    /// <summary>
    /// This method will set everything on the popup, before show it.
    /// </summary>
    public void SetInfo(PopupInfo popupInfo)
    {
        _popupID = popupInfo.PopupID;

        #region Set icons
        // Inserting icons, if any.
        if (_iconOne != null)
        {
            // An id of 0 or below means no icon; a positive id indexes PopupManager.Instance.Icons
            // and must be within its range.
            if (popupInfo.IconOneID > 0)
            {
                // The icon one node is deactivated along with its current children before the new
                // icon is parented to it. With no id, the node is shown again, which restores it
                // after an earlier popup.
                _iconOne.gameObject.SetActiveRecursively(false);
                GameObject icon = Instantiate(PopupManager.Instance.Icons[popupInfo.IconOneID].WindowIcon) as GameObject;
                icon.transform.localPosition = Vector3.zero;

                Utils.SetParent(icon.transform, _iconOne);
            }
            else
            {
                _iconOne.gameObject.SetActiveRecursively(true);
            }
        }

        // Unlike icon one, icon two has no branch for a missing id, so its node is left as it is.
        if (_iconTwo != null && popupInfo.IconTwoID > 0)
        {
            GameObject icon = Instantiate(PopupManager.Instance.Icons[popupInfo.IconTwoID].WindowIcon) as GameObject;
            icon.transform.localPosition = Vector3.zero;

            Utils.SetParent(icon.transform, _iconTwo);
        }
        #endregion

        #region Set Transition animation
        _hasTransitionAnimation = popupInfo.IsAnimated;
        #endregion

        #region Set title, message and button labels. Also set correct event to buttons.
        // Formating the text
        if (popupInfo.Title != null && _titleLabel != null)
        {
            _titleLabel.Text = popupInfo.Title;
        }
        if (popupInfo.Message != null && _msgLabel != null)
        {
            _msgLabel.Text = popupInfo.Message;
        }
        // A null label leaves the previous text and callback in place. A button's callback is
        // rewired only when both its label text and its SpriteText are present.
        if (popupInfo.ButtonOneLabel != null && _buttonOneLabel != null)
        {
            _buttonOneLabel.Text = popupInfo.ButtonOneLabel;

            _buttonOne.scriptWithMethodToInvoke = popupInfo.ButtonOneScriptToInvoke;
            _buttonOne.methodToInvoke = popupInfo.ButtonOneMethodToInvoke;
        }
        if (popupInfo.ButtonTwoLabel != null && _buttonTwoLabel != null)
        {
            _buttonTwoLabel.Text = popupInfo.ButtonTwoLabel;

            _buttonTwo.scriptWithMethodToInvoke = popupInfo.ButtonTwoScriptToInvoke;
            _buttonTwo.methodToInvoke = popupInfo.ButtonTwoMethodToInvoke;
        }
        if (popupInfo.ButtonThreeLabel != null && _buttonThreeLabel != null)
        {
            _buttonThreeLabel.Text = popupInfo.ButtonThreeLabel;

            _buttonThree.scriptWithMethodToInvoke = popupInfo.ButtonThreeScriptToInvoke;
            _buttonThree.methodToInvoke = popupInfo.ButtonThreeMethodToInvoke;
        }

        // Without a cancel script the cancel button is hidden; with one, it stays in whatever
        // shown or hidden state it already had.
        if (popupInfo.ButtonCancelScriptToInvoke != null && _buttonCancel != null)
        {
            _buttonCancel.scriptWithMethodToInvoke = popupInfo.ButtonCancelScriptToInvoke;
            _buttonCancel.methodToInvoke = popupInfo.ButtonCancelMethodToInvoke;
        }
        else if (_buttonCancel != null)
        {
            _buttonCancel.Hide(true);
        }
        #endregion

        #region Set user visible buttons
        // numButtons counts PopupInfo labels only; whether the label components are assigned does
        // not change it.
        int numButtons = 0;
        if (popupInfo.ButtonOneLabel != null) numButtons++;
        if (popupInfo.ButtonTwoLabel != null) numButtons++;
        if (popupInfo.ButtonThreeLabel != null) numButtons++;

        // Buttons fill in order. One label shows button one alone and centred, two show buttons
        // one and two, and three show all. Labels should therefore be supplied from button one
        // upward. All three show again first, for a popup filled before with fewer labels.
        SetButtonActiveState(_buttonOne, true);
        SetButtonActiveState(_buttonTwo, true);
        SetButtonActiveState(_buttonThree, true);
        switch (numButtons)
        {
            // No labels: all three buttons are hidden.
            case 0:
                SetButtonActiveState(_buttonOne, false);
                SetButtonActiveState(_buttonTwo, false);
                SetButtonActiveState(_buttonThree, false);
                break;
            case 1:
                SetButtonActiveState(_buttonTwo, false);
                SetButtonActiveState(_buttonThree, false);
                CentralizeButton(_buttonOne);
                break;
            // Two labels keep buttons one and two at their authored positions; only the
            // single-button case is moved.
            case 2:
                SetButtonActiveState(_buttonThree, false);
                break;
            // Three labels: all three stay shown from the reset above.
            default:
                break;
        }
        #endregion
    }

    private void SetButtonActiveState(UIButton button, bool active)
    {
        // Unity's bool conversion makes this skip buttons that are unassigned or destroyed.
        if (button)
            button.gameObject.SetActiveRecursively(active);
    }

    private void CentralizeButton(UIButton button)
    {
        // The prestitial popup keeps its single button at its authored position.
        if (PopupID == (int)PopupManager.PopupType.Presitial)
        {
            return;
        }

        // Only x changes: the button moves to x 0 in its parent's local space and keeps y and z,
        // so (-120, -80, 0) becomes (0, -80, 0).
        Vector3 pos = button.transform.localPosition;
        button.transform.localPosition = new Vector3(0, pos.y, pos.z);
    }

    public void PlayTransition(UIPanelManager.SHOW_MODE mode)
    {
        // An empty _animatedPanels makes this a no-op.
        foreach (var panel in _animatedPanels)
        {
            // For a dismiss, each panel gets PopupManager.Instance.CloseByWindowManager as a
            // temporary transition delegate before its transition starts, so with several panels
            // it is registered once per panel.
            if (mode == UIPanelManager.SHOW_MODE.DismissForward)
                panel.AddTempTransitionDelegate(PopupManager.Instance.CloseByWindowManager);
            panel.StartTransition(mode);
        }
    }
}
