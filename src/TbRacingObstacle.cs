using UnityEngine;

/// <summary>
/// An empty component; having it on an object is all it adds.
/// </summary>
public class TbRacingObstacle : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }
}
