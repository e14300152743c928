/*
 * Base letter motion: stores a phase offset and, by default, hides by deactivating the object.
 */
using UnityEngine;


public class Mover : MonoBehaviour
{
    [HideInInspector]
    public float m_offset;


    public void SetOffset(float _offset)
    {
        m_offset = _offset;
    }


    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
