/*
 * Static helpers for meshes and transforms: flat vertex tinting, Transform extensions that
 * reparent without changing local values or reset local values, and a device generation lookup
 * driven by a fixed machine string.
 */
using UnityEngine;


public static class Utils {

    /// <summary>
    /// Requires a MeshFilter on obj. Reading meshFilter.mesh gives the object its own mesh
    /// instance, so the shared asset keeps its colours.
    /// </summary>
    public static void Tint(GameObject obj, Color tint)
        {
            MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
            Color[] colours = new Color[meshFilter.mesh.vertexCount];

            for (int i = 0; i < colours.Length; i++)
            {
                colours[i] = tint;
            }
            meshFilter.mesh.colors = colours;
        }
		
	/// <summary>
	/// Position, rotation and scale keep their old local values under the new parent.
	/// </summary>
	public static void SetParent(this Transform transform, Transform parent)

    {
        // Saved first because assigning Transform.parent keeps the world pose and rewrites these
        // local values.
        var position = transform.localPosition;

        var rotation = transform.localRotation;

        var scale = transform.localScale;

        transform.parent = parent;
   
        transform.localPosition = position;

        transform.localRotation = rotation;

        transform.localScale = scale;

     }
     
     /// <summary>
     /// Zero position and rotation and unit scale, all relative to the parent.
     /// </summary>
     public static void ResetXform(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;
        }

	/// <summary>
	/// Always returns this fixed string, which starts with none of the prefixes tested below.
	/// </summary>
	private static string GetIPhoneHWMachine()
 	{
		return "Android Generic";
 	}
	
	public enum IphoneGeneration
	{
		iPhone1,
		iPhone3G,
		iPhone3GS,
		iPhone4,
		iPhone4S,
		iPod1Gen,
		iPod2Gen,
		iPod3Gen,
		iPod4Gen,
		iPad1,
		iPad2,
		Unknown
	}

	/// <summary>
	/// Tests prefixes in order and keeps Unknown when none matches, which is the result with the
	/// string above.
	/// </summary>
	public static IphoneGeneration GetIphoneGeneration()
	{
		IphoneGeneration generation = IphoneGeneration.Unknown;

		if (GetIPhoneHWMachine().StartsWith("iPhone1,1")) {
			generation = IphoneGeneration.iPhone1;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone1,2")) {
			generation = IphoneGeneration.iPhone3G;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone2")) {
			generation = IphoneGeneration.iPhone3GS;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone3")) {
			generation = IphoneGeneration.iPhone4;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone4")) {
			generation = IphoneGeneration.iPhone4S;
		} else if (GetIPhoneHWMachine().StartsWith("iPod1")) {
			generation = IphoneGeneration.iPod1Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod2")) {
			generation = IphoneGeneration.iPod2Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod3")) {
			generation = IphoneGeneration.iPod3Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod4")) {
			generation = IphoneGeneration.iPod4Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPad1")) {
			generation = IphoneGeneration.iPad1;
		} else if (GetIPhoneHWMachine().StartsWith("iPad2")) {
			generation = IphoneGeneration.iPad2;
		}

		return generation;
	}
		
}
