using UnityEngine;

// Used to hold information about each level
public class LevelTable : ScriptableObject
{
	/// <summary>
	/// One entry per level. Public so the asset can be edited in the inspector.
	/// </summary>
	public Level[]					_table;
	
	public Level[] Table{
		get {
			return this._table;	
		}	
	}
}
