// Small working replacements for two effect-pack scripts: SM_moveThis_C (steady translation,
// timed self-destroy) and FXQ_MoveParticle (moves a particle object round a circle).
using UnityEngine;

public class SM_moveThis_C : MonoBehaviour
{
    /// <summary>World-space speed in units per second.</summary>
    public float translationSpeedX;
    public float translationSpeedY;
    public float translationSpeedZ;

    void Update()
    {
        transform.position += new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime;
    }

    public void DestroyIn(float seconds)
    {
        Destroy(gameObject, seconds);
    }
}

/// <summary>Circles its object round its start point in the local x/y plane (the plane of the
/// highlighted sprite): CircleHighlightSettings sets the radius to the sprite's size.</summary>
public class FXQ_MoveParticle : MonoBehaviour
{
    /// <summary>Radius in local units.</summary>
    public float m_Range = 1f;
    /// <summary>Degrees per second.</summary>
    public float m_Speed = 360f;

    Vector3 centre;
    float angle;

    void Start() { centre = transform.localPosition; }

    void Update()
    {
        angle = (angle + m_Speed * Time.deltaTime) % 360f;
        float rad = angle * Mathf.Deg2Rad;
        transform.localPosition = centre + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f) * m_Range;
    }
}
