/*
 * Doubly linked node component: each jewel keeps public links to its neighbours, which Next and
 * Prev read back.
 */
using UnityEngine;

public class TbLarvaJewel : MonoBehaviour {
  public TbLarvaJewel m_next;
  public TbLarvaJewel m_prev;

  public TbLarvaJewel Next {
    get {
      return m_next;
    }
  }

  public TbLarvaJewel Prev {
    get {
      return m_prev;
    }
  }


public TbLarvaJewel()
{
}
}
