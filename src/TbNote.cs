/// <summary>
/// Holds one note's measure, float position and shape type. The constructor casts the raw int
/// straight to TYPE, so 0 gives TRIANGLE and 3 gives CIRCLE, while any other int is kept as an
/// unnamed enum value.
/// </summary>
public class TbNote {
  public enum TYPE {
    TRIANGLE = 0,
    SQUARE,
    SCISSOR,
    CIRCLE
  }

  int m_iMeasure;
  float m_fPosition;
  TYPE m_type;

  public TbNote(int iMeasure, float fPosition, int iNoteType) {
    m_iMeasure = iMeasure;
    m_fPosition = fPosition;
    m_type = (TYPE)iNoteType;
  }

  public TYPE Type {
    get {
      return m_type;
    }
    set {
      m_type = value;
    }
  }

  public int Measure {
    get {
      return m_iMeasure;
    }
    set {
      m_iMeasure = value;
    }
  }

  public float Position {
    get {
      return m_fPosition;
    }
    set {
      m_fPosition = value;
    }
  }
}
