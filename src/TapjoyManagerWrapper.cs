/*
 * Links the TapjoyAndroid offer wall to the player's hard currency. Awake starts the SDK with
 * per-language credentials and asks for the point balance; Start subscribes to the earned-points
 * and spend-failed events. Earned points are credited and saved, then spent on the SDK side. The
 * private fields remember the last amount and the times of events, so repeated arrivals or failed
 * spends can be reversed by deducting the credit again.
 */
using UnityEngine;

public class TapjoyManagerWrapper : MonoBehaviour {

	private int _receivedPoints;
	private int _numberOfTimesReceived;
	private float _lastTimeReceived;
	private float _lastTimeSpendFailed;
	
	/// <summary>
	/// Chosen once during static initialisation from GameVersion.curLanguage: one value for TW, one
	/// for JP, one for any other language.
	/// </summary>
	public static string _applicationID = GameVersion.curLanguage == GameVersion.Language.TW ? "YOUR_TAPJOY_APP_ID_1" : (GameVersion.curLanguage == GameVersion.Language.JP ? "YOUR_TAPJOY_APP_ID_2" : "YOUR_TAPJOY_APP_ID_3");
	public static string _secretKey = GameVersion.curLanguage == GameVersion.Language.TW ? "YOUR_TAPJOY_SECRET_KEY_1" : (GameVersion.curLanguage == GameVersion.Language.JP ? "YOUR_TAPJOY_SECRET_KEY_2" : "YOUR_TAPJOY_SECRET_KEY_3");
	/// <summary>
	/// Set once Awake has called init; nothing in this class resets it.
	/// </summary>
	public static bool tapjoyInit = false;

	private void Awake() {
		
		TapjoyAndroid.init(_applicationID, _secretKey, false);	
		TapjoyAndroid.getTapPoints();
		tapjoyInit = true;
		
		_receivedPoints = 0;
		_numberOfTimesReceived = 0;
		_lastTimeReceived = 0.0f;
		_lastTimeSpendFailed = 0.0f;
	}
	
	
	// Use this for initialization
	void Start () {
		TapjoyAndroidManager.earnedTapPointsEvent += TapPointsReceived;  
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent += SpendTapPointsFailed;
	}
	
	void OnDestroy() {
	}
	
    public void ShowOffers() {
		TapjoyAndroid.showOffers();
	}
	
	#region Tapjoy Callbacks
	// this method is called when the user earns virtual currency
	public void TapPointsReceived(string strPoints) {
		int points = int.Parse(strPoints);
		if (points <= 0) {
			return;
		}

		if (GameManager.Instance != null) {
			GameManager.Instance.PlayerProfile.AddHardCurrency(points, "Tapjoy");
			
			if (GameManager.Instance.SaveImmediately()) {
				// Spend the points
				TapjoyAndroid.spendTapPoints(points);
				Debug.Log("[TJ] Tapjoy Spend points:" + points);
				if (_receivedPoints == points) {
					if (Time.time - _lastTimeReceived < 0.5f) {
						GameManager.Instance.PlayerProfile.AddHardCurrency(-points, "Tapjoy Failed");
						GameManager.Instance.SaveImmediately();
						_numberOfTimesReceived += 1;
					} else {
						_numberOfTimesReceived = 0;
					}
				} else {
					_numberOfTimesReceived = 0;
				}
				_lastTimeReceived = Time.time;
				_receivedPoints = points;
				
				// Lets an open store refresh its currency display.
				GameObject storeObject = GameObject.Find("StoreController");
				if (storeObject != null && storeObject.GetComponent<StoreController>()) {
					storeObject.GetComponent<StoreController>().PlayerStatsChanged();
				}
			}
		}
	}
	
	// For testing purposes only (awards points)
	public void AwardPoints() {
		// Asks the SDK to award a fixed 20 points.
		TapjoyAndroid.awardTapPoints(20);
	}
	
	/// <summary>
	/// Stores the failed amount in _receivedPoints, which TapPointsReceived also compares against.
	/// A positive failure arriving more than 0.5 s after the last one deducts the amount while the
	/// count is at most 3. A failure within 0.5 s resets the count without deducting; for example,
	/// failures of 10 at t=2.0 and t=2.3 deduct once.
	/// </summary>
	public void SpendTapPointsFailed(string points) {
		_receivedPoints = int.Parse(points);	
		Debug.Log("[TJ] Tapjoy Spend points failed:" + _receivedPoints);
		if (GameManager.Instance != null) {
			if (_receivedPoints > 0 && _numberOfTimesReceived <= 3) {
				if (Time.time - _lastTimeSpendFailed > 0.5f) {
					GameManager.Instance.PlayerProfile.AddHardCurrency(-_receivedPoints, "Tapjoy Failed");
					GameManager.Instance.SaveImmediately();
					_numberOfTimesReceived += 1;
				} else {
					_numberOfTimesReceived = 0;
				}
			} else {
				if (Time.time - _lastTimeSpendFailed > 0.5f) {
					_numberOfTimesReceived = 0;
				}
			}
		}
		// Updated on every failure, even when no GameManager exists.
		_lastTimeSpendFailed = Time.time;
	}
	#endregion
}
