/*
 * Holds one sketched stroke as a list of points and draws it either as a green Vectrosity spline
 * (TSO_3D) or as a half-transparent blue plane mesh made through WorldManager.MeshManager.
 * Localize moves the points so the first one becomes the origin, keeps that origin, and stores an
 * unrotated copy in m_vArray. ApplyRotationToDrawPositionArray rotates that copy back into the
 * list and records m_rotation, which the array overload of CreateLine applies when drawing.
 * ClearLine undoes the localizing so Localize can run again. Static helpers test segment crossings
 * on the x-z plane for EditPath, which splices one stroke into another, and CreateCameraPath turns
 * a point sequence into paired camera and target positions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Vectrosity;

public class TbSketchObject : TbBasic {

    /// <summary>
    /// TSO_3D selects the spline in CreateLine; every other value, including TSO_INITIAL set by
    /// Init, draws the plane mesh.
    /// </summary>
    public enum TYPE
    {
        TSO_NONE,
        TSO_INITIAL,
        TSO_2D,
        TSO_3D
    }

    private TbSketchManager m_sketchManager;
    /// <summary>
    /// Created by the first 3D CreateLine and reused afterwards; it holds 200 points and is freed
    /// in OnDestroy.
    /// </summary>
    private VectorLine m_spline;

    public List<Vector3> m_vDrawPositionList;
    /// <summary>
    /// World position of the first point, captured by Localize; while m_bLocalized is true the list
    /// holds points relative to it.
    /// </summary>
    public Vector3 m_vOriginPos;
    public Material m_lineMaterial;
    public GameObject m_goMesh;
    /// <summary>
    /// Rotation recorded by ApplyRotationToDrawPositionArray; the array overload of CreateLine and
    /// CreateCameraPath(list) apply it, and ClearLine resets it.
    /// </summary>
    public Quaternion m_rotation = Quaternion.identity;
    /// <summary>
    /// Local points with m_rotation removed, written by Localize and read by the parameterless
    /// CreateCameraPath and ApplyRotationToDrawPositionArray.
    /// </summary>
    public Vector3[] m_vArray;
    public TYPE m_type;
    /// <summary>
    /// True from Localize until ClearLine; it keeps the origin from being subtracted twice.
    /// </summary>
    public bool m_bLocalized;

    public TYPE Type {
        get { return m_type; }
        set { m_type = value; }
    }

    public int Count {
        get { return m_vDrawPositionList.Count; }
    }

    public TbSketchManager SketchManager {
        get { return m_sketchManager; }
    }

    void OnDestroy()
    {
        // Frees the spline line and hands any mesh back to MeshManager when Unity destroys the
        // object.
        VectorLine.Destroy(ref m_spline);
        if (m_goMesh != null) {
            WorldManager.MeshManager.DeleteMesh(m_goMesh);
            m_goMesh = null;
        }
    }

    public override void Init()
    {
        m_type = TYPE.TSO_INITIAL;
        m_sketchManager = WorldManager.SketchManager;

        m_bInitialized = true;
    }

    public void CreateLine(List<Vector3> drawList, int nCount, Vector3 originPos)
    {
        if (m_type == TYPE.TSO_3D) {
            // Works on a copy so the caller's local points are not moved.
            Vector3[] drawArray = drawList.ToArray();
            for (int i = 0; i < nCount; i++)
                drawArray[i] += originPos;

            if (m_spline != null)
            {
                // MakeSpline fits 199 segments through the points into the line's 200-slot array,
                // whatever the input count.
                m_spline.MakeSpline(drawArray, 199);
            }
            else
            {
                // The line gets its own copy of m_lineMaterial so tinting it green leaves the
                // shared material as it was.
                Material lineMat = new Material(m_lineMaterial);
                lineMat.color = Color.green;

                m_spline = new VectorLine("TbSpline", new Vector3[200], lineMat, 2.0f, LineType.Continuous, Joins.Fill);
                m_spline.MakeSpline(drawArray, 199);
            }
            m_spline.Draw3D();
        } else {

            // Each redraw builds a new mesh, so the old one is deleted first; otherwise it would
            // stay in the scene.
            if (m_goMesh != null) {
                WorldManager.MeshManager.DeleteMesh(m_goMesh);
                m_goMesh = null;
            }

            Color color = Color.blue;
            color.a = 0.5f;

            // Builds the mesh from indices 0 through nCount - 1 in blue at 50% alpha, then swaps
            // in the UnlitAlpha shader found by name.
            m_goMesh = WorldManager.MeshManager.CreatePlaneMesh(drawList, 0, nCount - 1, color, originPos, 0.1f);
            m_goMesh.renderer.material.shader = Shader.Find("UnlitAlpha");
        }
    }

    public void CreateLine(Vector3[] drawArray, int nCount, Vector3 originPos)
    {
        if (m_type == TYPE.TSO_3D) {
            // Cloned so rotating and offsetting leave the caller's array, often m_vArray,
            // unchanged.
            Vector3[] workArray = (Vector3[])drawArray.Clone();
            // Rotates about the local origin first, then moves to originPos, so the unrotated
            // m_vArray comes out matching the rotated list.
            for (int i = 0; i < nCount; i++)
                workArray[i] = m_rotation * workArray[i] + originPos;

            if (m_spline != null)
                m_spline.MakeSpline(workArray, 199);
            else
            {
                Material lineMat = new Material(m_lineMaterial);
                lineMat.color = Color.green;

                m_spline = new VectorLine("TbSpline", new Vector3[200], lineMat, 2.0f, LineType.Continuous, Joins.Fill);
                m_spline.MakeSpline(workArray, 199);
            }
            m_spline.Draw3D();
        } else {
            if (m_goMesh != null) {
                WorldManager.MeshManager.DeleteMesh(m_goMesh);
                m_goMesh = null;
            }

            Color color = Color.blue;
            color.a = 0.5f;

            // This branch builds the mesh from unrotated points and puts the rotation on the
            // transform instead of the vertices.
            m_goMesh = WorldManager.MeshManager.CreatePlaneMesh(drawArray, 0, nCount - 1, color, originPos, 0.1f);
            m_goMesh.renderer.material.shader = Shader.Find("UnlitAlpha");
            m_goMesh.transform.rotation = m_rotation;
        }
    }

    /// <summary>
    /// Empties the display but keeps the point list, put back in world coordinates. Resetting the
    /// flag and rotation lets the next Localize run again from identity.
    /// </summary>
    public void ClearLine()
    {
        if (m_spline != null)
        {
            // Zeroing the points and redrawing blanks the spline while keeping the VectorLine for
            // the next CreateLine.
            m_spline.ZeroPoints();
            m_spline.minDrawIndex = 0;
            m_spline.Draw3D();
        }

        if (m_goMesh != null) {
            WorldManager.MeshManager.DeleteMesh(m_goMesh);
            m_goMesh = null;
        }

        if (m_bLocalized)
            for (int i = 0; i < m_vDrawPositionList.Count; i++) m_vDrawPositionList[i] += m_vOriginPos;
        m_bLocalized = false;
        m_rotation = Quaternion.identity;
    }

    public List<Vector3> Localize()
    {
        if (m_bLocalized == false) {
            // Needs at least one point; an empty list throws here. Example: (5,0,5),(6,0,7) become
            // (0,0,0),(1,0,2) with origin (5,0,5).
            Vector3 sv = m_vDrawPositionList[0];
            m_vOriginPos = new Vector3(sv.x, sv.y, sv.z);
            for (int i = 0; i < m_vDrawPositionList.Count; i++) {
                m_vDrawPositionList[i] = m_vDrawPositionList[i] - m_vOriginPos;
            }

            m_bLocalized = true;

            // Inverse-rotating here lets CreateLine(array) reapply m_rotation and land back on the
            // current list; the drawing sits 0.02 above the origin.
            ConvertInverseRotationDrawPositionArray(m_rotation, out m_vArray);
            CreateLine(m_vArray, m_vArray.Length, m_vOriginPos + new Vector3(0, 0.02f, 0));
        }

        // Later calls skip the conversion and return the list as it is.
        return m_vDrawPositionList;
    }
    
    /// <summary>
    /// For each segment, the target is its midpoint and the camera sits 2 units to the side,
    /// perpendicular to the segment and the rotated up axis. Slot 0 is a lead-in, slots 1 to
    /// Count-1 come from segments, and Count is returned. Example with identity rotation: (0,0,0)
    /// to (2,0,0) gives target (1,0,0) and camera (1,0,-2).
    /// </summary>
    public int CreateCameraPath(List<Vector3> drawPositionList, out UnityEngine.Vector3[] camPath, out UnityEngine.Vector3[] tarPath)
    {
        int last = drawPositionList.Count - 1;

        Vector3[] camPos = new Vector3[drawPositionList.Count + 1];
        Vector3[] tarPos = new Vector3[drawPositionList.Count + 1];

        int camStart = 1;
        for (int i = 0; i < last; i++)
        {
            // 3개의 점위치 구함
            Vector3 pos1 = drawPositionList[i], pos2 = drawPositionList[i + 1], pos3 = drawPositionList[i + 1];
            // The helper point is 2 units above the segment end along the sketch's rotated up
            // axis, so dir2 supplies the vertical for the cross product.
            pos3 += m_rotation * Vector3.up * 2.0f;

            // 카메라위치 구함
            Vector3 dir1 = pos1 - pos2, dir2 = pos2 - pos3;
            // A segment parallel to that up axis gives a zero cross product, and normalizing zero
            // leaves the camera on the target.
            Vector3 crv = Vector3.Cross(dir1, dir2);
            crv.Normalize();
            crv *= 2.0f;
            dir1 *= 0.5f;
            // Subtracting half of p[i] - p[i+1] moves p[i] halfway toward p[i+1].
            Vector3 vTar = drawPositionList[i] - dir1;
            Vector3 vCam = vTar - crv;

            camPos[camStart].Set(vCam.x, vCam.y, vCam.z);
            tarPos[camStart++].Set(vTar.x, vTar.y, vTar.z);
        }

        // Needs at least two points, or reading camPos[2] throws; the lead-in camera steps 0.4
        // back from camera 1, against the direction to camera 2.
        Vector3 vDir = camPos[2] - camPos[1];
        vDir.Normalize();
        Vector3 vCEx = camPos[1] + (-vDir * 0.4f);
        camPos[0].Set(vCEx.x, vCEx.y, vCEx.z);

        // The targets start at the first point and end at the last point, in slot camStart.
        vCEx = drawPositionList[0]; tarPos[0].Set(vCEx.x, vCEx.y, vCEx.z);
        vCEx = drawPositionList[last]; tarPos[camStart].Set(vCEx.x, vCEx.y, vCEx.z);

        camPath = camPos;
        tarPath = tarPos;

        return camStart;
    }

    /// <summary>
    /// Same construction over m_vArray, so Localize must have filled it first.
    /// </summary>
    public int CreateCameraPath(out UnityEngine.Vector3[] camPath, out UnityEngine.Vector3[] tarPath)
    {
        int last = m_vArray.Length - 1;

        Vector3[] camPos = new Vector3[m_vArray.Length + 1];
        Vector3[] tarPos = new Vector3[m_vArray.Length + 1];

        int camStart = 1;
        for (int i = 0; i < last; i++)
        {
            // 3개의 점위치 구함
            Vector3 pos1 = m_vArray[i], pos2 = m_vArray[i + 1], pos3 = m_vArray[i + 1];
            // Here the helper point's y is set to 2 outright instead of offset from the end point,
            // and no rotation is used; an end point already at y 2 gives a zero dir2 and no
            // sideways offset.
            pos3.y = 2.0f;

            // 카메라위치 구함
            Vector3 dir1 = pos1 - pos2, dir2 = pos2 - pos3;
            Vector3 crv = Vector3.Cross(dir1, dir2);
            crv.Normalize();
            crv *= 2.0f;
            dir1 *= 0.5f;
            Vector3 vTar = m_vArray[i] - dir1;
            Vector3 vCam = vTar - crv;

            camPos[camStart].Set(vCam.x, vCam.y, vCam.z);
            tarPos[camStart++].Set(vTar.x, vTar.y, vTar.z);
        }

        Vector3 vDir = camPos[2] - camPos[1];
        vDir.Normalize();
        Vector3 vCEx = camPos[1] + (-vDir * 0.4f);
        camPos[0].Set(vCEx.x, vCEx.y, vCEx.z);

        vCEx = m_vArray[0]; tarPos[0].Set(vCEx.x, vCEx.y, vCEx.z);
        vCEx = m_vArray[last]; tarPos[camStart].Set(vCEx.x, vCEx.y, vCEx.z);

        camPath = camPos;
        tarPath = tarPos;

        return camStart;
    }

    /// <summary>
    /// Returns a new array and leaves the point list unchanged.
    /// </summary>
    public void ConvertInverseRotationDrawPositionArray(Quaternion rot, out Vector3[] outputArray)
    {
        Quaternion invRot = Quaternion.Inverse(rot);
        Vector3[] work = m_vDrawPositionList.ToArray();
        for (int i = 0; i < m_vDrawPositionList.Count; i++)
            work[i] = invRot * work[i];

        outputArray = work;
    }

    /// <summary>
    /// Overwrites the list with rot applied to the unrotated input, so repeated calls set a
    /// rotation instead of adding up; the input needs at least Count entries, and nothing is
    /// redrawn.
    /// </summary>
    public void ApplyRotationToDrawPositionArray(Quaternion rot, Vector3[] inputArray = null)
    {
        if (inputArray == null) inputArray = m_vArray;
        for (int i = 0; i < m_vDrawPositionList.Count; i++)
            m_vDrawPositionList[i] = rot * inputArray[i];

        m_rotation = rot;
    }
    
    /// <summary>
    /// Clears the points and removes the mesh and the GameObject; Unity then runs OnDestroy, which
    /// frees the spline.
    /// </summary>
    public void Destroy()
    {
        m_vDrawPositionList.Clear();
        WorldManager.MeshManager.DeleteMesh(m_goMesh);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Bounding boxes of the two segments on x and z (the ground) only; touching boxes count as overlapping.
    /// </summary>
    public static bool IsCrossBB(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        return Mathf.Max(p1.x, p2.x) >= Mathf.Min(p3.x, p4.x)
            && Mathf.Max(p3.x, p4.x) >= Mathf.Min(p1.x, p2.x)
            && Mathf.Max(p1.z, p2.z) >= Mathf.Min(p3.z, p4.z)
            && Mathf.Max(p3.z, p4.z) >= Mathf.Min(p1.z, p2.z);
    }

    /// <summary>
    /// Tests with cross products whether segments p1-p2 and p3-p4 cross on the x-z plane: a and b
    /// give the sides of p3 and p4 relative to p1-p2, and c and d give the sides of p1 and p2
    /// relative to p3-p4. A product at or below zero means opposite sides or touching, so shared
    /// endpoints count. The box test first drops collinear segments lying apart, where all four are
    /// zero. Example: (0,0,0)-(2,0,2) and (0,0,2)-(2,0,0) give a=-4, b=4, c=4, d=-4, so true.
    /// </summary>
    public static bool EvalIntersectLine(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        if (IsCrossBB(p1, p2, p3, p4))
        {
            double a = (p3.x - p1.x) * (p2.z - p1.z) - (p3.z - p1.z) * (p2.x - p1.x);
            double b = (p4.x - p1.x) * (p2.z - p1.z) - (p4.z - p1.z) * (p2.x - p1.x);
            double c = (p1.x - p3.x) * (p4.z - p3.z) - (p1.z - p3.z) * (p4.x - p3.x);
            double d = (p2.x - p3.x) * (p4.z - p3.z) - (p2.z - p3.z) * (p4.x - p3.x);

            if (a * b <= 0 && c * d <= 0)
                return true;
        }
        return false;
    }

    // 한번 그린 궤적에 덧붙여 그리기 edit에 편집된 점들이 저장된다.
    public static bool EditPath(TbSketchObject origin, TbSketchObject edit)
    {
        // Edits of five points or fewer return false untouched. Origin points are moved to world
        // space by adding its origin, while edit points are used as stored. The first crossing
        // edit segment sets before_count/findx1, and a later one sets after_count/findx2 and ends
        // the search, so at most two crossings count.
        int before_count = -1, after_count = -1;
        int findx1 = -1, findx2 = -1;
        bool bEdited = false;

        if (edit.Count > 5)
        {
            Vector3[] spos = origin.m_vDrawPositionList.ToArray();
            Vector3[] epos = edit.m_vDrawPositionList.ToArray();

            // original path에 이동된 원점을 더해서 이동된 위치로 맞춘다.
            for (int j = 0; j < spos.Length; j++) spos[j] += origin.m_vOriginPos;

            for (int j = 0; j < epos.Length - 1; j++)
            {
                for (int i = 0; i < spos.Length - 1; i++)
                {
                    // 새로 그리기위한 점들이 기존의 선분과 교차하는지 검사
                    if (TbSketchObject.EvalIntersectLine(epos[j], epos[j + 1], spos[i], spos[i + 1]))
                    {
                        if (before_count < 0)
                        {
                            before_count = j;
                            findx1 = i;
                        }
                        else
                        {
                            after_count = j;
                            findx2 = i;
                        }
                        bEdited = true;
                        // Only the first origin segment crossed by this edit segment is recorded.
                        break;
                    }
                }
                // A second crossing always has j >= 1, so after_count > 0 means two were found.
                if (after_count > 0) break;
            }

            if (bEdited)
            {
                edit.m_vDrawPositionList.Clear();
                if (after_count < 0)
                {

                    // With one crossing in the first half of the edit, the origin is kept up to it
                    // and the rest of the edit becomes the new tail; otherwise the start of the
                    // edit replaces the origin's head. Example: with 10 edit points, j=2 keeps the
                    // origin head and j=7 keeps the origin tail.
                    if (before_count < epos.Length - before_count)
                    {
                        for (int j = 0; j <= findx1; j++)
                            edit.m_vDrawPositionList.Add(spos[j]);

                        for (int j = before_count + 1; j < epos.Length; j++)
                            edit.m_vDrawPositionList.Add(epos[j]);
                    }
                    else
                    {
                        for (int j = 0; j <= before_count; j++)
                            edit.m_vDrawPositionList.Add(epos[j]);

                        for (int j = findx1 + 1; j < spos.Length; j++)
                            edit.m_vDrawPositionList.Add(spos[j]);
                    }
                }
                else
                {
                    // Two crossings: the edit points between them replace the origin points
                    // between findx1 and findx2.
                    for (int j = 0; j <= findx1; j++)
                        edit.m_vDrawPositionList.Add(spos[j]);

                    for (int j = before_count + 1; j <= after_count; j++)
                        edit.m_vDrawPositionList.Add(epos[j]);

                    for (int j = findx2 + 1; j < spos.Length; j++)
                        edit.m_vDrawPositionList.Add(spos[j]);
                }

                // A result shorter than the origin reports false, but the edit list has already
                // been rebuilt by then.
                if (edit.Count < spos.Length) bEdited = false;
            }
        }

        return bEdited;
    }

    /// <summary>
    /// Multiplies each point by quat on top of any rotation it already has, leaving m_rotation as
    /// it is, then redraws 0.02 above the origin if asked.
    /// </summary>
    public void SetRotation(Quaternion quat, bool bDrawLine = true)
    {
        for (int i = 0; i < m_vDrawPositionList.Count; i++) m_vDrawPositionList[i] = quat * m_vDrawPositionList[i];

        if (bDrawLine)
            CreateLine(m_vDrawPositionList, m_vDrawPositionList.Count, m_vOriginPos + new Vector3(0, 0.02f, 0));
    }
}
