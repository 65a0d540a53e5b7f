// Stand-in for the Shatter Toolkit's WorldUvMapper: the component that maps the UVs of shattered pieces; the scripts only add it.
using UnityEngine;

public class WorldUvMapper : MonoBehaviour
{
}
