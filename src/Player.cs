/*
 * Moves the player ball by blending its Rigidbody velocity toward a target point, and runs its
 * death and level-end sequences. The target to comes from input in Control or from other scripts
 * through SetTo; Update turns the distance into a capped speed and FixedUpdate steers toward it.
 * Death from enemies, spikes, lasers or the timer goes through die, and success through LevelEnd;
 * both clear alive, raise the static died event and then report to the GameManager.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using System.Collections;

public class Player : MonoBehaviour
{
    //Temp stuff
    private GameManager gm;
    //Tutorial
    public GameObject TooltipPath;
    public static bool Tooltip;
    //Stuff
    public GameObject particles;
    public Light l;
    public GameObject Timer;
    public ParticleSystem PTrail;
    public Material EcoTailMat, TailMat;
    private NavMeshAgent a;    //Just a simple agent
    private Rigidbody r;
    public float speed = 7.5f;
    //flt
    private float destanation;
    //Bools
    private bool followMouse; //Stuff
    public bool tutorial, menu;
    public bool IsTimerAllow = true;
    public bool alive;
    //Colors
    public static int ChoosenColor;
    //For fast usage
    ParticleSystem.EmissionModule e;
    private Vector3 to;
    private Transform playerTransform;

    public delegate void dead();
    public static event dead died;

    /// <summary>
    /// A speed of 0 is replaced from the menu's enemy speed: 3.5 gives 10, 5.5 gives 5, anything
    /// else 7.5; only then is the timer shown, if allowed here and enabled in the menu.
    /// </summary>
    void Awake()
    {
        if (speed == 0)
        {
            if (Menu.EnemySpeed == 3.5f)
                speed = 10;
            else if (Menu.EnemySpeed == 5.5f)
                speed = 5;
            else
                speed = 7.5f;
            if (IsTimerAllow && Menu.useTimer)
                Timer.SetActive(true);
        }
    }

    void Start()
    {
        //Cool stuff
        alive = true;
        playerTransform = transform;
        to = playerTransform.position;
        r = GetComponent<Rigidbody>();

        //e - для оптимизации
        e = PTrail.emission;

        //Color
        EcoMode(Menu.DisableEffects);

        // Menu scenes have no GameManager to find, and tutorial scenes move the player without
        // Control.
        if (!menu)
        {
            gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
            if (!tutorial)
                StartCoroutine(Control());
        }
    }

    public void TimeIsOut()
    {
        StartCoroutine(die(false));
    }

    void OnEnable()
    {
        // Tooltip is a one-shot static flag, cleared by the first enable that sees it.
        if (Tooltip)
        {
            Tooltip = false;
            TooltipPath.SetActive(true);
        }
        // Resetting target and velocity stops a living ball from resuming its old motion.
        if (alive)
        {
            to = playerTransform.position;
            r.velocity = new Vector3(0, 0, 0);
        }
    }

    void OnDisable()
    {
        if (alive)
        {
            to = playerTransform.position;
            r.velocity = new Vector3(0, 0, 0);
        }
    }

    //Уровень успешно выполнен
    public void success()
    {
        gameObject.tag = "Untagged";
        StartCoroutine(LevelEnd());
    }

    public void KillByLaser()
    {
        StartCoroutine(die(true));
    }

    IEnumerator LevelEnd()
    {
        if (alive)
        {
            alive = false;
            if (died != null)
                died();
            // Kinematic, the ball glides for 0.7 s toward the exit's x and z at its own height,
            // covering 5 times deltaTime of the gap each frame.
            r.isKinematic = true;
            Transform t = GameObject.FindGameObjectWithTag("Exit").transform;
            Vector3 TempP = new Vector3(t.position.x, playerTransform.position.y, t.position.z);

            float q = 0;
            while (q < 0.7f)
            {
                playerTransform.position = Vector3.Lerp(playerTransform.position, TempP, 5f * Time.deltaTime);
                q += Time.deltaTime;
                yield return null;
            }
            e.enabled = false;
            if (gm != null)
                gm.Success();
        }
    }

    public void ChangeColor(int ColorId)
    {
        ChoosenColor = ColorId;
        Color temp = Color.white;
        switch (ColorId)
        {
            case -2:
                temp = new Color(1, 1, 0.4f);
                break;
            case -1:
                temp = new Color(1, 1, 0.6f);
                break;
            case 0:
                temp = Color.white;
                break;
            case 1:
                temp = Color.cyan;
                break;
            case 2:
                temp = Color.magenta;
                break;
            default:
                temp = Color.white;
                break;
        }

        // The trail fades from white to the chosen color and from full to no alpha; it is rebuilt
        // only when the light's color changes.
        if (temp != l.color)
        {
            ParticleSystem.ColorOverLifetimeModule tt = PTrail.colorOverLifetime;
            Gradient tempGradient = new Gradient();
            tempGradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(temp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
            tt.color = tempGradient;
            l.color = temp;
        }
    }

    public void EcoMode(bool active)
    {
        if (active)
        {
            PTrail.startSize = 1.4f;
            PTrail.GetComponent<Renderer>().material = EcoTailMat;
        }
        else
        {
            PTrail.startSize = 1.1f;
            PTrail.GetComponent<Renderer>().material = TailMat;
        }
        ChangeColor(ChoosenColor);
    }
    void OnCollisionEnter(Collision collision)
    {
        if (alive)
        {
            if (collision.collider.tag == "Enemy")
                StartCoroutine(die(false));
            else if (collision.collider.tag == "Spike")
                StartCoroutine(die(true));
        }
    }

    /// <summary>
    /// With boom the ball bursts into particles and stops dead; otherwise drag 1 lets it coast. The
    /// light loses 30 range per second, so range 15 is gone in 0.5 s, and 0.5 s later the
    /// GameManager is told of the failure.
    /// </summary>
    IEnumerator die(bool boom)
    {
        alive = false;
        if (died != null)
            died();
        if (boom)
        {
            e.enabled = false;
            Instantiate(particles, playerTransform.position, particles.transform.rotation);
            GetComponent<SphereCollider>().enabled = false;
            r.isKinematic = true;
        }
        else
            r.drag = 1;

        while (l.range > 0)
        {
            r.velocity = Vector3.Lerp(r.velocity, new Vector3(0.0f, 0.0f, 0.0f), 3f * Time.deltaTime);
            l.range -= 30 * Time.deltaTime;
            yield return null;
        }
        e.enabled = false;
        yield return new WaitForSeconds(0.5f);
        if (gm != null)
            gm.Fail();

    }

    void FixedUpdate()
    {
        // In FixedUpdate deltaTime is the fixed step: with speed 7.5 and a 0.02 s step, velocity
        // closes 15% of its gap to the desired velocity each step.
        if (alive)
            r.velocity = Vector3.Lerp(r.velocity, (to - playerTransform.position).normalized * destanation, Time.deltaTime * speed);
    }

    public void SetTo(Vector3 newTo)
    {
        to = newTo;
    }

    IEnumerator Control()
    {
        yield return new WaitForSeconds(0.5f);
        // While alive, axis input aims 5 units out along the input, right click toggles mouse
        // following, and a held left button or following aims under the pointer at y 0.
        while (alive)
        {
            //Движение от кнопок
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
                to = new Vector3(playerTransform.position.x + Input.GetAxis("Horizontal") * 5, 0, playerTransform.position.z + Input.GetAxis("Vertical") * 5);

            //Движение от мыши/пальца
            if (Input.GetMouseButtonDown(1))
                followMouse = !followMouse;

            if (Input.GetMouseButton(0) || followMouse)
            {
                to = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                to = new Vector3(to.x, 0, to.z);
            }
            yield return null;
        }
    }

    void Update()
    {
        // Distances over 4 are capped at 4 and those between 0.5 and 3 get 1 added, so 2 gives 3
        // while 3.5 and 0.3 stay as they are.
        destanation = Vector3.Distance(playerTransform.position, to);
        if (destanation > 4)
            destanation = 4;
        else if (destanation < 3 && destanation > 0.5f)
            destanation += 1;
    }
}
