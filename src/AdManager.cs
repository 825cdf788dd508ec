/*
 * Wraps CAdManager in a scene component. Awake records the instance, converts the rotation time to
 * milliseconds and initializes CAdManager. Update pumps CAdManager every frame, and OnDestroy
 * clears the instance and tears CAdManager down. The show, hide and visibility calls forward
 * directly to CAdManager.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {
    private static AdManager _instance;
    private bool isVisible;
    private float lastUpdate;
    private float currentTime;
    private static bool useDensity = true;
    /// <summary>
    /// Given in seconds. Awake converts it to whole milliseconds, so 15 becomes 15000.
    /// </summary>
    private static float rotationTime = 15f;
    public static AdManager Instance {
        get {
            // Unity's bool conversion also treats a destroyed component as false, so a stale
            // reference falls back to a scene search.
            if(_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(AdManager)) as AdManager;
            }
            return _instance;
        }
    }

    void Update () {
        UpdateAds();
    }

    void OnDestroy() {
        _instance = null;
        CAdManager.Destroy();
    }

	public void Awake () {
        _instance = this;

        // Set rotation time
        CAdManagerConfig.AdRotationTime = (uint)(rotationTime * 1000);

        CAdManager.Init();
	}

    // Properties
    public bool IsVisible() {
        return CAdManager.IsVisible();
    }

    // Public
    public void ShowAds() {
        CAdManager.ShowAd(CAdManager.AdType.AD_TYPE_TEXT_DISPLAY, CAdManager.AdPosition.BOTTOM);
    }

    public void HideAds() {
        CAdManager.HideAd();
    }

    public void UpdateAds() {
        CAdManager.Update();
    }
}
