// Stand-in for the engine (UnityEngine.AI): a navigation agent that walks straight to its destination (no navmesh).
namespace UnityEngine.AI
{
	/// <summary>Each frame moves its transform in the horizontal plane straight towards its destination by
	/// `speed` × the frame's deltaTime (game time), stopping at stoppingDistance; turns to face its motion
	/// when updateRotation is set.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, stoppingDistance, baseOffset;
		public bool isStopped, updateRotation = true;
		public Vector3 velocity;
		public bool hasPath { get; private set; }
		Vector3 target;

		public bool SetDestination(Vector3 target) { this.target = target; hasPath = true; return true; }
		public void ResetPath() { hasPath = false; }
		public void Resume() { isStopped = false; }

		protected internal override void EngineFrameStep(float dt)
		{
			velocity = Vector3.zero;
			if (!hasPath || isStopped) return;
			Vector3 d = target - transform.position;
			d.y = 0f;
			float left = d.magnitude - stoppingDistance;
			if (left <= 0f || speed <= 0f) return;
			Vector3 dir = d / d.magnitude;
			velocity = dir * speed;
			transform.position += dir * Mathf.Min(speed * dt, left);
			if (updateRotation) transform.rotation = Quaternion.LookRotation(dir);
		}
	}

	public class NavMeshObstacle : Behaviour { }
}
