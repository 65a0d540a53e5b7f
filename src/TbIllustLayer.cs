/*
 * Links layers into a chain through the next layer reference.
 */
using UnityEngine;

public class TbIllustLayer : MonoBehaviour {

	public TbIllustLayer Next;
	
}
