/// <summary>
/// Page numbers for TbCameraManager.CreateTbCameraForScene(int iPage, int iEvent). Int constants
/// rather than an enum, so they pass to the int parameter uncast.
/// </summary>
public static class SceneLevel
{
	public const int SL_Level1 = 1;
}
