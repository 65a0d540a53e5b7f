/*
 * Holds prefab references set in the Unity inspector: three prefab arrays and one map prefab.
 */
using UnityEngine;

public class TbPageHolder : MonoBehaviour {
    public GameObject[] m_PagePrefabArry;	
    public GameObject[] m_CharacterPrefabArry;    
    public GameObject[] m_2DIllustPrefabArry;
    public GameObject m_mapPrefab;
}
