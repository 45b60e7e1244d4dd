using UnityEngine;

/// <summary>
/// One row of the player's stance table, stored at the position equal to its index.
/// </summary>
public class StanceType {
	public byte index;
	public float capsuleHeight;
	// Local position of the view transform.
	public Vector3 offset;
	// Speed factor.
	public float input;
	// The player may choose it, and may leave it by choice or by a fall.
	public bool setable;
	// The player can aim and use items, and the head collider is on.
	public bool functional;

	public StanceType(byte index, float capsuleHeight, Vector3 offset, float input, bool setable, bool functional) {
		this.index = index;
		this.capsuleHeight = capsuleHeight;
		this.offset = offset;
		this.input = input;
		this.setable = setable;
		this.functional = functional;
	}
}
