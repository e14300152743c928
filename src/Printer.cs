/*
 * Turns the message string into a row of letter objects, one per character, created in Awake from
 * letterPrefab, placed spacing apart on local x and left inactive. Go activates them all at once;
 * Hide asks each letter's Mover to hide.
 */
using UnityEngine;

public class Printer : MonoBehaviour
{
    private enum Align
    {
        Left, Center, Right
    }

    [SerializeField]
    private string message;

    [SerializeField]
    private Material fontMaterial;
    
    [SerializeField]
    private SetLetter letterPrefab;

    [SerializeField]
    private Align m_align;

    [SerializeField]
    private float spacing = 1f;

    [SerializeField]
    private float m_offset = 1f;


    private Transform m_transform;
    private Mover[] m_letters;
    private GameObject[] m_lettersGO;


    private void Awake()
    {
        m_transform = transform;

        char[] letters = message.ToCharArray();
        m_letters = new Mover[letters.Length];
        m_lettersGO = new GameObject[letters.Length];

        Vector3 pos = Vector3.zero;

        float moverOffset = 0f;

        // ALIGN
        if(m_align != Align.Left)
        {
            // With 5 letters and spacing 1 the row spans 4, so Center starts at -2 and ends at 2,
            // and Right starts at -4 and ends at 0.
            float totalWidth = spacing * (letters.Length - 1);
            if (m_align == Align.Center)
                pos.x = totalWidth * -0.5f;

            else if(m_align == Align.Right)
                pos.x = totalWidth * -1f;
        }



        for (int i = 0; i < letters.Length; i++)
        {
            char letter = letters[i];

            SetLetter inst = Instantiate(letterPrefab);
            inst.Doit(letter, fontMaterial);

            Transform t = inst.transform;
            t.parent = m_transform;
            t.localPosition = pos;

            pos.x += spacing;


            GameObject go = inst.gameObject;
            m_lettersGO[i] = go;
            // Left inactive until Go, so the movers' Start runs only when the text appears and
            // records the position at that moment.
            go.SetActive(false);

            Mover mover = inst.GetComponent<Mover>();
            // Letters without a Mover leave a null slot that Hide skips, and only letters with one
            // advance the phase offset.
            if(mover)
            {
                m_letters[i] = mover;

                mover.SetOffset(moverOffset);
                moverOffset += m_offset;
            }
        }
    }

    public void Go()
    {
        for(int i = 0; i < m_lettersGO.Length; i++)
        {
            GameObject go = m_lettersGO[i];
            go.SetActive(true);
        }
    }


    public void Hide()
    {
        for(int i = 0; i < m_letters.Length; i++)
        {
            Mover mover = m_letters[i];
            if(mover)
                mover.Hide();
        }
    }
}
