/*
 * Evaluates a point on one segment of a uniform cubic B-spline or a Catmull-Rom spline from four
 * control points. SetSplineArray builds those four points by copying the entries at idx-1, idx,
 * idx+1 and idx+2 of a position array or list into a new four-element array. That array is then
 * passed to CalcBSpline or CalcCatmul with fU between 0 and 1 to sample the segment between its
 * second and third points.
 */
using UnityEngine;
using System.Collections.Generic;

class TbCalcSpline {

    /// <summary>
    /// It calculates a point on a uniform cubic B-spline.
    /// The BSpline is defined with a matrix below (scaled by 1/6):
    /// _			_ / P0	
    /// |1  4  1  0|/  P1
    /// |-3 0  3  0| P2
    /// |3  -6 3  0| P3
    /// | -1 3 -3 1|
    /// -		   _/
    /// fU is a value of 0 ~ 1. 
    /// The formula is: (P0*(1-fU)*(1-fU)*(1-fU)+P1*(3*fU*fU*fU-6*fU*fU+4)+
    ///  P2*(-3*fU*fU*fU+3*fU*fU+3*fU+1)+P3*fU*fU*fU) / 6.
    /// </summary>   
    public static void CalcBSpline(Vector3[] splineArray, out Vector3 result, float fU) {
        //f4 = 1/6
        float f4Inv = 1f / 6f;
        //f0 = (1.0f -u) * (1.0f - u) * (1.0f - u)	
        float f0 = (1.0f - fU) * (1.0f - fU) * (1.0f - fU);
        //fu2 = fu * fu;
        float fU2 = fU * fU;
        //fu3 = fu * fu * fu;
        float fU3 = fU2 * fU;
        // Each axis uses the same four weights, which add up to 1 for any fU. At fU=0 they are
        // 1/6, 4/6, 1/6, 0 and at fU=1 they are 0, 1/6, 4/6, 1/6, so the curve is smoothed and in
        // general passes through none of the control points.
        result.x = (splineArray[0].x * (f0 * f4Inv)) +
            (splineArray[1].x * ((3.0f * fU3 - 6.0f * fU2 + 4.0f) * f4Inv)) +
            (splineArray[2].x * ((-3.0f * fU3 + 3.0f * fU2 + 3.0f * fU + 1.0f) * f4Inv)) +
            (splineArray[3].x * (fU3 * f4Inv));
        result.y = (splineArray[0].y * (f0 * f4Inv)) +
            (splineArray[1].y * ((3.0f * fU3 - 6.0f * fU2 + 4.0f) * f4Inv)) +
            (splineArray[2].y * ((-3.0f * fU3 + 3.0f * fU2 + 3.0f * fU + 1.0f) * f4Inv)) +
            (splineArray[3].y * (fU3 * f4Inv));
        result.z = (splineArray[0].z * (f0 * f4Inv)) +
            (splineArray[1].z * ((3.0f * fU3 - 6.0f * fU2 + 4.0f) * f4Inv)) +
            (splineArray[2].z * ((-3.0f * fU3 + 3.0f * fU2 + 3.0f * fU + 1.0f) * f4Inv)) +
            (splineArray[3].z * (fU3 * f4Inv));
    }

    /// <summary>
    /// The Catmul_Rom Spline is defined like below
    /// _			  _/ P0	
    /// | -1/2  3/2  -3/2 1/2 | P1
    /// | 1	-5/2   2	-1/2| P2
    /// |-1/2   0	   1/2	0| P3
    /// | 0	   1	0	0  |/
    /// -		      _/
    /// </summary>
    public static void CalcCatmul(Vector3[] splineArray, out Vector3 result, float fU) {
        float fU2 = fU * fU;
        float fU3 = fU2 * fU;
        // At fU=0 the weights are 0, 1, 0, 0 and at fU=1 they are 0, 0, 1, 0, so unlike the
        // B-spline this curve passes exactly through splineArray[1] at the start and
        // splineArray[2] at the end.
        result.x = (splineArray[0].x * (-0.5f * fU3 + fU2 - 0.5f * fU)) +
        (splineArray[1].x * (1.5f * fU3 - 2.5f * fU2 + 1.0f)) +
        (splineArray[2].x * (-1.5f * fU3 + 2f * fU2 + 0.5f * fU)) +
        (splineArray[3].x * (0.5f * fU3 - 0.5f * fU2));
        result.y = (splineArray[0].y * (-0.5f * fU3 + fU2 - 0.5f * fU)) +
        (splineArray[1].y * (1.5f * fU3 - 2.5f * fU2 + 1.0f)) +
        (splineArray[2].y * (-1.5f * fU3 + 2f * fU2 + 0.5f * fU)) +
        (splineArray[3].y * (0.5f * fU3 - 0.5f * fU2));
        result.z = (splineArray[0].z * (-0.5f * fU3 + fU2 - 0.5f * fU)) +
        (splineArray[1].z * (1.5f * fU3 - 2.5f * fU2 + 1.0f)) +
        (splineArray[2].z * (-1.5f * fU3 + 2f * fU2 + 0.5f * fU)) +
        (splineArray[3].z * (0.5f * fU3 - 0.5f * fU2));
    }

    public static void SetSplineArray(out Vector3[] splineArray, Vector3[] positionArray, int idx) {
        splineArray = new Vector3[4];
        // Only the upper bound is checked. With Length 5, idx 1 or 2 fills the array, and idx 3 or
        // more leaves all four entries at zero. idx 0 reads index -1, so callers must pass an idx
        // of at least 1.
        if (idx < positionArray.Length - 2) {
                splineArray[0].Set(positionArray[idx - 1].x, positionArray[idx - 1].y, positionArray[idx - 1].z);
            splineArray[1].Set(positionArray[idx].x, positionArray[idx].y, positionArray[idx].z);
            splineArray[2].Set(positionArray[idx + 1].x, positionArray[idx + 1].y, positionArray[idx + 1].z);
            splineArray[3].Set(positionArray[idx + 2].x, positionArray[idx + 2].y, positionArray[idx + 2].z);
        }
    }

    public static void SetSplineArray(out Vector3[] splineArray, List<Vector3> positionArray, int idx) {
        splineArray = new Vector3[4];
        // Same rule as the array version, using Count instead of Length: a list of 5 points
        // accepts idx 1 or 2.
        if (idx < positionArray.Count - 2) {
                splineArray[0].Set(positionArray[idx - 1].x, positionArray[idx - 1].y, positionArray[idx - 1].z);
            splineArray[1].Set(positionArray[idx].x, positionArray[idx].y, positionArray[idx].z);
            splineArray[2].Set(positionArray[idx + 1].x, positionArray[idx + 1].y, positionArray[idx + 1].z);
            splineArray[3].Set(positionArray[idx + 2].x, positionArray[idx + 2].y, positionArray[idx + 2].z);
        }
    }
}
