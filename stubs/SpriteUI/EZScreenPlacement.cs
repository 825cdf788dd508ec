// Part of the plain stand-in for the sprite UI toolkit: screen-relative placement (places nothing here).
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
}
