/*
 * Holds inspector-set data for an offer button: a promo item, its tap area and a link string.
 */
using UnityEngine;

public class ButtonOffer : MonoBehaviour {
	
	public ItemData _promoItem;
	public ItemData PromoItem 	{ get { return _promoItem; } }
	
	public UIButton _hitArea;
	public UIButton HitArea 	{ get { return _hitArea; } }
	
	public string _link;
	public string Link			{ get { return _link; } }
	
}
