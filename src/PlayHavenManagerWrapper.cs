/*
 * Keeps one persistent object that shows ad-network interstitials at set points in the game and
 * reports what the player did with them. Awake registers the instance, subscribes to the Tapjoy
 * featured-app load event, sets the PlayHaven token and secret by game language, adds a
 * PlayHavenManager and opens notifications. Each Show method checks its inspector flag, records a
 * caller and flow label, then requests content for a fixed placement name. OnPlayHavenEvent later
 * reads those labels to send "Clicked" or "Dismissed" to FlurryManager, so the labels describe the
 * most recent request.
 */
using UnityEngine;
using System.Collections;
using System;
using PlayHaven;

public class PlayHavenManagerWrapper : MonoBehaviour {
		// number of defeats player can have before showing PlayHaven Interstitial
		public int _numberOfDefeatsToShow = 2;

		public int DefeatsInTutorialToShow{
			get {
				return _numberOfDefeatsToShow;
			}
		}
		
		//Show interstitial on a launch home screen
		public bool _showOnLaunch = true;
	
		//Show interstitial on process of rent briony or unlock darni on store
		public bool _showOnStore = true;
	
		//Show interstitial on process of buy gold on the bank
		public bool _showOnBank = true;
	
		//Show interstitial when player access 'More Games'
		public bool _showOnMoreGames = true;

		//Show interstitial on a end tournament screen
		public bool _showOnTournamentEnd = true;
	
		//Show interstitial when player die two times in the tutorial
		public bool _showOnTutorialDefeats = true;
		private static PlayHavenManagerWrapper _instance = null;
		private string _caller = string.Empty;
		private string _flow = string.Empty;

		/// <summary>
		/// Uses the cached instance while it exists. When it is unset or its object has been
		/// destroyed, it falls back to searching the scene, and may return null if none is found.
		/// </summary>
		public static PlayHavenManagerWrapper Instance
		{
			get
			{
				if(_instance == null || !_instance)
				{
					_instance = FindObjectOfType(typeof(PlayHavenManagerWrapper)) as PlayHavenManagerWrapper;
				}
				return _instance;
			}
		}
		
		private ScreenOrientation _screenOrientation;
		private bool _firstEventHappened = false;
		private bool _receivedLaunch = false;
	
		private static bool _bindingInitialized = false;

        private bool featuredAppReady = false;

		/// <summary>
		/// DontDestroyOnLoad keeps this object across scene loads, and the newest Awake replaces
		/// any cached instance.
		/// </summary>
		private void Awake()
		{
			DontDestroyOnLoad(this);
			_instance = this;
			gameObject.name = this.GetType().ToString();
			//Initial Setup	
			if(!_bindingInitialized){
				_bindingInitialized = true;
			}

            // tapjoy binding
            TapjoyAndroidManager.featuredAppDidLoadEvent += new Action<Hashtable>(TapjoyFeatureReady);
            
            // playhaven binding
			PlayHavenBinding.token = GameVersion.curLanguage == GameVersion.Language.DE?"YOUR_PLAYHAVEN_TOKEN_DE":
																					GameVersion.curLanguage == GameVersion.Language.ES?"YOUR_PLAYHAVEN_TOKEN_ES":
																					"YOUR_PLAYHAVEN_TOKEN";
			PlayHavenBinding.secret = GameVersion.curLanguage == GameVersion.Language.DE?"YOUR_PLAYHAVEN_SECRET_DE":
																					GameVersion.curLanguage == GameVersion.Language.ES?"YOUR_PLAYHAVEN_SECRET_ES":
																					"YOUR_PLAYHAVEN_SECRET";
				
			PlayHavenManager playHavenCallBack =  this.gameObject.AddComponent<PlayHavenManager>();
			playHavenCallBack.whenToSendOpen = PlayHavenManager.WhenToOpen.WHEN_TOKEN_AND_SECRET_ARE_SET;
			playHavenCallBack.whenToGetNotifications = PlayHavenManager.WhenToGetNotifications.WHEN_STARTED;
			StartSession();
		}

        private void TapjoyFeatureReady(Hashtable temp)
        {
            featuredAppReady = true;
        }

