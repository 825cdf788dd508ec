using UnityEngine;

/// <summary>
/// Sits on a weapon's swing-trail object (a child of the hand prop) and shows it only while an
/// attack that uses that hand is executing.
/// </summary>
public class WeaponTrail : MonoBehaviour
{
	public void EnableEffect()
	{
		gameObject.SetActiveRecursively(true);
	}

	public void DisableEffect()
	{
		gameObject.SetActiveRecursively(false);
	}
}
