/*
 * Applies per-arena look when the scene starts. It sets the skybox, colours and dims the light
 * tagged MainLight, and publishes the environment map as the global shader texture _EnvTex. It
 * logs a warning if the light or the map is missing.
 */
using UnityEngine;

public class SceneSettings : MonoBehaviour {
	
	public Material _skyBox;
	public Color _directionalLightColor;
	public float _directionalLightIntensity;
	public Texture2D _environmentMap;
	public GameObject _arenaModel;
	
	// Use this for initialization
	void Start () {
		// Assigned without a check, so a null material leaves the scene with no skybox.
		RenderSettings.skybox = _skyBox;
		
		GameObject light = GameObject.FindGameObjectWithTag("MainLight");
		if (light != null) {
			light.light.color = _directionalLightColor;
			light.light.intensity = _directionalLightIntensity;
		} else {
			Debug.LogWarning("Missing MainLight at CombatScene");
		}
		if (_environmentMap != null) {
			Shader.SetGlobalTexture("_EnvTex", _environmentMap);
		} else {
			Debug.LogWarning("Missing EnvTex at current arena!");
		}
	}
}
