// Stand-in for Unity's navigation (UnityEngine.AI.NavMeshAgent): own code, written from the game's calls. There is
// no navigation mesh: the agent walks its transform in a straight line toward its destination at its speed, turning it
// about the vertical axis to face that way at Unity's default angular speed (120 degrees a second).
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        [System.NonSerialized] bool hasDestination;
        [System.NonSerialized] Vector3 target;
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get => hasDestination ? target : transform.position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target) { this.target = target; hasDestination = true; return true; }

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasDestination || isStopped) return;
            Vector3 to = target - transform.position;
            float left = to.magnitude - stoppingDistance;
            if (left <= 0) return;
            float step = Mathf.Min(speed * Time.deltaTime, left);
            transform.position += to.normalized * step;
            Vector3 flat = new Vector3(to.x, 0, to.z);
            if (flat.sqrMagnitude > 0) transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), 120f * Time.deltaTime);
            if (Time.deltaTime > 0) velocity = to.normalized * (step / Time.deltaTime);
        }
        void OnDisable() => velocity = Vector3.zero;
    }
}
