/*
 * Client-side death zone entity with no behaviour beyond what it inherits from ClEntity.
 */
using UnityEngine;

public class ClDeathZone : ClEntity {
	
}
