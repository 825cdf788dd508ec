// Stands in for the interstitial/more-games service's component. Shows nothing and sends no
// callbacks; it records each placement requested and each notification open.
using System.Collections.Generic;
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenManager : MonoBehaviour
	{
		public enum WhenToOpen
		{
			WHEN_TOKEN_AND_SECRET_ARE_SET
		}

		public enum WhenToGetNotifications
		{
			WHEN_STARTED
		}

		private static PlayHavenManager _instance;

		public static readonly List<string> RequestedPlacements = new List<string>();
		public static int NotificationsOpened;

		public WhenToOpen whenToSendOpen;
		public WhenToGetNotifications whenToGetNotifications;

		public static PlayHavenManager instance
		{
			get { return _instance; }
		}

		private void Awake()
		{
			_instance = this;
		}

		// Returns the request's number (1 for the first).
		public int ContentRequest(string placement)
		{
			Debug.Log("[PlayHaven] content requested, nothing shown: " + placement);
			RequestedPlacements.Add(placement);
			return RequestedPlacements.Count;
		}

		public void OpenNotification()
		{
			NotificationsOpened++;
		}
	}
}
