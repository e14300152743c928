/*
 * Turns a target transform back and forth about the vertical axis, its swing shrinking from 90
 * degrees toward 20 and, after Hide, growing until the object destroys itself.
 */
using UnityEngine;


public class MoverFlipper : Mover
{
    private const float ROTATION_SPEED = 3f;


    private enum State
    {
        Great, Hide
    }

    [SerializeField]
    private Transform m_targetTransform;

    private State m_state;
    private float m_timer;

    private float m_amplitude;


    private void Start()
    {
        
        m_state = State.Great;
        m_timer = 0f;

        m_amplitude = 90f;

        Vector3 currentPos = transform.position;
        // The camera-to-object direction flattened to the ground plane, so LookAt turns the object
        // to face straight away from the camera horizontally.
        Vector3 camToMe = currentPos - Camera.main.transform.position;
        camToMe.y = 0f;

        Vector3 lookAtPoint = currentPos + camToMe;
        transform.LookAt(lookAtPoint);
    }


    private void Update()
    {
        float angleRange = Mathf.Cos(m_timer + m_offset) * m_amplitude * -1f;
        float angle = Mathf.Clamp(angleRange, -90f, 90f);

        if (m_state == State.Great)
        {
            // Per-frame factors, so the rate follows the frame rate: 90 shrinks to 20 in about 75
            // frames, and after Hide 20 grows past 120 in about 19 frames.
            if (m_amplitude > 20)
            {
                m_amplitude *= 0.98f;

                if (m_amplitude < 20)
                    m_amplitude = 20;
            }
        }
        else if (m_state == State.Hide)
        {
            if(m_amplitude < 120)
            {
                m_amplitude *= 1.1f;
                if (m_amplitude >= 120)
                {
                    Destroy(gameObject);
                }
            }
        }

        m_timer += Time.deltaTime * ROTATION_SPEED;
        m_targetTransform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
    }


    public override void Hide()
    {
        Debug.Log("Hide flipper!");
        m_state = State.Hide;
    }
}
