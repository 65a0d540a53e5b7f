/*
 * Gives the camera it sits on its own fog setting: SetFog stores the flag and sets the global fog
 * parameters, and the pre- and post-render hooks apply that flag only while this camera draws.
 */
using UnityEngine;

public class GUICameraFogControl : MonoBehaviour
{
    public bool m_bFog;

    private bool revertFogState;

    void Awake()
    {
    }

    public void SetFog(bool bFog)
    {
        m_bFog		= bFog;

		RenderSettings.fog = true;
		RenderSettings.fogColor = Color.black;

 		RenderSettings.fogStartDistance = 12.34f;
		RenderSettings.fogEndDistance = 20.68f;
		RenderSettings.fogDensity = 0.001f;
    }

	void OnPreRender()
	{
	   // cache current render settings
	   revertFogState      = RenderSettings.fog;
	   RenderSettings.fog  = m_bFog;
	}
	 
	void OnPostRender()
	{
	   // revert to cached render settings
	   RenderSettings.fog  = revertFogState;
	}

	void OnDestroy()
	{
		// Leaves fog switched off globally once this component goes away.
		RenderSettings.fog = false;
	}

	public void SetFogColor(Color color)
	{
		RenderSettings.fogColor = color;
	}
}
