/// <summary>
/// Event numbers for TbCameraManager.CreateTbCameraForScene(int iPage, int iEvent). Any non-zero
/// event gives the closer page-1 viewpoint. Int constants, so they pass uncast.
/// </summary>
public static class SceneStage
{
	public const int SS1_Stage1 = 1;
}
