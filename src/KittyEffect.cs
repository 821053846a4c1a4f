/*
 * Makes a particle or trail effect follow a host transform. Each FixedUpdate places it behind the
 * host along the host's horizontal backward direction and turns it to face that way or to point
 * up. useParticle chooses whether switching on, off and pausing act on the particle system or the
 * trail, and attach must run first so hostTr is set.
 */
using UnityEngine;

public sealed class KittyEffect : MonoBehaviour
{
    public Transform hostTr;
    public bool lookAtZAxis = true;
    public Vector3 offset;
    public bool noYOffset;
    public bool useParticle = true;
    public bool growthBySpeed;
    public float directCoeff = 1;
    public ParticleSystem ps;
    public TrailRenderer trail;
    
    
    private Vector3 _tmpVec3;
    private Vector3 _direct;
    private float _oldY;

    public void attach(Transform tr)
    {
        hostTr = tr;
        // The effect's current world position becomes offset; later only its z (distance behind
        // the host) and y (height above the host) are used.
        offset = transform.position;
    }

    public void turnOn()
    {
        if (useParticle)
        {
            ps.enableEmission = true;
            ps.Play();
        }
        else
        {
            trail.enabled = true;
        }
    }

    public void turnOff()
    {
        if (useParticle)
        {
            // Unlike pause, which only stops emission, this also removes particles already
            // emitted.
            ps.Pause();
            ps.Clear();
        }
        else
        {
            trail.enabled = false;
        }
    }

    public void pause()
    {
        if (useParticle)
        {
            ps.enableEmission = false;
        }
        else
        {
            trail.enabled = false;
        }
    }

    public void setEmissionRate(float rate)
    {
        if (useParticle)
        {
            ps.emissionRate = rate;
        }
    }

    private void FixedUpdate()
    {
        // The backward direction is flattened and normalized so a tilted host still places the
        // effect offset.z away horizontally.
        _direct = -hostTr.forward;
        _direct.y = 0;
        _direct.Normalize();
        if (noYOffset)
        {
            _tmpVec3 = hostTr.position + _direct * offset.z;
            _tmpVec3.y = transform.position.y;
            transform.position = _tmpVec3;
        }
        else
        {
            transform.position = hostTr.position + _direct * offset.z + Vector3.up * offset.y;
        }

        if (lookAtZAxis)
        {
            transform.rotation = Quaternion.LookRotation(_direct * directCoeff);
        }
        else
        {
            // The effect's forward points up, scaled by directCoeff, and its up axis points toward
            // the backward direction.
            transform.rotation = Quaternion.LookRotation(Vector3.up * directCoeff , _direct);
        }
    }
}
