// Stand-in for NGUI's UIRoot: the root of a UI hierarchy. The scripts only reach its transform, so it holds nothing.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
