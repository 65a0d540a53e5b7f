// Stand-in for the Standard Assets image effect GlowEffect: a camera component the scripts add and switch on and off; it renders nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
