using UnityEngine;

public class TapToContinue : MonoBehaviour {

	private float _startTime;
	public float _ignoreTime = 1.0f;
	private bool _touched = false;

	// Use this for initialization
	void Start () {
		_startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Input is ignored for _ignoreTime seconds so that a tap carried over from the previous
		// screen does not skip this one; _touched makes the state change fire only once.
		if (!_touched && Time.time - _startTime > _ignoreTime && Input.anyKey) {
			_touched = true;
			GameManager.Instance.GotoState(GameManager.State.RESUME_TOURNAMENT_CHECK);
		}
	}
}
