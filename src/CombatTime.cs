/*
 * Tracks a pause flag alongside Unity's global time scale and provides delta times that read zero
 * while paused. RealDeltaTime divides out the scale to give frame time independent of slow motion.
 * Pause stores the scale and sets it to 1, Resume restores it, and Restart clears both.
 */
using UnityEngine;

public class CombatTime : MonoBehaviour 
{
    private bool _paused = false;
    
    private float _previousTimeScale = 1f;

	public float RealDeltaTime
    {
	    get
	    {
            if(!_paused) 
            {
                // The result is also zero when the scale is near zero, which keeps the division
                // defined. For example, deltaTime 0.01 at scale 0.5 gives 0.02.
                if (!Mathf.Approximately(0f, Time.timeScale))
                {
		            return Time.deltaTime / Time.timeScale;				    
				}
			}

			return 0f;
	    }
	}

	public float DeltaTime
	{
		get
		{
			if(!_paused)
			{
				return Time.deltaTime;
			}
			
			return 0f;
		}
	}

    void Start()
	{
	
	}
	
	void Update()
	{
	}

    public void Restart()
    {
        _paused = false;
        _previousTimeScale = 1f;

        Time.timeScale = 1f;
    }

    public void Pause()
    {
        // A second Pause keeps the scale stored by the first.
        if (!_paused)
        {
            _previousTimeScale = Time.timeScale;
        }
        _paused = true;
        Time.timeScale = 1f;
    }

    public void Resume()
    {
        _paused = false;
        Time.timeScale = _previousTimeScale;
    }
}
