// Stand-in for the Standard Assets image effect DepthOfField34: a camera component the scripts add and switch on and off; it renders nothing.
using UnityEngine;

public class DepthOfField34 : MonoBehaviour
{
}
