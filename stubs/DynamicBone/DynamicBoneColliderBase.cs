// Stand-in for the base class of the Dynamic Bone asset (outside code that no registry serves):
// only what DynamicBonePlaneCollider uses.
using UnityEngine;

public abstract class DynamicBoneColliderBase : MonoBehaviour
{
    public enum Direction
    {
        X,
        Y,
        Z,
    }

    public enum Bound
    {
        Outside,
        Inside,
    }

    public Direction m_Direction;
    public Vector3 m_Center;
    public Bound m_Bound;

    public abstract bool Collide(ref Vector3 particlePosition, float particleRadius);
}
