/*
 * Links a scene object to its MapObject and a clickable flag.
 */
using UnityEngine;

public class PritetroSelectable : MonoBehaviour {
   
	public MapObject mapObj;
    public bool isClickable = true;
}
