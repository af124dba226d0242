using UnityEngine;

// Message slot container 's element
// scrollview's component, ref ex: JalrizoMsgSlot
public class JalrizoSlot : MonoBehaviour {

  // Public State

  // Set Slot work size
  public Vector2 m_SlotSize;
  

  void Start () {
    

    // Layout needs a positive size; this check only logs and does not disable the slot.
    if(m_SlotSize.x <= 0.0f || m_SlotSize.y <= 0.0f)
    {
      Debug.LogError("m_SlotSize <= 0"  ); 
      return;
    }

  }
}
