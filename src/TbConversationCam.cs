using UnityEngine;

public class TbConversationCam : MonoBehaviour
{

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
			
	}

	/// <summary>
	/// Draws the camera's view in the editor as a box spanning from the near to the far clip plane.
	/// </summary>
	void OnDrawGizmos()
	{
		Vector3 upperLeft = camera.ViewportToWorldPoint(new Vector3(0, 1, 0));
		Vector3 upperRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
		Vector3 lowerRight = camera.ViewportToWorldPoint(new Vector3(1, 0, 0));
		Vector3 lowerLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
		
		Gizmos.color = Color.red;
		Vector3 wireCubePos = this.gameObject.transform.position;
		// The box is centred halfway between the near and far clip distances from the camera.
		wireCubePos.z += (camera.nearClipPlane + camera.farClipPlane)*0.5f;
		Gizmos.DrawWireCube(wireCubePos, new Vector3(upperRight.x - upperLeft.x, upperRight.y - lowerRight.y, camera.farClipPlane - camera.nearClipPlane));
		
	}

	
}
