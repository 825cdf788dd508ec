using UnityEngine;

public class ProgressionController : MonoBehaviour {

	public GameObject _iconProgPrefab;
	private GameObject[] _icons;
	
	void Start () {
	}
	
	/// <summary>
	/// Builds one icon per tier, in place of the icons of an earlier call.
	/// </summary>
	public void Show(TournamentData tournament){
		if (_icons != null)
		{
			foreach (GameObject icon in _icons)
			{
				Destroy(icon);
			}
		}
		int tierCount = tournament.Tiers.Length;
		_icons = new GameObject[tierCount];
		for(int i = 0; i < tierCount; i++)
		{
			_icons[i] = Instantiate(_iconProgPrefab) as GameObject;
			Vector3 pos = transform.position;
			float width = _icons[i].GetComponent<PackedSprite>().width * _icons[i].transform.localScale.x;
			// Icons are centred on this transform: with width 10 and 3 tiers, totalWidth is 20 and
			// x positions are -10, 0 and 10 from it.
			float totalWidth = (width * tierCount) - width;
			float offsetX = totalWidth/2;
			pos.x += (i * width) - offsetX;
			_icons[i].transform.position = pos;
			_icons[i].transform.parent = this.transform;
			// Only the first combat of each tier decides its icon; a tier with no combats throws
			// here.
			switch(tournament.Tiers[i].Combats[0].Status)
			{
				case TournamentData.CombatData.CombatStatus.NONE:
				case TournamentData.CombatData.CombatStatus.DEFEATED:
					_icons[i].GetComponent<PackedSprite>().DoAnim("Next");
					break;
				case TournamentData.CombatData.CombatStatus.FINISHED:
					_icons[i].GetComponent<PackedSprite>().DoAnim("Done");
					break;
				case TournamentData.CombatData.CombatStatus.INVICTUS:
					_icons[i].GetComponent<PackedSprite>().DoAnim("Invictus");
					break;
				default:
					break;			
			}
		}
	}
}
