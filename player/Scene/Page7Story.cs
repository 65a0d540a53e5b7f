// Page 7's story events around its game (the Cheshire Cat's, whose objects Page7.cs builds): TbBookManager.StartPage
// plays "StoryMove_start" and TbPage starts the game once that story has finished; the game's GameOver(true) plays
// "StoryMove_end", whose end ends the page and turns the book. Alice (the NPC, character 2) meets the Cat (12) and
// asks her way; afterwards the Cat fades to its grin (NPC_EFFECT.SCALE) while Alice wonders. Start-point characters
// are scaled 3x on this page (TbNPCStartPoint.CreateStartPointCharacter).
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private void BuildPage7Story(GameObject page)
		{
			GameObject start = StoryEvent(page, "StoryMove_start");
			TbNPCStartPoint alice = StartPoint(start, "AliceStart", 2, new Vector3(-3f, 0f, 1f), 0.5f);
			TbNPCStartPoint cat = StartPoint(start, "CatStart", 12, new Vector3(2f, 0f, -2f), 0.5f);
			Point(alice, "Alice_Wait", "idle", 0.3f);
			Follow(Point(alice, "Alice_Walk", "walk", 2.5f, new Vector3(4f, 0f, -1f)), 1, 6f, 2f, 3f);
			TbNPCControlPoint grin = Point(cat, "Cat_Grin", "idle", 6f);
			TbNPCControlPoint ask = Point(alice, "Alice_Ask", "idle", 3f, camera: 3,
				line: "Would you tell me, please, which way I ought to go from here?", voiceSeconds: 3f);
			ask.m_CameraTarget = grin.gameObject;
			ask.m_bIsCameraLookAtCharacter = true;
			ask.m_target = grin.transform;
			ask.m_bISCharLookAtOtherChar = true;
			Point(alice, "Alice_Listen", "idle", 1f, camera: 5);
			Point(cat, "Cat_Answer", "idle", 3f, line: "That depends a good deal on where you want to get to.", voiceSeconds: 3f);
			Point(cat, "Cat_Rest", "idle", 0.5f);

			GameObject end = StoryEvent(page, "StoryMove_end");
			TbNPCStartPoint endCat = StartPoint(end, "CatStart", 12, new Vector3(2f, 0f, -2f), 0.3f);
			TbNPCStartPoint endAlice = StartPoint(end, "AliceStart", 2, new Vector3(-1f, 0f, 0f), 0.3f);
			Point(endCat, "Cat_Mad", "idle", 1.5f, camera: 3, line: "We're all mad here. I'm mad. You're mad.", voiceSeconds: 1.5f);
			TbNPCControlPoint vanish = Point(endCat, "Cat_Vanish", "idle", 1.5f);
			vanish.m_npcEffect = TbNPCControlPoint.NPC_EFFECT.SCALE;
			vanish.m_npcEffectSize = 0.1f;
			Point(endCat, "Cat_Gone", "idle", 0.3f);
			Point(endAlice, "Alice_Watch", "idle", 2f);
			Point(endAlice, "Alice_Wonder", "sad", 1.5f, camera: 3,
				line: "Well! I've often seen a cat without a grin, but a grin without a cat!", voiceSeconds: 1.5f);
			Point(endAlice, "Alice_End", "idle", 0.3f, camera: 5);
		}
	}
}
