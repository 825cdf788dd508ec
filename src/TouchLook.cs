/*
 * Each frame, rotates this object's local angles from the first touch's drag. Horizontal drag
 * turns it about Y and vertical drag about X. Each amount is scaled by sensitivity and
 * Time.deltaTime, and negated unless the matching invert flag is set.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Touch Look")]
public class TouchLook : MonoBehaviour {
	
	public bool invertX = false;
	public bool invertY = false;
	public float sensitivityX = 5f;
	public float sensitivityY = 5f;
	Vector3 _oldPosition = Vector3.zero;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		HandleTouch();
	}
	
	void HandleMouse ()
	{
		if (Input.GetMouseButton(0) && _oldPosition != Vector3.zero)
		{
			Vector3 newPos = Input.mousePosition - _oldPosition;
			
			float x = newPos.x * sensitivityX * Time.deltaTime;
			x = (invertX ? x : x * -1);
			
	        float y = newPos.y * sensitivityY * Time.deltaTime;
			y = (invertY ? y : y * -1);
			
			transform.localEulerAngles += new Vector3(y, x, 0);
		
		}
		
		if (Input.GetMouseButton(0))
		{
			_oldPosition = Input.mousePosition;
		}
		else
		{
			_oldPosition = Vector3.zero;
		}
	}
	
	void HandleTouch ()
	{
		if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved)
		{
			Vector2 touchPos = Input.touches[0].deltaPosition;
			// Example: a deltaPosition.x of 10, sensitivityX 5 and deltaTime 0.02 give 1, which
			// becomes -1 degree about Y unless invertX is set.
			float x = touchPos.x * sensitivityX * Time.deltaTime;
			x = (invertX ? x : x * -1);
			
	        float y = touchPos.y * sensitivityY * Time.deltaTime;
			y = (invertY ? y : y * -1);
			
			transform.localEulerAngles += new Vector3(y, x, 0);
		}
	}
}
