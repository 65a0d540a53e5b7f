/*
 * Holds the map's textures, assigned in the Inspector, and exposes them read-only; TbWonderLandMap
 * copies them in its Awake. The normal-state list's count decides how many page buttons are built.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbWonderLandMapResource : MonoBehaviour
{
    [SerializeField]
    private Texture m_texMap;
    [SerializeField]
    private Texture m_texMapTitle;
    [SerializeField]
    private Texture m_texMushroom;
    /// <summary>
    /// The page lists are indexed by page index, so each must have at least as many entries as this
    /// list, the one NumberOfPage counts.
    /// </summary>
    [SerializeField]
    private List<Texture> m_texNormalPageList;
    [SerializeField]
    private List<Texture> m_texSelectedPageList;
    [SerializeField]
    private List<Texture> m_texTabEffectList;
    [SerializeField]
    private List<Texture> m_texInactivePageList;
    [SerializeField]
    private List<Texture> m_texCurrentPageList;
    [SerializeField]
    private Texture m_texOptionBtnNormal;
    [SerializeField]
    private Texture m_texOptionBtnSelected;
    [SerializeField]
    private Texture m_texExitBtnNormal;
    [SerializeField]
    private Texture m_texExitBtnSelected;

    public Texture MapTexture { get { return m_texMap; } }
    public Texture MapTitleTexture { get { return m_texMapTitle; } }
    public Texture MushroomTexture { get { return m_texMushroom; } }
    public List<Texture> PageNormalStateTextureList { get { return m_texNormalPageList; } }
    public List<Texture> PageSelectedStateTextureList { get { return m_texSelectedPageList; } }
    public List<Texture> PageTabEffectTextureList { get { return m_texTabEffectList; } }
    public List<Texture> PageInactiveTextureList { get { return m_texInactivePageList; } }
    public List<Texture> PageCurrentTextureList { get { return m_texCurrentPageList; } }
    public Texture OptionBtnNormalTexture { get { return m_texOptionBtnNormal; } }
    public Texture OptionBtnSelectedTexture { get { return m_texOptionBtnSelected; } }
    public Texture ExitBtnNormalTexture { get { return m_texExitBtnNormal; } }
    public Texture ExitBtnSelectedTexture { get { return m_texExitBtnSelected; } }

    /// <summary>
    /// Sets the number of page buttons TbWonderLandMap creates.
    /// </summary>
    public int NumberOfPage()
    {
        return m_texNormalPageList.Count;
    }
}
