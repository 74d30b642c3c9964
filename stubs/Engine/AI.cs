// Stand-in for the Unity engine's navigation: an agent moves straight toward its destination at
// its speed each frame; no nav mesh is baked. An obstacle only keeps whether it is enabled.

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public Vector3 destination;
        bool moving;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            moving = true;
            return true;
        }

        internal static void StepAll(float dt)
        {
            foreach (var a in GameObject.ActiveComponents<NavMeshAgent>())
                if (a.enabled && a.moving)
                    a.transform.position = Vector3.MoveTowards(a.transform.position, a.destination, a.speed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour { }
}
