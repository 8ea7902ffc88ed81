// Stand-in for UnityEngine.AI.NavMeshAgent and the AI Navigation package's NavMeshSurface. The
// agent walks straight toward its destination at its speed while not stopped; no mesh is baked.
using System;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] private float _speed = 3.5f;
        private Vector3 _destination;
        private bool _hasDestination;

        public bool isStopped { get; set; }

        /// <summary>
        /// Always returns true and computes no path, unlike Unity, which returns false when the
        /// destination request fails.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasDestination = true;
            return true;
        }

        internal void Tick(float deltaTime)
        {
            if (isStopped || !_hasDestination) return;
            Vector3 position = transform.position;
            var toTarget = new Vector3(_destination.x - position.x, 0f, _destination.z - position.z);
            float distance = toTarget.magnitude;
            if (distance < 0.01f) return;
            transform.position = position + toTarget.normalized * Math.Min(_speed * deltaTime, distance);
            transform.rotation = Quaternion.Euler(0f, (float)(Math.Atan2(toTarget.x, toTarget.z) * 180.0 / Math.PI), 0f);
        }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour
    {
        public UnityEngine.LayerMask layerMask { get; set; } = -1;
        public bool HasData { get; private set; }
        public void BuildNavMesh() => HasData = true;
        public void RemoveData() => HasData = false;
    }
}
