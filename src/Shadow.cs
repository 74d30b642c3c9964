using UnityEngine;

public class Shadow : MonoBehaviour
{      //ЭТОТ СКРИПТ НУЖЕН ДЛЯ ТЕМНОГО УРОВНЯ

    //Берёт все объекты с тегом Obstacle из менеджера сцены и проверяет, видит ли их игрок бросая в них рейкасты
    private GameObject[] temp;
    private Box[] Obstacles;

    //Используется для тени. Ей нужен Y позитион
    static float yPos;
    public float viewRadius = 7;
    [Range(0, 360)]
    public float viewAngle = 360; //Это на будущее - если захочу, чтобы игрок видел только в угол

    //Это нужно для того, чтобы создать тень
    MeshFilter viewMeshFilter;
    Mesh viewMesh;

    //Всё понятно
    Transform t;

    Vector3[] verticles;
    void OnDrawGizmos() //Темный
    {
        Gizmos.color = Color.black;

        if (verticles == null)
            return;

        for (int i = 0; i < verticles.Length; i++)
            Gizmos.DrawSphere(verticles[i], 0.1f);
    }

    class Box
    {
        public Vector3[] points;

        public Box(BoxCollider c)
        {
            points = GetEdges(c);
        }

        Vector3[] GetEdges(BoxCollider thisBox)
        {
            // Four corners of the collider's bounds, flattened to the shadow's own height.
            return new Vector3[] {new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.max.z), new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.min.z),
        new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.max.z), new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.min.z)};
        }
    }

    void Start()
    {
        t = transform;
        yPos = t.position.y;

        //Создаём тень
        viewMeshFilter = GetComponent<MeshFilter>();
        viewMesh = new Mesh();
        viewMesh.name = "View Mesh";
        viewMeshFilter.mesh = viewMesh;

        //Ищем все объекты. Для каждого забираем компонент BoxCollider, и отправляем его конвертироваться в Box
        temp = GameObject.FindGameObjectsWithTag("Obstacle");
        Obstacles = new Box[temp.Length];
        for (int i = 0; i < Obstacles.Length; i++)
            Obstacles[i] = new Box(temp[i].GetComponent<BoxCollider>());
    }

    void Draw()
    {
        // 9 fixed points plus room for the four corners of every obstacle.
        verticles = new Vector3[9 + Obstacles.Length * 4];
        verticles[0] = transform.position; //Игрок
        verticles[1] = new Vector3(t.position.x - viewRadius, yPos, t.position.z - viewRadius); //8 точек на угол, чтобы просчитывать их
        verticles[2] = new Vector3(t.position.x - viewRadius, yPos, t.position.z + viewRadius);
        verticles[3] = new Vector3(t.position.x + viewRadius, yPos, t.position.z - viewRadius);
        verticles[4] = new Vector3(t.position.x + viewRadius, yPos, t.position.z + viewRadius);
        verticles[5] = new Vector3(t.position.x - viewRadius, yPos, t.position.z);
        verticles[6] = new Vector3(t.position.x + viewRadius, yPos, t.position.z);
        verticles[7] = new Vector3(t.position.x, yPos, t.position.z - viewRadius);
        verticles[8] = new Vector3(t.position.x, yPos, t.position.z + viewRadius);

        RaycastHit hit;
        int p = 9;
        for (int i = 0; i < Obstacles.Length; i++) //Для всех препятствий
        {
            for (int d = 0; d < 4; d++) //Так как у каждого препяствия 4 угла. Перебираем для 4 углов
            {
                Debug.DrawRay(transform.position, (Obstacles[i].points[d] - transform.position) * 2); //Пускаем рейкаст. Направление от игрока до препятствия
                if (Physics.Raycast(transform.position, Obstacles[i].points[d] - transform.position, out hit, viewRadius))
                {
                    // A corner is kept only if the ray hits exactly at that point, an exact float
                    // comparison.
                    if (hit.point == Obstacles[i].points[d])
                    {
                        verticles[p] = hit.point;
                        p++;
                    }
                    else
                    {
                        print("dd");
                    }
                }
            }
        }

        //Маяк
        int vertexCount = (1 + 1) * (1 + 1);
        int triCount = 1 * 1 * 6;
        int[] triangles = new int[triCount];
        int tri = 0, v = 0;
        for (int y = 0; y < 1; y++, v++)
        {

            for (int x = 0; x < 1; x++, v++, tri += 6)
            {

                triangles[tri] = v;
                triangles[tri + 3] = triangles[tri + 2] = v + 1;
                triangles[tri + 4] = triangles[tri + 1] = v + 1 + 1;
                triangles[tri + 5] = v + 1 + 2;
            }

        }
        //Mesh



        viewMesh.Clear();
        viewMesh.vertices = verticles;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();

    }


    /// <summary>
    /// Rebuilt every physics step, which allocates a new array each time.
    /// </summary>
    void FixedUpdate()
    {
        Draw();
    }
}
