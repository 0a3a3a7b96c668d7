/*
 * Keeps particles on one side of an infinite plane that passes through m_Center in this object's
 * space and faces along one of its local axes. Collide moves a particle that is on the wrong side
 * straight onto the plane and returns whether it moved it. OnDrawGizmosSelected draws the same
 * plane's normal for editing.
 */
using UnityEngine;

[AddComponentMenu("Dynamic Bone/Dynamic Bone Plane Collider")]
public class DynamicBonePlaneCollider : DynamicBoneColliderBase
{
	private void OnValidate() {
	}

	public override bool Collide(ref Vector3 particlePosition, float particleRadius)
	{
        // World up is kept only when m_Direction matches none of the three cases; otherwise the
        // normal follows this transform's rotation.
        Vector3 planeNormal = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X:
                planeNormal = transform.right;
                break;
            case Direction.Y:
                planeNormal = transform.up;
                break;
            case Direction.Z:
                planeNormal = transform.forward;
                break;
        }

        Vector3 planePoint = transform.TransformPoint(m_Center);
        Plane plane = new Plane(planeNormal, planePoint);

        // Signed distance, positive on the side the normal points to. Subtracting normal times
        // distance projects the point onto the plane: with the plane at y = 0 facing up and
        // Outside, a particle at y = -0.3 gives dist -0.3 and ends at y = 0.
        float dist = plane.GetDistanceToPoint(particlePosition);
        if (m_Bound == Bound.Outside)
        {
            if (dist < 0.0f)
            {
                particlePosition -= planeNormal * dist;
                return true;
            }
        }
        else
        {
            if (dist > 0.0f)
            {
                particlePosition -= planeNormal * dist;
                return true;
            }
        }

		return false;
	}

    private void OnDrawGizmosSelected() {

        if (!enabled) return;

        
        if (m_Bound == Bound.Outside)
            Gizmos.color = Color.yellow;
        else
            Gizmos.color = Color.magenta;

        Vector3 planeNormal = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X:
                planeNormal = transform.right;
                break;
            case Direction.Y:
                planeNormal = transform.up;
                break;
            case Direction.Z:
                planeNormal = transform.forward;
                break;
        }

        Vector3 planePoint = transform.TransformPoint(m_Center);
        // Yellow marks Outside and magenta Inside; the line is one unit long because transform
        // axes are unit vectors.
        Gizmos.DrawLine(planePoint,planePoint + planeNormal);
    }
}
