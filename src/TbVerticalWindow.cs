using UnityEngine;

/// <summary>
/// Shows a jump section of a path as an upright curtain over its points, as high as the jump.
/// TbAlice creates one per jump section. The window becomes the section's Object, so replacing or
/// clearing the section data destroys it, and it takes its curtain mesh with it.
/// </summary>
public class TbVerticalWindow : MonoBehaviour
{
	/// <summary>
	/// Height used when the section holds no jump height: the input jump's 0.5.
	/// </summary>
	private const float DEFAULT_HEIGHT = 0.5f;

	private GameObject m_goMesh;

	/// <summary>
	/// Builds the curtain over drawn points Start..End of the sketch (its localized m_vArray), in
	/// the section's motion colour, placed at the sketch origin and turned like the section
	/// strips.
	/// </summary>
	public void SetVerticalWindow(TbSketchObject sketchObject, TbSectionData sectionData)
	{
		sectionData.Object = gameObject;

		Vector3[] positions = sketchObject.m_vArray;
		if (positions == null || positions.Length < 2)
			return;

		int iStart = Mathf.Clamp(sectionData.Start, 0, positions.Length - 1);
		int iEnd = Mathf.Clamp(sectionData.End, iStart, positions.Length - 1);
		float fHeight = sectionData.Appendix > 0.0f ? sectionData.Appendix : DEFAULT_HEIGHT;

		TbMeshManager meshManager = TbWorldManager.WorldManager.MeshManager;
		TbMesh mesh = meshManager.CreateVerticalMesh(positions, iStart, iEnd,
			TbMotionInfo.GetMotionColor(sectionData.Motion), sketchObject.m_vOriginPos, fHeight, true);
		// The manager lists the object it made even when it holds no TbMesh.
		m_goMesh = meshManager.m_goCurObject;
		if (mesh != null)
		{
			mesh.transform.rotation = sketchObject.m_rotation;
		}
	}

	void OnDestroy()
	{
		if (m_goMesh != null && TbWorldManager.WorldManager != null && TbWorldManager.WorldManager.MeshManager != null)
		{
			TbWorldManager.WorldManager.MeshManager.DeleteMesh(m_goMesh);
		}
		m_goMesh = null;
	}
}
