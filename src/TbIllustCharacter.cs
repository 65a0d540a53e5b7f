using UnityEngine;

public class TbIllustCharacter : TbIllustObject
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
	/// Initialises in Awake, so it is ready before other scripts' Start runs.
	/// </summary>
	void Awake()
	{
		Init();
	}
}
