/// <summary>
/// Character prefab indices for TbCharacterManager.CreateNPCCharacter, i.e. slots of
/// TbResourceManager.m_goPrefabCharacterList. Slots 1, 2 and 5-19, 23, 24 are named by literals
/// elsewhere (1 Alice, 2 Alice as an NPC, 5-8 the caucus racers...). The tutorial's characters
/// take 3 and 4: the lite levels download only characters 0-4 and still play page 1.
/// </summary>
public enum NPCS
{
	RABBIT = 3,
	NARRATOR = 4
}
