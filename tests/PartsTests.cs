/*
 * Exercises the level pieces one at a time: lasers, floor buttons, movers, pushed boxes, light
 * shields, the hardcore timer, the view and shadow meshes, the triangulator and the camera size
 * check. Objects come from Game.Obj or Game.Block, and their components are configured while the
 * object is inactive. On then activates it, so each component starts with its settings in place.
 * Time moves with Game.Run or Host.Frame, and results are read from transforms, mesh data,
 * collider flags and the level manager's failCount.
 */
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    /// <summary>
    /// Yaw turns the beam in the XZ plane and limit caps its reflections. The laser is configured
    /// before On, so it starts with that limit.
    /// </summary>
    static Laser MakeLaser(Vector3 at, float yaw, int limit = 10)
    {
        var g = Game.Obj("Laser", at: at);
        g.transform.rotation = Quaternion.Euler(0, yaw, 0);
        g.Add<LineRenderer>();
        var l = g.Add<Laser>(x => x.laserLimit = limit);
        g.On();
        return l;
    }

    /// <summary>
    /// Collects every LineRenderer point, which together form the beam's path.
    /// </summary>
    static Vector3[] Beam(Laser l) => Enumerable.Range(0, l.GetComponent<LineRenderer>().positionCount).Select(l.GetComponent<LineRenderer>().GetPosition).ToArray();

    [Fact]
    public void LaserReflectsStopsKillsAndFades()
    {
        Game.Reset();
        Game.LevelScene(5);
        // The two walls have inner faces at x ±1.5. A 45° beam from (0, -25) first reflects at
        // (1.5, -23.5), then crosses to (-1.5, -20.5), the point checked below.
        Game.Block("Obstacle", new Vector3(2, 0, -20), size: new Vector3(1, 1, 20));
        Game.Block("Obstacle", new Vector3(-2, 0, -20), size: new Vector3(1, 1, 20));
        var zigzag = MakeLaser(new Vector3(0, 0, -25), 45, 3);
        // A Level block stops the beam at its near face, z -22.5. An Obstacle straight ahead gives
        // a four-point beam, and an Enemy in a beam is switched off.
        Game.Block("Level", new Vector3(10, 0, -22));
        var absorbed = MakeLaser(new Vector3(10, 0, -25), 0);
        Game.Block("Obstacle", new Vector3(20, 0, -22));
        var headOn = MakeLaser(new Vector3(20, 0, -25), 0);
        var enemy = Game.Enemy(new Vector3(30, 0, -22)).On();
        MakeLaser(new Vector3(30, 0, -25), 0);
        Host.Frame();
        Assert.Equal(10, Beam(zigzag).Length);
        Assert.Equal(new Vector3(-1.5f, 0, -20.5f), Beam(zigzag)[6]);
        Assert.Equal(new Vector3(10, 0, -22.5f), Beam(absorbed).Last());
        Assert.Equal(4, Beam(headOn).Length);
        Assert.False(enemy.activeSelf);

        // ChangeState toggles the laser, and the width fades to 0 or back to 0.1 within 0.2 s.
        zigzag.ChangeState();
        Game.Run(0.2f);
        Assert.Equal((false, 0f), (zigzag.active, zigzag.GetComponent<LineRenderer>().startWidth));
        zigzag.ChangeState();
        Game.Run(0.2f);
        Assert.Equal((true, 0.1f), (zigzag.active, zigzag.GetComponent<LineRenderer>().startWidth));

        // A beam fired along +z from just behind the origin is expected to cost the level one
        // failure within a second.
        MakeLaser(new Vector3(0, 0, -3), 0);
        Game.Run(1);
        Assert.Equal(1, Game.Lm.failCount);
    }

    [Fact]
    public void FloorButtonMovesTurnsAndSwitchesLasersOnFirstArrivalAndLastDeparture()
    {
        Game.Reset();
        var gate = Game.Obj("Gate").On();
        // Speed 0 keeps the gate's own mover still. The button disables that mover while it drives
        // the gate and re-enables it afterwards.
        var pile = gate.Add<PileMove>(p => p.speed = 0);
        var door = Game.Obj("Door").On();
        var laser = MakeLaser(new Vector3(0, 0, 10), 0);
        var button = Game.Obj("Button", at: new Vector3(5, 0, 0));
        button.Add<BoxCollider>().isTrigger = true;
        button.Add<FloorButton>(b =>
        {
            // objects is filled by index, so FloorButton must already hold an array. Two units at
            // speed 4 take 0.5 s, and the gate then waits 0.5 s before returning.
            b.objects[0] = new FloorButton.MovebleObject { obj = gate.transform, axisX = true, distantion = 2, speed = 4, waiting = 0.5f };
            b.rot = new[] { new FloorButton.RotatableObkects { obj = door.transform, left = true, angle = 90, speed = 180 } };
            b.lasers = new[] { laser };
        });
        button.On();
        Host.Frame();
        // Two bodies land on the button. Only the first arrival starts the motion and turns the
        // lasers off.
        var box = Game.Block("Box", new Vector3(5, 0, 0), body: true);
        var enemy = Game.Block("Enemy", new Vector3(5, 0, 0), body: true);
        Game.Run(0.3f);
        Assert.False(pile.enabled);
        Assert.False(laser.active);
        Game.Run(0.5f);
        Assert.Equal(2, gate.transform.position.x, 0.01);
        // Turning left by 90 from 0 gives a yaw of 270. At 180°/s this takes 0.5 s, so it is done
        // by the 0.8 s mark.
        Assert.Equal(270, door.transform.eulerAngles.y, 0.1);
        Game.Run(1);
        // By 1.8 s the gate is back and its mover is enabled, even though bodies still stand on
        // the button.
        Assert.Equal(0, gate.transform.position.x, 0.01);
        Assert.True(pile.enabled);
        // Removing one of two bodies keeps the lasers off. Only the last departure, the enemy
        // moved to x 9, turns them on.
        box.SetActive(false);
        Game.Run(0.3f);
        Assert.False(laser.active);
        enemy.transform.position = new Vector3(9, 0, 0);
        Game.Run(0.3f);
        Assert.True(laser.active);
    }

    [Fact]
    public void PileMoveLocalMovementAndRotateMoveBackAndForth()
    {
        Game.Reset();
        var pile = Game.Obj("Pile").On();
        pile.Add<PileMove>(p => p.ToPosition = new Vector3(4, 5, 0)).speed = 2;
        var parent = Game.Obj("Parent", at: new Vector3(0, 3, 0)).On();
        var local = Game.Obj("Part", parent: parent.transform);
        local.Add<LocalMovement>(m => (m.ToPosition, m.speed) = (new Vector3(4, 7, 0), 2));
        var spin = Game.Obj("Spin").On();
        spin.Add<Rotate>().speed = 90;
        // Rotate turns at 90°/s about y.
        Game.Run(1);
        Assert.Equal(90, spin.transform.eulerAngles.y, 0.5);
        Game.Run(0.9f);
        // Only x advances, even though the targets have y 5 and 7: 2 units/s for 1.9 s gives 3.8.
        // LocalMovement works in the parent's space, so the parent's y of 3 does not appear.
        Assert.Equal(new Vector3(3.8f, 0, 0), pile.transform.position);
        Assert.Equal(new Vector3(3.8f, 0, 0), local.transform.localPosition);
        // By 3 s each mover has reached 4 and turned back, to about 4 − 2 × 1 = 2, inside 1 to 3,
        // and the two stay in step.
        Game.Run(1.1f);
        Assert.InRange(pile.transform.position.x, 1, 3);
        Assert.Equal(pile.transform.position, local.transform.localPosition);
    }

    [Fact]
    public void PushedBoxCarvesTheNavMeshWhileItMovesInContact()
    {
        Game.Reset();
        // Carving is on only while the box moves in contact. The unit blocks overlap by 0.1 at the
        // start, so at 0.5 units/s they part after about 0.2 s, and carving is off by the second
        // check.
        var box = Game.Block("Box", Vector3.zero);
        var body = box.Add<Rigidbody>();
        var carve = box.Add<NavMeshObstacle>();
        carve.enabled = false;
        box.Add<RigidBox>();
        Game.Block("Player", new Vector3(0.9f, 0, 0), body: true);
        body.velocity = new Vector3(-0.5f, 0, 0);
        Game.Run(0.06f);
        Assert.True(carve.enabled);
        Game.Run(0.5f);
        Assert.False(carve.enabled);
    }

    [Fact]
    public void LightShieldAttachesGrowsShrinksAndGivesTheColliderBack()
    {
        Game.Reset();
        var g = Game.Obj("Shield");
        g.Add<SphereCollider>().isTrigger = true;
        var carve = g.Add<NavMeshObstacle>();
        carve.enabled = false;
        var ps = g.Add<ParticleSystem>(p => p.shapeRadius = 0.1f);
        g.Add<LightShield>();
        g.On();
        // The spare copy far away is used later to check the static field count after a pickup and
        // a scene load.
        var spare = UnityEngine.Object.Instantiate(g, new Vector3(0, 0, 20), Quaternion.identity);
        Game.Run(2.1f);
        // Emission grows over about two seconds until it is at least 150.
        Assert.True(ps.emission.rate.constant >= 150);
        var orb = Game.Block("Player", new Vector3(3, 0, 0), body: true);
        orb.GetComponent<Rigidbody>().isKinematic = false;
        // The orb and shield touch at 1 unit apart, reached after about 0.67 s at 3 units/s, so
        // 0.7 s is enough.
        orb.GetComponent<Rigidbody>().velocity = new Vector3(-3, 0, 0);
        Game.Run(0.7f);
        // On pickup the shield parents to the orb, the orb's collider becomes a trigger, the
        // shield's own collider turns off and carving starts.
        Assert.Equal(orb.transform, g.transform.parent);
        Assert.True(orb.GetComponent<Collider>().isTrigger && carve.enabled && !g.GetComponent<Collider>().enabled);
        Assert.Equal(1, LightShield.activeFields);
        Game.Run(1);
        Assert.True(ps.shape.radius >= 1);
        // After its lifetime the shield is destroyed, which a destroyed Unity object reports as
        // false. The orb's collider stops being a trigger.
        Game.Run(8);
        Assert.False(g);
        Assert.False(orb.GetComponent<Collider>().isTrigger);
        Assert.Equal(0, LightShield.activeFields);

        orb.transform.position = spare.transform.position;
        Game.Run(0.1f);
        Assert.Equal(1, LightShield.activeFields);
        // Loading another scene resets activeFields to zero.
        Host.Open("1");
        Assert.Equal(0, LightShield.activeFields);
    }

    [Fact]
    public void HardcoreTimerDrainsAndTheOrbDiesOfTimeOut()
    {
        Game.Reset();
        Menu.useTimer = true;
        Hardcore timer = null;
        // The timer, view, light and border hang off the level's orb. Speed 2 halves the fill in 2
        // s, so a steady drain empties it at 4 s.
        Game.LevelScene(5, p =>
        {
            var view = Game.Obj("View", parent: p.transform);
            view.Add<MeshFilter>();
            timer = p.Timer.Add<Hardcore>(h => (h.speed, h.p, h.l, h.CircleTime) = (2, p, p.l, p.Timer.Add<Image>()));
            timer.fov = view.Add<FieldOfView>(f => (f.viewRadius, f.viewAngle, f.meshResolution, f.viewMeshFilter) = (6, 360, 0.1f, view.GetComponent<MeshFilter>()));
            timer.ShadowBorder = Game.Obj("Border", parent: p.transform).Add<SpriteRenderer>();
        });
        Game.Run(2);
        Assert.Equal(0.5, timer.CircleTime.fillAmount, 0.02);
        Assert.Equal(3.25, timer.fov.viewRadius, 0.1);
        Assert.Equal(10 - 13.75, timer.l.range, 0.3);
        Assert.Equal(1 - 1.125, timer.ShadowBorder.transform.localScale.x, 0.03);
        Game.Run(2);
        // When the timer runs out the orb dies, counting one failure.
        Assert.False(timer.p.alive);
        Assert.Equal(1, Game.Lm.failCount);
    }

    /// <summary>
    /// Builds a view object with a MeshFilter and lets set configure the component before
    /// activation.
    /// </summary>
    static T Viewer<T>(Action<T> set = null) where T : MonoBehaviour
    {
        var g = Game.Obj("View");
        g.Add<MeshFilter>();
        var v = g.Add<T>(set);
        g.On();
        return v;
    }

    [Fact]
    public void FieldOfViewFansToObstaclesWithSharpEdgesAndEcoModesTuneResolution()
    {
        Game.Reset();
        Game.Block("Obstacle", new Vector3(0, 0, 3));
        // Mask -1 hits every layer. A 90° view at resolution 1 casts 91 rays, and six edge
        // iterations refine where a ray switches between hit and miss.
        var fov = Viewer<FieldOfView>(f => (f.viewRadius, f.viewAngle, f.meshResolution, f.edgeResolveIterations, f.edgeDstThreshold, f.obstacleMask, f.viewMeshFilter) =
            (5, 90, 1, 6, 0.5f, -1, f.GetComponent<MeshFilter>()));
        Host.Frame();
        var v = fov.viewMeshFilter.mesh.vertices;
        Assert.Equal(Vector3.zero, v[0]);
        // The vertices are the origin, 91 ray ends and 4 refined edge points, and a fan over n
        // vertices has n − 2 triangles.
        Assert.Equal(91 + 1 + 4, v.Length);
        Assert.Equal(3 * (v.Length - 2), fov.viewMeshFilter.mesh.triangles.Length);
        // Refinement places points on the obstacle's near face at z 2.5, right at its corners
        // where x is about ±0.5.
        Assert.Contains(v, p => Mathf.Abs(p.z - 2.5f) < 1e-3 && Mathf.Abs(p.x) > 0.49f);
        Assert.Contains(v, p => Mathf.Abs(p.magnitude - 5) < 1e-3 && Mathf.Abs(p.x) < 1);

        // Starting in eco gives resolution 2, while calling EcoMode later gives 3.5.
        var eco = Viewer<FieldOfView>(f => (f.viewRadius, f.viewAngle, f.meshResolution, f.StartWihEco, f.viewMeshFilter) = (5, 90, 1, true, f.GetComponent<MeshFilter>()));
        var pivots = Viewer<FieldOfView>(f => (f.viewRadius, f.viewAngle, f.meshResolution, f.viewMeshFilter) = (5, 90, 1, f.GetComponent<MeshFilter>()));
        Host.Frame();
        pivots.EcoMode();
        Assert.Equal((2f, 3.5f), (eco.meshResolution, pivots.meshResolution));
    }

    [Fact]
    public void ShadowKeepsTheObstacleCornersTheOrbSees()
    {
        Game.Reset();
        // The face of the obstacle toward the viewer lies at x 1.5. Its two corners must appear
        // after the first nine vertices, and v[1] holds (-7, 0, -7).
        Game.Block("Obstacle", new Vector3(2, 0, 0));
        var shadow = Viewer<Shadow>();
        Host.Frame();
        var v = shadow.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(new Vector3(-7, 0, -7), v[1]);
        Assert.Equal(new[] { new Vector3(1.5f, 0, 0.5f), new Vector3(1.5f, 0, -0.5f) }, v.Skip(9).Where(p => p != Vector3.zero));
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, shadow.GetComponent<MeshFilter>().mesh.triangles);

        Game.Reset();
        // Twenty-four pillars, one every 15° at radius 5, give 48 near corners, and more than 41
        // of them must be kept.
        for (int i = 0; i < 24; i++)
            Game.Block("Obstacle", Quaternion.Euler(0, i * 15, 0) * new Vector3(0, 0, 5), size: new Vector3(0.4f, 1, 0.4f));
        shadow = Viewer<Shadow>();
        Host.Frame();
        Assert.True(shadow.GetComponent<MeshFilter>().mesh.vertices.Skip(9).Count(p => p != Vector3.zero) > 41);
    }

    [Fact]
    public void TriangulatorClipsEarsInEitherWinding()
    {
        // An L shape is a 2 × 2 square missing a 1 × 1 corner, so its area is 3. Six vertices make
        // four triangles, or 12 indices, in either winding.
        var ell = new[] { (0, 0), (2, 0), (2, 1), (1, 1), (1, 2), (0, 2) }.Select(p => new Vector2(p.Item1, p.Item2)).ToArray();
        foreach (var poly in new[] { ell, ell.Reverse().ToArray() })
        {
            int[] t = new Triangulator(poly).Triangulate();
            Assert.Equal(12, t.Length);
            float area = 0;
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector2 a = poly[t[i]], b = poly[t[i + 1]], c = poly[t[i + 2]];
                area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
            }
            Assert.Equal(3, area, 0.001);
        }
        // Fewer than three points give no triangles.
        Assert.Empty(new Triangulator(ell.Take(2).ToArray()).Triangulate());
    }

    [Fact]
    public void TallScreenGetsOrthographicSizeEight()
    {
        // 2436/1125 ≈ 2.17 is tall enough for size 8, while 1920/1080 ≈ 1.78 keeps size 5.
        foreach (var (w, h, size) in new[] { (1125, 2436, 8f), (1080, 1920, 5f) })
        {
            Game.Reset();
            (Host.screenWidth, Host.screenHeight) = (w, h);
            var cam = Game.Cam();
            cam.gameObject.Add<IphoneXChecker>();
            Host.Frame();
            Assert.Equal(size, cam.orthographicSize);
        }
    }
}
