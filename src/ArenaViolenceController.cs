/*
 * Each frame, reads the global violence setting. Only when it differs from the last value seen, it
 * recursively activates or deactivates every object in _violenceObjects.
 */
using UnityEngine;

public class ArenaViolenceController : MonoBehaviour 
{
	public GameObject[] _violenceObjects;
	
	private bool _oldViolenceCfg;
	
	public void Start()
	{
		if ( SettingsManager.Instance != null )
		{
			// The stored value is inverted so the first Update that can read the setting sees a
			// change and applies the current setting to all objects.
			_oldViolenceCfg = !SettingsManager.Instance.ViolenceEnabled;
		}
	}
	
	public void Update()
	{
		if ( SettingsManager.Instance != null )
		{
			bool violenceCfg = SettingsManager.Instance.ViolenceEnabled;
			
			if ( !violenceCfg )
			{
				if ( violenceCfg != _oldViolenceCfg )
				{
					_oldViolenceCfg = violenceCfg;
					
					for ( int i = 0; i < _violenceObjects.Length; i++ )
					{
						_violenceObjects[ i ].SetActiveRecursively( false );
					}
				}
			}
			else if ( violenceCfg != _oldViolenceCfg )
			{
				_oldViolenceCfg = violenceCfg;
				
				for ( int i = 0; i < _violenceObjects.Length; i++ )
				{
					_violenceObjects[ i ].SetActiveRecursively( true );
				}
			}
		}
	}
}