        /// <summary>
        /// Shows the featured app once the load event has fired; before that, each call only asks
        /// for one to be loaded.
        /// </summary>
        public void ShowFeatureInstall()
        {
            if (featuredAppReady)
            {
                TapjoyAndroid.showFeaturedApp();
            }
            else
            {
                TapjoyAndroid.getFeaturedApp();
            }
        }

		public void StartSession(){
			PlayHavenManager.instance.OpenNotification();
		}
		
		public void EndSession(){
		}
		
		public void ShowMoreGames(string flow){
			if(_showOnMoreGames){
				_caller = "MoreGames";
				_flow = flow;
				ShowRequest("more_games", true);
			}
		}
		
		/// <summary>
		/// The subscription placement goes through the coroutine overload and is requested a
		/// quarter second later, so the launch placement below is requested first. Which
		/// subscription placement is chosen depends on isSubscriber returning 0.
		/// </summary>
		public void ShowOnLaunch(bool forcedShow){

            ShowFeatureInstall();

            if (GWallet.IsSubscriptionAvailable())
            {
                StartCoroutine(ShowRequest(GWallet.isSubscriber() == 0 ? "subscriber" : "non_subscriber", 0.25f));
            }

			if(_showOnLaunch){
				_caller = "Popup";
				_flow = "Launch";
				ShowRequest("game_launch", forcedShow);
			}
		}
	
		/// <summary>
		/// The float parameter selects this coroutine overload; after the wait it calls the bool
		/// overload to make the request.
		/// </summary>
		private IEnumerator ShowRequest(string placement, float delayed){
			yield return new WaitForSeconds(delayed);
			ShowRequest(placement, true);
		}
		
		public void ShowOnTutorialDefeats(bool forcedShow){
			if(_showOnTutorialDefeats){
				_caller = "Popup";
				_flow = "Tutorial Death";
				ShowRequest("two_deaths", forcedShow);
			}
		}
		
		public void ShowOnTournamentEnd(bool forcedShow){
			if(_showOnTournamentEnd){
				_caller = "Popup";
				_flow = "End Tournament";
				ShowRequest("end_tourney", forcedShow);
			}
		}
		
		public void ShowOnStore(bool forcedShow){
			if(_showOnStore){
				_caller = "Popup";
				_flow = "Store";
				ShowRequest("store_launch", forcedShow);
			}
		}
		
		public void ShowOnBank(bool forcedShow){
			if(_showOnBank){
				_caller = "Popup";
				_flow = "Bank";
				ShowRequest("bank_launch", forcedShow);
			}
		}
		
		/// <summary>
		/// Clearing _receivedLaunch lets OnPlayHavenEvent tell a dismissal of this request apart
		/// from one that followed a launch.
		/// </summary>
		private void ShowRequest(string placement, bool forcedShow){
			_receivedLaunch = false;
			PlayHavenManager.instance.ContentRequest(placement);
		}
	
		// Update is called once per frame
		void Update () {
		}
	
		public void UpdateOrientation(){
		}
		
		//Method is called when an action is triggered on PlayHaven Interstitial
		//It send two parameters "Launch" or "Dismiss" for the purpose of counting
		private void OnPlayHavenEvent(string param){
			Debug.Log ("Unity Received Param: " + param);
			
			// Launch events alternate: the first only sets _firstEventHappened, and the second
			// reports "Clicked" under the caller's flow and clears the caller. After that, further
			// events report nothing until a Show method sets the caller again.
			if(param == "Launch"){
				_receivedLaunch = true;
				
				if(_firstEventHappened){
					_firstEventHappened = false;
					if(_caller.Length > 0){
						if(_caller == "MoreGames"){
							FlurryManager.Instance.PlayHavenMoreGames("Clicked",_flow);
						}
						else{
							FlurryManager.Instance.PlayHavenPopup("Clicked",_flow);	
						}
					}
					_caller = string.Empty;
				}
				else{
					_firstEventHappened = true;
				}
			}
			else if(param == "Dismiss" && !_receivedLaunch){
				if(_caller.Length > 0){
					if(_caller == "MoreGames"){
						FlurryManager.Instance.PlayHavenMoreGames("Dismissed",_flow);
					}
					else{
						FlurryManager.Instance.PlayHavenPopup("Dismissed",_flow);	
					}
				}
				_caller = string.Empty;
				_firstEventHappened = false;	
			}
		}
}
