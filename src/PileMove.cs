using UnityEngine;

public class PileMove : MonoBehaviour
{
    /// <summary>
    /// Units per second with linear motion, or the Lerp factor per second with smooth motion.
    /// </summary>
    public float speed = 3; //Движуновость платформы вцелом

    public Vector3 ToPosition; //Позиция в которую должна двигаться платформа (плюс текущая позиция платформы)
    public bool smooth;
    //Насчёт скрипта:

    //  1) Если вам нужно двигать объекут, привяжите к нему скрипт, а ToPosition разместите в редакторе на том месте, в котором вам нужно
    //  После того, как щелкните по префабику, там появится синенький шарик (Это ваш ToPosition) и переместите его. И всё, с позицией закончили

    //  2) И замыкаем движение: Чтобы платформа двигалась туда-сюда, в редакторе в иерархии унити в СТАРТОВОЙ ПОТОЖЕНИИ, установите эту платформу на то место, куда она ДОЛЖНА ВЕРНУТЬСЯ (в первый раз при достижении ToPosition).

    //  3) Остальные переменные:
    //smooth = синглказать-похожее движение, при котором убирается линейность у платформы: она будет сначала быстро резко двигаться, а возле конечной точки будет выглядеть так, как будто она излишне гладко доезжает до конца
    //speed = скорость. Передвигание платформы в разные места определяется скоростью

    //Приватные переменные
    private bool negativemovement;
    private Vector3 StartPosition;
    private Transform t;

    void Start()
    {
        t = transform;
        StartPosition = t.position; //Записываем стандартную позицию чтобы потом двигать платформу назад
        // Only x and z of the target are used. The platform keeps its own height, so the gizmo can
        // show a different height than the path.
        ToPosition = new Vector3(ToPosition.x, t.position.y, ToPosition.z);
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(ToPosition, 0.5f);
    }
    void Update()
    {
        if (!negativemovement)  //Если переменная negativemovement выключена, двигаем вперед, если включена - двигаем назад
        {
            // The 0.1 tolerance is needed for smooth mode, because Lerp only nears the target and
            // would never land on it exactly.
            if (Vector3.Distance(t.position, ToPosition) > 0.1f) //Если дистанция между платформой и конечной точкой больше чем 0.1 - двигаем
            {
                if (smooth)
                    t.position = Vector3.Lerp(t.position, ToPosition, Time.deltaTime * speed);
                else
                    t.position = Vector3.MoveTowards(t.position, ToPosition, Time.deltaTime * speed);
            }
            else
                negativemovement = true;  //Доходим до конца - врубаем негативную двигуновость
        }
        else
        {
            // The return leg goes to the position recorded in Start, so the scene placement is one
            // end of the ping-pong.
            if (Vector3.Distance(t.position, StartPosition) > 0.1f) //Если дистанция между платформой и стандартной позицией больше чем 0.1 - двигаем назад
            {
                if (smooth)
                    t.position = Vector3.Lerp(t.position, StartPosition, Time.deltaTime * speed);
                else
                    t.position = Vector3.MoveTowards(t.position, StartPosition, Time.deltaTime * speed);
            }
            else
                negativemovement = false;
        }
    }
}
