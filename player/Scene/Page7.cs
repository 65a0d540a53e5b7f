// Page 7: the Cheshire Cat's game (built by its developer) between the page's story events (Page7Story.cs).
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		partial void BuildPage7(GameObject page)
		{
			BuildPage7Story(page);
		}
	}
}
