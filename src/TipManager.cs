/*
 * Holds tips made of a title and a text, and picks a random loading tip.
 */
using UnityEngine;

public class TipManager : MonoBehaviour
{
    [System.Serializable]
    public class Tip
    {

        [TextId]
        public string _title;

        [TextId]
        public string _text;

        public string Title
        {
            get { return _title; }
        }

        public string Text
        {
            get { return _text; }
        }
    }

    public Tip[] _loadingTips;

    public Tip GenerateLoadingTip()
    {
        // The int Range excludes its maximum, so with 3 tips it yields 1 to 3 and the index below
        // becomes 0 to 2.
        int randomIndex = Random.Range(1, _loadingTips.Length + 1);
        return _loadingTips[randomIndex - 1];
    }

    public Tip GeneratePlayerStatisticTip()
    {
		return null;
    }
}
