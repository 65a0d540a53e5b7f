// Stand-in for the Standard Assets image effect MotionBlur: a camera component the scripts add and switch on and off; it renders nothing.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}
