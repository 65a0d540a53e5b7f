/*
 * Creates and tracks mesh objects: each one is either cloned from a prefab or built as a bare
 * object with a TbMesh, then parented under this manager. Every Create overload follows the same
 * path. It makes the object, adds it to the tracked list and makes it current through
 * SetCurrentMesh, which finds and initializes its TbMesh. It then passes the points to TbMesh to
 * build the geometry and places the object at the given origin. Init, run from Start, must create
 * the list before any Create call. DeleteMesh and Reset take objects off the list and destroy
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbMeshManager : TbBasic
{
    /// <summary>
    /// The object last passed to SetCurrentMesh. Each Create call overwrites it.
    /// </summary>
    public GameObject m_goCurObject;
    /// <summary>
    /// The TbMesh found on m_goCurObject or one of its children. It is null when none was found.
    /// </summary>
    public TbMesh m_curMeshScrt;
    /// <summary>
    /// When set, every Create call clones this prefab instead of building a bare object. The clone
    /// needs a TbMesh somewhere in its hierarchy.
    /// </summary>
    public GameObject m_goPrefab;

    /// <summary>
    /// Every created object that has not been deleted, in creation order. It stays null until Init
    /// runs, so a Create call before Start throws.
    /// </summary>
    List<GameObject> m_goMeshList;

    void Start()
    {
        Init();
    }

    public override void Init()
    {
        m_goMeshList = new List<GameObject>();

        // This flag is inherited from TbBasic.
        m_bInitialized = true;
    }

    public GameObject CreatePlaneMesh(List<Vector3> positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fWidth = 0.3f)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);
        // The result is not checked here, so the plane overloads need the new object to carry a
        // TbMesh. The next line uses m_curMeshScrt directly.
        SetCurrentMesh(newGO);

        m_curMeshScrt.SetPlaneMesh(positionArray.ToArray(), iStart, iEnd, color, fWidth);

        // The plane is lifted slightly above the given origin: an origin y of 2.0 places the mesh
        // at 2.01.
        origin.y = origin.y + 0.01f;
        m_curMeshScrt.transform.position = origin;
        // Assigning transform.parent keeps the world position, so the mesh stays at the origin set
        // just above.
        m_goCurObject.transform.parent = this.transform;

        return m_goCurObject;
    }

    public GameObject CreatePlaneMesh(System.Collections.ArrayList positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fWidth = 0.3f)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);
        SetCurrentMesh(newGO);

        // ToArray(typeof(Vector3)) throws if any element of the ArrayList is not a Vector3.
        m_curMeshScrt.SetPlaneMesh((Vector3[])positionArray.ToArray(typeof(Vector3)), iStart, iEnd, color, fWidth);

        origin.y = origin.y + 0.01f;
        m_curMeshScrt.transform.position = origin;
        m_goCurObject.transform.parent = this.transform;

        return m_goCurObject;
    }

    public GameObject CreatePlaneMesh(Vector3[] positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fWidth = 0.3f)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);
        SetCurrentMesh(newGO);

        m_curMeshScrt.SetPlaneMesh(positionArray, iStart, iEnd, color, fWidth);

        origin.y = origin.y + 0.01f;
        m_curMeshScrt.transform.position = origin;
        m_goCurObject.transform.parent = this.transform;

        return m_goCurObject;
    }

    /// <summary>
    /// Sets the vertical mesh with PointList.
    /// </summary>
    /// <param name="positionArray">Position array.</param>
    /// <param name="iStart">I start.</param>
    /// <param name="iEnd">I end.</param>
    /// <param name="color">Color.</param>
    /// <param name="origin">Origin.</param>
    /// <param name="twoFace">If set to <c>true</c> two face.</param>
    public TbMesh CreateVerticalMesh(List<Vector3> positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fHeight = 3f, bool twoFace = false)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);

        // When no TbMesh is found, the object is still tracked but is not built, placed or
        // parented. The method then returns null.
        if (SetCurrentMesh(newGO))
        {
            // TbMesh takes the height before the color, while this method takes the color first.
            m_curMeshScrt.SetVerticalMesh(positionArray, iStart, iEnd, fHeight, color, twoFace);

            // Unlike the plane overloads, the vertical mesh sits exactly at the origin, with no
            // lift.
            m_curMeshScrt.transform.position = origin;
            m_goCurObject.transform.parent = this.transform;
        }

        return m_curMeshScrt;
    }

    /// <summary>
    /// Sets the vertical mesh with ArrayList.
    /// </summary>
    /// <param name="positionArray">Position array.</param>
    /// <param name="iStart">I start.</param>
    /// <param name="iEnd">I end.</param>
    /// <param name="fHeight">F height.</param>
    /// <param name="color">Color.</param>
    /// <param name="twoFace">If set to <c>true</c> two face.</param>
    public TbMesh CreateVerticalMesh(System.Collections.ArrayList positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fHeight = 3f, bool twoFace = false)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);

        if (SetCurrentMesh(newGO))
        {
            // The ArrayList is handed to TbMesh as it is, without converting it to an array.
            m_curMeshScrt.SetVerticalMesh(positionArray, iStart, iEnd, fHeight, color, twoFace);

            m_curMeshScrt.transform.position = origin;
            m_goCurObject.transform.parent = this.transform;
        }

        return m_curMeshScrt;
    }

    /// <summary>
    /// Sets the vertical mesh with arrays.
    /// </summary>
    /// <param name="positionArray">Position array.</param>
    /// <param name="iStart">I start.</param>
    /// <param name="iEnd">I end.</param>
    /// <param name="fHeight">F height.</param>
    /// <param name="color">Color.</param>
    /// <param name="twoFace">If set to <c>true</c> two face.</param>
    public TbMesh CreateVerticalMesh(Vector3[] positionArray, int iStart, int iEnd, Color color, Vector3 origin, float fHeight = 3f, bool twoFace = false)
    {
        GameObject newGO;
        if (null != m_goPrefab)
        {
            newGO = Instantiate(m_goPrefab) as GameObject;
        }
        else
        {
            newGO = new GameObject("MeshObject", typeof(TbMesh));
        }
        m_goMeshList.Add(newGO);
        if (SetCurrentMesh(newGO))
        {
            m_curMeshScrt.SetVerticalMesh(positionArray, iStart, iEnd, fHeight, color, twoFace);

            m_curMeshScrt.transform.position = origin;
            m_goCurObject.transform.parent = this.transform;
        }

        return m_curMeshScrt;
    }

    /// <summary>
    /// Deletes the mesh.
    /// </summary>
    /// <param name="mesh">Mesh.</param>
    public void DeleteMesh(GameObject mesh)
    {
        // Removing an object that is not in the list changes nothing, but the object is still
        // destroyed.
        m_goMeshList.Remove(mesh);
        // Unity carries out Destroy at the end of the current frame, so the object still exists
        // until then.
        Destroy(mesh);
    }

    /// <summary>
    /// Destroy all meshes and clear the list.
    /// </summary>
    public void Reset()
    {
        // The engine may send Reset before Start or Init has made the list.
        if (m_goMeshList == null)
            return;
        GameObject curGameObj;
        // The loop destroys every tracked object before the list is cleared, so the indices stay
        // valid throughout the loop.
        for (int i = 0; i < m_goMeshList.Count; i++)
        {
            curGameObj = m_goMeshList[i];
            Destroy(curGameObj);
        }

        m_goMeshList.Clear();
    }

    /// <summary>
    /// Sets the current mesh.
    /// </summary>
    /// <param name="mesh">Mesh.</param>
    public bool SetCurrentMesh(GameObject mesh)
    {
        m_goCurObject = mesh;
        // GetComponentInChildren checks the object itself first, then its children.
        m_curMeshScrt = mesh.GetComponentInChildren<TbMesh>();
        if (null != m_curMeshScrt)
        {
            // Init runs every time an object is made current, including for a mesh that was
            // current before.
            m_curMeshScrt.Init();
            return true;
        }

        return false;
    }
}
