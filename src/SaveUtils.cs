/*
 * Turns GameObjects and common value types into save values and back. A GameObject becomes a
 * SaveObject holding its prefab name under "PrefabName" and one nested SaveObject per ISaveable
 * component, keyed by the component's type name. Loading instantiates that prefab from Resources
 * and gives each component the entry under its own type name. Vectors become three-number arrays,
 * enums become their names, and DateTime and TimeSpan become tick counts.
 */
using UnityEngine;
using System;

public static class SaveUtils
{
	public static string GetPrefabName(this GameObject go)
	{
		PrefabName prefabName = go.GetComponent<PrefabName>();
		return prefabName != null ? prefabName.Name : null;
	}
	
	public static GameObject InstantiatePrefab(string name)
	{
		// Resources.Load only finds assets under a Resources folder, and the as cast gives null
		// when the asset is not a GameObject.
		GameObject prefab = Resources.Load(name) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		
		return UnityEngine.Object.Instantiate(prefab) as GameObject;
	}
	
	public static SaveObject SaveGameObject(GameObject go, SaveDocument document)
	{
		SaveObject saveObject = new SaveObject();
		saveObject["PrefabName"] = go.GetPrefabName();
		SaveComponents(go, saveObject, document);
		return saveObject;
	}

	public static void SaveComponents(GameObject go, SaveObject saveObject, SaveDocument document)
	{
		// Passing true also collects components on inactive children, and the result includes the
		// root object's own components.
		Component[] comps = go.GetComponentsInChildren<Component>(true);
		foreach (Component comp in comps)
		{
			ISaveable saveable = comp as ISaveable;
			if (saveable != null)
			{
				// Get a unique identifier
				string compIden = comp.GetType().Name;
				// The key is the type name alone, so two saveable components of the same type
				// anywhere in the hierarchy share one key; after the warning the later one is
				// assigned to that key.
				if (saveObject[compIden] != null)
				{
					Debug.LogWarning("Component " + compIden + " already present on the GameObject");
				}

				SaveObject compSaveObject = new SaveObject();
				saveable.Save(compSaveObject, document);
				
				saveObject[compIden] = compSaveObject;
			}
		}
	}
	
	public static GameObject LoadGameObject(SaveValue saveValue, SaveDocument document)
	{
		SaveObject saveObject = saveValue as SaveObject;		
		
		// Find the prefab
		string prefabName = (string)(SaveString)saveObject["PrefabName"];
		GameObject go = InstantiatePrefab(prefabName);
		if (go == null)
		{
			Debug.LogWarning("Prefab " + prefabName + " not found");
			return null;
		}
		
		LoadComponents(go, saveObject, document);
		
		return go;
	}

	public static void LoadComponents(GameObject go, SaveObject saveObject, SaveDocument document)
	{
		Component[] comps = go.GetComponentsInChildren<Component>(true);
		foreach (Component comp in comps)
		{
			ISaveable saveable = comp as ISaveable;
			if (saveable != null)
			{
				// Get a unique identifier
				string compIden = comp.GetType().Name;
				// Only components on the new instance are looked up, so save entries with no
				// matching component are ignored.
				SaveObject compSaveObject = saveObject[compIden] as SaveObject;
				if (compSaveObject != null)
				{
					saveable.Load(compSaveObject, document);	
				}
				else
				{
					Debug.LogWarning("Saveable component " + compIden + " not found on save", go);
				}

			}

		}
	}

	public static SaveArray SaveVector3(Vector3 vector)
	{
		return new SaveArray{vector.x, vector.y, vector.z};	
	}
	
	public static Vector3 LoadVector3(SaveValue saveValue)
	{
		SaveArray saveArray = saveValue as SaveArray;
		if (saveArray == null)
		{
			// Anything that is not an array, including null, loads as the zero vector.
			return Vector3.zero;
		}
		
		return new Vector3((float)saveArray[0], (float)saveArray[1], (float)saveArray[2]);
	}
	
	// Enum
	public static SaveString SaveEnum<T>(T enumValue)
	{
		return new SaveString(enumValue.ToString());	
	}
	
	public static T LoadEnum<T>(SaveValue saveValue)
	{
		SaveString savedValue = saveValue as SaveString;
		if (savedValue == null)
		{
			return default(T);
		}
		
		// Enum.Parse here is case-sensitive and throws for a name not in T, so renaming an enum
		// member breaks reading saves that used the old name.
		return (T) Enum.Parse(typeof(T), (string)savedValue);
	}
	
	public static SaveNumber SaveDateTime(DateTime dateTime)
	{
		// ToUniversalTime treats an Unspecified kind as local time; for example 12:00 local at
		// UTC+2 is stored as the ticks of 10:00 UTC.
		return new SaveNumber(dateTime.ToUniversalTime().Ticks);
	}
	
	public static DateTime LoadDateTime(SaveValue saveValue)
	{
		// The ticks are stored in UTC, so the value comes back as the same instant in UTC.
		return new DateTime((long)saveValue, DateTimeKind.Utc);
	}
	
	public static SaveNumber SaveTimeSpan(TimeSpan timeSpan)
	{
		return new SaveNumber(timeSpan.Ticks);
	}
	
	public static TimeSpan LoadTimeSpan(SaveValue saveValue)
	{
		return new TimeSpan((long)saveValue);
	}
}
