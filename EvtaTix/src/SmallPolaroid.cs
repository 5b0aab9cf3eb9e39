/*
 * Holds a marker id and a buildable's display and item names on a UI object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallPolaroid : MonoBehaviour {
	
	public int MarkerId { get; set; }
	public string BuildableDisplayName { get; set; }
	public string BuildableItemName { get; set; }

}
