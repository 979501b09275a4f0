// Stand-in for Unity's AI navigation (UnityEngine.AI): a NavMeshAgent that moves straight towards its destination at its speed each frame (the engine steps it after Update) until it is within its stopping distance; SamplePosition returns the point itself.
using UnityEngine;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always succeeds with the source point itself, ignoring maxDistance and areaMask, unlike
        /// Unity, which returns false when no NavMesh point lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
            return true;
        }
    }


    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        private bool _hasPath;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int avoidancePriority { get; set; } = 50;
        public bool updateRotation { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool isStopped { get; set; }
        public bool pathPending => false;
        public bool hasPath => _hasPath;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => _destination; set => SetDestination(value); }
        public float remainingDistance => _hasPath ? Vector3.Distance(Flat(transform.position), Flat(_destination)) : 0f;

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }
        public void ResetPath() { _hasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 position) { transform.position = position; _hasPath = false; return true; }
        public void Move(Vector3 offset) => transform.position += offset;

        /// <summary>Run by the player loop once a frame, after Update.</summary>
        internal void Step()
        {
            if (!_hasPath || isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = transform.position;
            Vector3 to = Flat(_destination) - Flat(pos);
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 0.01f)) { velocity = Vector3.zero; return; }
            // Full speed straight across the XZ plane, ignoring acceleration, obstacles and
            // avoidance, unlike Unity's agent, which follows a computed path.
            float step = Mathf.Min(speed * Time.deltaTime, dist);
            Vector3 dir = to / dist;
            velocity = Time.deltaTime > 0 ? dir * speed : Vector3.zero;
            if (updatePosition) transform.position = pos + dir * Mathf.Max(step, 0f);
            if (updateRotation) transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * Time.deltaTime);
        }
    }
}
