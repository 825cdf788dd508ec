using UnityEngine;

/// <summary>
/// The application's build information and the address timed events are downloaded from.
/// </summary>
public class AppManager : MonoBehaviour
{
	#region Nested data
	[System.Serializable]
	public class BuildInfoData
	{
		/// <summary>
		/// "0" marks a development build.
		/// </summary>
		public string BuildNumber = "0";
	}
	#endregion

	#region Fields
	/// <summary>
	/// Base address of the timed events; empty means offline.
	/// </summary>
	public string _updateUrl = string.Empty;
	public BuildInfoData _buildInfo = new BuildInfoData();

	private static AppManager _instance;
	#endregion

	#region Properties
	public static AppManager Instance
	{
		get { return _instance; }
	}

	public BuildInfoData BuildInfo
	{
		get { return _buildInfo; }
	}

	public string UpdateUrl
	{
		get { return _updateUrl; }
	}
	#endregion

	#region Unity
	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion

	public void Quit()
	{
		Application.Quit();
	}
}
