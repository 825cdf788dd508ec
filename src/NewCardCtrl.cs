/*
 * At Start, picks a language-specific material for the sprite based on
 * GameVersion.curLanguageText. Only JP, CN, TW and KOR have a material here; any other language
 * keeps the sprite's existing material. Update is empty.
 */
using UnityEngine;

public class NewCardCtrl : MonoBehaviour
{
	public Material _krMtr;
	public Material _jaMtr;
	public Material _cnMtr;
	public Material _twMtr;
		
	void Start ()
	{
		if(GameVersion.curLanguageText == GameVersion.Language.JP)
		{
			SimpleSprite sp = (SimpleSprite)GetComponent("SimpleSprite");
        	sp.SetMaterial(_jaMtr);
		}
		else if(GameVersion.curLanguageText == GameVersion.Language.CN)
		{
			SimpleSprite sp = (SimpleSprite)GetComponent("SimpleSprite");
        	sp.SetMaterial(_cnMtr);
		}
		else if(GameVersion.curLanguageText == GameVersion.Language.TW)
		{
			SimpleSprite sp = (SimpleSprite)GetComponent("SimpleSprite");
        	sp.SetMaterial(_twMtr);
		}
        else if(GameVersion.curLanguageText == GameVersion.Language.KOR)
		{
			SimpleSprite sp = (SimpleSprite)GetComponent("SimpleSprite");
        	sp.SetMaterial(_krMtr);
		}
	}
	
	void Update ()
	{
	
	}
}
