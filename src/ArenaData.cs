/*
 * Unity asset holding one arena's settings: a scene string, combat and enemy-selection transforms,
 * a camera transform, a light rotation and a soundtrack, read through getter-only properties.
 */
using UnityEngine;

public class ArenaData : ScriptableObject {
	public string _scene;
	public Transform _combatPositionGroup;
	public Transform _enemySelectionSpawner;
	public CameraTransform _enemySelectionCamera;
	public Vector3 _enemySelectionLightRotation;
	public BGMData _soundTrack;

	/// <summary>
	/// The getters add no protection, since the public fields can still be written directly by any
	/// code.
	/// </summary>
	public string Scene {get{return _scene;}}
	public Transform CombatPositionGroup {get{return _combatPositionGroup;}}
	public Transform EnemySelectionSpawner {get{return _enemySelectionSpawner;}}
	public CameraTransform EnemySelectionCamera {get {return _enemySelectionCamera;}}
	public Vector3 EnemySelectionLightRotation {get{return _enemySelectionLightRotation;}}
	public BGMData SoundTrack {get {return _soundTrack;}}
}
