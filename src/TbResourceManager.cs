/*
 * Holds shared asset lists and exposes the most recently awakened instance through a static
 * property. It also picks a font by the language flag and instantiates the map prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbResourceManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it is null before then and is overwritten if another instance wakes
    /// later.
    /// </summary>
    static TbResourceManager ms_resourceManagerScrt;

    public static TbResourceManager ResourceManager
    {
        get { return ms_resourceManagerScrt; }
    }

    public List<GameObject> m_goPrefabCharacterList;
    public List<Texture2D> m_pageTexture;
    public List<Font> m_fontList;
    public List<Texture> m_texCaptionList;
    public List<Texture> m_tex2DIllustButtonList;
    public List<Texture> m_texGameGizmos;
    
    void Awake()
    {
        ms_resourceManagerScrt = this;
    }

    /// <summary>
    /// Returns null past the end of the list, but a negative index reaches the List indexer, which
    /// throws.
    /// </summary>
    public GameObject GetCharacterGameObject(int iIndex)
    {
        if ( iIndex < m_goPrefabCharacterList.Count )
        {
            return m_goPrefabCharacterList[iIndex];
        }
        return null;

    }

	/// <summary>
	/// Uses index 0 for Korean and index 1 otherwise, so the list needs at least two entries.
	/// </summary>
	public Font GetFont()
	{		
		if(m_bIsKorean)
		{			 
			return m_fontList[0];
		}
		else
		{
			return m_fontList[1];
		}
	}

    [SerializeField] private GameObject m_wonderLandMapResource;

    /// <summary>
    /// A non-null argument replaces the serialized prefab; with null, the inspector-assigned prefab
    /// is instantiated, named by language and given a TbWonderLandMap component.
    /// </summary>
    public void SetWonderLandMapResource(GameObject goMapResource = null)
    { 
        Debug.Log("SetWonderLandMapResource");
		if(goMapResource)
        m_wonderLandMapResource = goMapResource;
        Debug.Log("SetWonderLandMapResource");

        GameObject goMap = (GameObject)Instantiate(m_wonderLandMapResource);

		goMap.name = m_bIsKorean ? "WonderLandMap" : "WonderLandMap_eng";
        goMap.AddComponent<TbWonderLandMap>();
    }
	
	public bool m_bIsKorean = false;
    public bool m_bIsLiteVersion = false;
}
