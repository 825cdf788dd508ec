/*
 * Groups the player's numbers and visual parts in one serializable object. Stats and Visual hand
 * out the single inner objects created with the PlayerConfig and never replaced, so callers change
 * values in place and every holder of the config sees the change.
 */
using System;
using UnityEngine;

/// <summary>
/// The live player: derived stats, the models of the equipped items and the three potion stocks.
/// </summary>
[Serializable]
public class PlayerConfig
{
	#region Nested data
	[Serializable]
	public class PlayerStats
	{
		public float Hp;
		public float BaseHp;
		public float StartingHp;
		public float AttackPower;
		public float BaseAttackPower;
		public float Stamina;
		public float BaseStamina;
		public float CriticalAttackChanceFactor;
		public float XpBonusFactor;
		public float SoftCurrencyBonusFactor;
	}

	[Serializable]
	public class PlayerVisual
	{
		public GameObject ModelBody;
		public GameObject ModelHead;
		public GameObject ModelLeftHand;
		public GameObject ModelRightHand;
		public GameObject ModelLeftBlobShadow;
		public GameObject ModelRightBlobShadow;
		/// <summary>
		/// Every scale defaults to one, so a part whose scale is never set stays at its model's own
		/// size when the scale is applied.
		/// </summary>
		public Vector3 BodyScale = Vector3.one;
		public Vector3 HeadScale = Vector3.one;
		public Vector3 LeftHandScale = Vector3.one;
		public Vector3 RightHandScale = Vector3.one;
		public Vector3 LeftBlobShadowScale = Vector3.one;
		public Vector3 RightBlobShadowScale = Vector3.one;
	}
	#endregion

	#region Fields
	private PlayerStats _stats = new PlayerStats();
	private PlayerVisual _visual = new PlayerVisual();
	#endregion

	#region Properties
	public PlayerStats Stats
	{
		get { return _stats; }
	}

	public PlayerVisual Visual
	{
		get { return _visual; }
	}

	/// <summary>
	/// The three potion stocks are null until assigned, unlike Stats and Visual, which always
	/// exist.
	/// </summary>
	public ItemInventory ItemHealthPotion { get; set; }

	public ItemInventory ItemAttackPotion { get; set; }

	public ItemInventory ItemStaminaPotion { get; set; }
	#endregion
}
