/*
 * Holds two settable float factors, one for experience and one for soft currency, each starting at
 * 1.0.
 */
using UnityEngine;

public class RewardDecayFactor {
	public float _xpFactor 	= 1.0f;
	public float _scFactor 	= 1.0f;

	public float XpFactor {
		get { return this._xpFactor; }
		set { this._xpFactor = value; }
	}

	public float ScFactor {
		get { return this._scFactor; }
		set { this._scFactor = value; }
	}
}
