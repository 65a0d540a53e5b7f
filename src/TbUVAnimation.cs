/*
 * Scrolls this object's main texture by m_speed texture sizes per second, so (1, 0) shifts it one
 * full width each second.
 */
using UnityEngine;
 
public class TbUVAnimation : MonoBehaviour 
{
    public Vector2 m_speed = Vector2.one;
 
    private Material m_material;
    private Vector2 m_textureOffset;

    void Start () 
	{
        m_material = gameObject.renderer.material;
        m_textureOffset = m_material.GetTextureOffset ("_MainTex");
    }
 
    void Update () 
	{
		m_textureOffset += (m_speed * Time.deltaTime);
        m_material.SetTextureOffset ("_MainTex", m_textureOffset);
    }
}
