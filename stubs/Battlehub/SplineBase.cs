// Stand-in for the spline store asset (Battlehub.MeshDeformer2): a closed path through the
// positions of the spline's child transforms, in order, and a follower that travels along it.
using UnityEngine;

namespace Battlehub.MeshDeformer2
{
    public class SplineBase : MonoBehaviour
    {
        // The point at a distance from the path's start, looping, and the direction of travel there.
        internal Vector3 PointAt(float distance, out Vector3 direction)
        {
            int count = transform.childCount;
            direction = Vector3.forward;
            if (count == 0) return transform.position;
            float length = 0;
            for (int i = 0; i < count; i++) length += Segment(i).magnitude;
            if (length <= 0) return transform.GetChild(0).position;
            distance %= length;
            if (distance < 0) distance += length;
            int index = 0;
            for (; index < count - 1 && distance > Segment(index).magnitude; index++) distance -= Segment(index).magnitude;
            direction = Segment(index).normalized;
            return transform.GetChild(index).position + direction * distance;
        }

        Vector3 Segment(int i) => transform.GetChild((i + 1) % transform.childCount).position - transform.GetChild(i).position;
    }

    public class SplineFollow : MonoBehaviour
    {
        public SplineBase Spline;
        public float Speed;
        // How far along the path this follower is; a copy goes on from the same point.
        [SerializeField] float travelled;

        void Update()
        {
            if (Spline == null) return;
            travelled += Speed * Time.deltaTime;
            transform.position = Spline.PointAt(travelled, out var direction);
            if (direction.sqrMagnitude > 0) transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }
}
