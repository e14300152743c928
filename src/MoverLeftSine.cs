/*
 * Moves the object left at m_moveSpeed units per second in local space while it bobs around its
 * starting height and tilts by up to 10 degrees, both on a sine of its own clock.
 */
using UnityEngine;


public class MoverLeftSine : Mover
{
    private Transform m_transform;
    private Vector3 m_position;
    private float m_startY;

    private float m_time;

    [SerializeField]
    private float m_moveSpeed = 1f;

    [SerializeField]
    private float m_timeSpeed = 2f;

    [SerializeField]
    private float m_amplitude = 1f;


    private void Start()
    {
        m_transform = transform;
        m_position = m_transform.localPosition;
        m_startY = m_position.y;
    }


    private void Update()
    {
        float dt = Time.deltaTime;

        // time
        m_time += dt * m_timeSpeed;

        m_position.x -= m_moveSpeed * dt;
        // The offset is subtracted, so each later letter from Printer lags the one before it.
        m_position.y = m_startY + Mathf.Sin(m_time - m_offset) * m_amplitude;

        m_transform.localPosition = m_position;
        m_transform.localRotation = Quaternion.AngleAxis(Mathf.Sin(m_time - m_offset) * 10f, Vector3.forward);
    }
}
