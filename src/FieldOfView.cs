/*
 * Draws a flat fan-shaped view mesh each LateUpdate by casting horizontal rays across viewAngle
 * against obstacleMask, converting the hit or end points into local space and joining them into a
 * triangle fan around this object. When neighbouring rays disagree, FindEdge bisects between them
 * so the shadow edge lands on an obstacle corner. Two optional eco setups gather objects tagged
 * "Obstacle" and "Box" and start a per-frame coroutine that sets meshResolution from the distance
 * to the nearest obstacle. FindAllObstacles uses box corners and EcoMode uses object centres.
 * Start must run first, because it caches the transform and sets the corner height that the other
 * methods read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldOfView : MonoBehaviour
{

    public float viewRadius;
    //Угол зрения
    [Range(0, 360)]
    public float viewAngle;
    [HideInInspector]
    public List<Transform> visibleTargets = new List<Transform>();
    /// <summary>
    /// Cached in Start, and read by every raycast, every angle and both eco coroutines, so none of
    /// them may run before Start.
    /// </summary>
    private Transform t;

    //Объекты, которые замечает радиус
    public LayerMask targetMask;
    //Солид объекты, блокирующие луч
    public LayerMask obstacleMask;

    //Количество лучей на один градус
    public float meshResolution;
    //Количество итераций, для улуччшения края тени
    public int edgeResolveIterations;
    /// <summary>
    /// Two neighbouring rays that both hit, but whose distances differ by more than this, are
    /// treated as straddling an edge and trigger FindEdge.
    /// </summary>
    public float edgeDstThreshold;

    public MeshFilter viewMeshFilter;
    /// <summary>
    /// Created once in Start and refilled in place on every LateUpdate.
    /// </summary>
    Mesh viewMesh;

    GameObject[] StaticCubes;
    GameObject[] RigidCubes;

    //Позиция коробок
    Transform[] ObstaclesB;
    Box[] Obstacles;
    /// <summary>
    /// Holds four corners for each entry of Obstacles, in the same order, so box n occupies indices
    /// 4n to 4n+3.
    /// </summary>
    Vector3[] AllBounds;

    /// <summary>
    /// Wraps a BoxCollider so its horizontal footprint corners can be read again whenever the box
    /// moves.
    /// </summary>
    private class Box
    {
        private BoxCollider thisBox;
        public Box(BoxCollider c)
        {
            thisBox = c;
        }

        /// <summary>
        /// Returns the four corners of the collider's world-space bounds, all at height yPos, so
        /// distances are measured in the viewer's horizontal plane rather than to the box's top or
        /// bottom.
        /// </summary>
        public Vector3[] GetEdges()
        {
            return new Vector3[] { new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.max.z),
                new Vector3(thisBox.bounds.max.x,yPos, thisBox.bounds.min.z),
                new Vector3(thisBox.bounds.min.x,yPos, thisBox.bounds.max.z),
                new Vector3(thisBox.bounds.min.x,yPos, thisBox.bounds.min.z)};
        }
    }

    void Start()
    {
        t = transform;
        // yPos is static, so this height is shared by every Box of every FieldOfView instance.
        yPos = t.position.y;
        viewMesh = new Mesh();
        viewMesh.name = "View Mesh";
        // The filter is given viewMesh itself, so the later rebuilds in DrawFieldOfView show
        // without reassigning it.
        viewMeshFilter.mesh = viewMesh;
        if (StartWihEco)
        {
            FindAllObstacles();
        }
    }

    void LateUpdate()
    {
        DrawFieldOfView();
    }

    public bool StartWihEco;
    bool Eco;
    public void FindAllObstacles()
    {
        // Runs the setup only once and only while meshResolution is above 0.4. EcoMode also sets
        // Eco, so after EcoMode runs this method does nothing.
        if (!Eco && meshResolution > 0.4)
        {
            StaticCubes = GameObject.FindGameObjectsWithTag("Obstacle");
            RigidCubes = GameObject.FindGameObjectsWithTag("Box");
            // Static obstacles fill the first slots and rigid boxes follow them. FindClosestCorner
            // depends on this order, because it refreshes only from index StaticCubes.Length
            // onward.
            Obstacles = new Box[RigidCubes.Length + StaticCubes.Length];
            Eco = true;
            int counter = 0;
            for (; counter < StaticCubes.Length; counter++)
            {
                Obstacles[counter] = new Box(StaticCubes[counter].GetComponent<BoxCollider>());
            }

            //Получили все препятствия, и занесли их в Obstacles Box[]
            int t = 0;
            while (t < RigidCubes.Length)
            {
                Obstacles[counter] = new Box(RigidCubes[t].GetComponent<BoxCollider>());
                t++;
                counter++;
            }
            AllBounds = new Vector3[Obstacles.Length * 4];
            // Passing 0 fills every slot, static and rigid, once before the coroutine starts
            // refreshing only the rigid ones.
            UpdateDynamicObastacles(0);
            StartCoroutine(FindClosestCorner());
        }
    }

    /// <summary>
    /// Copies the corners of obstacles i to the end into AllBounds, starting at index i*4. For
    /// example, with 3 static and 2 rigid boxes, i = 3 rewrites indices 12 to 19.
    /// </summary>
    void UpdateDynamicObastacles(int i)
    {
        int k = i * 4;
        for (int t = i; t < Obstacles.Length; t++)
        {
            Vector3[] bounds = Obstacles[t].GetEdges();
            for (int j = 0; j < bounds.Length; j++)
            {
                AllBounds[k] = bounds[j];
                k++;
            }
        }
    }

    /// <summary>
    /// Loops once per frame while Eco is set: it finds the nearest corner strictly inside
    /// viewRadius and derives meshResolution from that distance.
    /// </summary>
    IEnumerator FindClosestCorner()
    {
        while (Eco)
        {
            float minDist = viewRadius;
            for (int i = 0; i < AllBounds.Length; i++)
            {
                float dist = Vector3.Distance(t.position, AllBounds[i]);
                if (dist < minDist)
                {
                    minDist = dist;
                }
            }
            // minDist still equals viewRadius only when no corner was closer, which gives the low
            // resolution of 0.5 rays per degree.
            if (minDist == viewRadius)
            {
                meshResolution = 0.5f;
            }
            else
            {
                // For example, a nearest corner at 3 units gives 4 - 1.5 = 2.5, which is capped to
                // MaxShadowRes (2); a corner at 6 units gives 1.
                meshResolution = 4 - minDist * 0.5f;
                if (meshResolution > MaxShadowRes)
                    meshResolution = MaxShadowRes;
            }
            yield return null;
            // Only the rigid boxes are refreshed, so the static corners written during setup are
            // kept as they are.
            UpdateDynamicObastacles(StaticCubes.Length);
        }

    }

    /// <summary>
    /// An alternative eco setup that tracks obstacle transforms instead of collider corners. With
    /// StartWihEco set, it ignores both Eco and meshResolution.
    /// </summary>
    public void EcoMode()
    {
        if (StartWihEco || (meshResolution > 0.5 && !Eco))
        {
            Eco = true;
            StaticCubes = GameObject.FindGameObjectsWithTag("Obstacle");
            RigidCubes = GameObject.FindGameObjectsWithTag("Box");
            ObstaclesB = new Transform[RigidCubes.Length + StaticCubes.Length];
            int counter = 0;
            for (; counter < StaticCubes.Length; counter++)
            {
                ObstaclesB[counter] = StaticCubes[counter].transform;
            }

            //Получили все препятствия, и занесли их в ObstaclesB Transform[]
            int t = 0;
            while (t < RigidCubes.Length)
            {
                ObstaclesB[counter] = RigidCubes[t].transform;
                t++;
                counter++;
            }
            StartCoroutine(FindClosest());
        }
    }
    IEnumerator FindClosest()
    {
        while (Eco)
        {
            float minDist = viewRadius;
            for (int i = 0; i < ObstaclesB.Length; i++)
            {
                float dist = Vector3.Distance(t.position, ObstaclesB[i].position);
                if (dist < minDist)
                {
                    minDist = dist;
                }
            }
            // For example, a nearest centre at 4 units gives 5 - 2 = 3. If no centre is inside
            // viewRadius, minDist stays viewRadius and the result is 5 - viewRadius/2.
            meshResolution = 5 - minDist * 0.5f;
            yield return null;
        }

    }


    static float yPos;
    float MaxShadowRes = 2f;

    void DrawFieldOfView()
    {
        // For example, viewAngle 90 at meshResolution 0.5 gives 45 steps of 2°. The loop below
        // casts 46 rays because it includes both ends of the arc.
        int stepCount = Mathf.RoundToInt(viewAngle * meshResolution);
        float stepAngleSize = viewAngle / stepCount;
        List<Vector3> viewPoints = new List<Vector3>();
        ViewCastInfo oldViewCast = new ViewCastInfo();
        for (int i = 0; i <= stepCount; i++)
        {
            // Sweeps from the object's yaw minus half the view angle to its yaw plus half.
            float angle = t.eulerAngles.y - viewAngle / 2 + stepAngleSize * i;
            ViewCastInfo newViewCast = ViewCast(angle);

            if (i > 0)
            {
                bool edgeDstThresholdExceeded = Mathf.Abs(oldViewCast.dst - newViewCast.dst) > edgeDstThreshold;
                // An edge lies between the two rays when exactly one of them hits, or when both
                // hit surfaces whose distances differ by more than edgeDstThreshold.
                if (oldViewCast.hit != newViewCast.hit || (oldViewCast.hit && newViewCast.hit && edgeDstThresholdExceeded))
                {
                    EdgeInfo edge = FindEdge(oldViewCast, newViewCast);
                    // FindEdge leaves a point at Vector3.zero when no bisection step landed on
                    // that side, and such points are not added.
                    if (edge.pointA != Vector3.zero)
                    {
                        viewPoints.Add(edge.pointA);
                    }
                    if (edge.pointB != Vector3.zero)
                    {
                        viewPoints.Add(edge.pointB);
                    }
                }

            }


            viewPoints.Add(newViewCast.point);
            oldViewCast = newViewCast;
        }

        // The extra vertex is the fan centre. N view points give N+1 vertices and N-1 triangles;
        // for example, 46 points give 47 vertices, 45 triangles and 135 indices.
        int vertexCount = viewPoints.Count + 1;
        Vector3[] vertices = new Vector3[vertexCount];
        int[] triangles = new int[(vertexCount - 2) * 3];

        vertices[0] = Vector3.zero;
        for (int i = 0; i < vertexCount - 1; i++)
        {
            // Ray points are in world space, and the mesh is drawn relative to this transform, so
            // they are converted to local space.
            vertices[i + 1] = t.InverseTransformPoint(viewPoints[i]);

            if (i < vertexCount - 2)
            {
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = i + 1;
                triangles[i * 3 + 2] = i + 2;
            }
        }

        // Clearing first keeps the old triangle indices from referring past the end of a shorter
        // new vertex array when the vertices are assigned.
        viewMesh.Clear();

        viewMesh.vertices = vertices;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();
    }

    /// <summary>
    /// Bisects the angle between two rays edgeResolveIterations times. A midpoint that agrees with
    /// minViewCast (same hit state and distance within the threshold) moves the min side up;
    /// otherwise it moves the max side down. For example, rays at 10° and 12° with three iterations
    /// narrow the edge to a 0.25° gap. pointA is the last point found on the min side and pointB
    /// the last on the max side.
    /// </summary>
    EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast)
    {
        float minAngle = minViewCast.angle;
        float maxAngle = maxViewCast.angle;
        Vector3 minPoint = Vector3.zero;
        Vector3 maxPoint = Vector3.zero;

        for (int i = 0; i < edgeResolveIterations; i++)
        {
            float angle = (minAngle + maxAngle) / 2;
            ViewCastInfo newViewCast = ViewCast(angle);

            bool edgeDstThresholdExceeded = Mathf.Abs(minViewCast.dst - newViewCast.dst) > edgeDstThreshold;
            if (newViewCast.hit == minViewCast.hit && !edgeDstThresholdExceeded)
            {
                minAngle = angle;
                minPoint = newViewCast.point;
            }
            else
            {
                maxAngle = angle;
                maxPoint = newViewCast.point;
            }
        }

        return new EdgeInfo(minPoint, maxPoint);
    }

    ViewCastInfo ViewCast(Vector3 dir)
    {
        RaycastHit hit;

        if (Physics.Raycast(t.position, dir, out hit, viewRadius, obstacleMask))
        {
            return new ViewCastInfo(true, hit.point, hit.distance, 0);
        }
        else
        {
            return new ViewCastInfo(false, t.position + dir * viewRadius, viewRadius, 0);
        }
    }

    //Луч находящийся в пределах угла viewAngle
    ViewCastInfo ViewCast(float globalAngle)
    {
        // The angle is already global, so the object's yaw is not added again.
        Vector3 dir = DirFromAngle(globalAngle, true);
        RaycastHit hit;
        if (Physics.Raycast(t.position, dir, out hit, viewRadius, obstacleMask))
        {
            return new ViewCastInfo(true, hit.point, hit.distance, globalAngle);
        }
        else
        {
            //новая координата точки pos + dir * dist
            return new ViewCastInfo(false, t.position + dir * viewRadius, viewRadius, globalAngle);
        }
    }

    //Перевод угла в вектор
    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
    {
        if (!angleIsGlobal)
        {
            angleInDegrees += t.eulerAngles.y;
        }
        // Measured clockwise from +Z seen from above: 0° gives (0,0,1) and 90° gives (1,0,0). y is
        // always 0, so the rays stay horizontal.
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }

    /// <summary>
    /// point is either the hit point or the ray's end at viewRadius, and dst is viewRadius on a
    /// miss. FindEdge bisects on angle, and DrawFieldOfView compares hit and dst.
    /// </summary>
    public struct ViewCastInfo
    {
        public bool hit;
        public Vector3 point;
        public float dst;
        public float angle;

        public ViewCastInfo(bool _hit, Vector3 _point, float _dst, float _angle)
        {
            hit = _hit;
            point = _point;
            dst = _dst;
            angle = _angle;
        }
    }

    public struct EdgeInfo
    {
        public Vector3 pointA;
        public Vector3 pointB;

        public EdgeInfo(Vector3 _pointA, Vector3 _pointB)
        {
            pointA = _pointA;
            pointB = _pointB;
        }
    }

}
