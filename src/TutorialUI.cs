using System;
using UnityEngine;

/// <summary>
/// An ordered list of hint screens. Each index is one step of a tutorial.
/// </summary>
public class TutorialUI : ScriptableObject
{
    [Late] public GameObject[] _UI;

    /// <summary>
    /// Some of the tutorials depend on other assets, and some does not.
    /// If the _UI entry at an index is set, it will use that. Otherwise, it'll use the id at that index.
    /// </summary>
    [HideInInspector] public String[] _UIIds;

    /// <summary>
    /// Falls back to the id only when the _UI slot is null. _UIIds must be at least as long as _UI
    /// at any index used this way.
    /// </summary>
    public GameObject this[int index]
    {
        get
        {
            return !(_UI[index] == null)
                ? _UI[index]
                : AssetId.FromId<GameObject>(_UIIds[index]);
        }
    }
}
