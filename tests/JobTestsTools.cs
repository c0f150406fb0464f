// Job tests of the editor tools and lone components (J20-J22): their public calls, or the component in a scene
// run frame by frame.
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestWorld;

public class JobTestsTools
{
    /// <summary>
    /// Passes when the two points lie less than 0.001 apart. The message prints both points, so a
    /// failure shows how far off the actual point is.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual);
    }

    // A lane through those points, one segment between each two.
    static Polyline Line(params Vector3[] points)
    {
        Polyline line = new GameObject("Line").AddComponent<Polyline>();
        // Distances run on from 0, and each segment starts at the endDistance of the segment
        // before it.
        float start = 0;
        // There is one segment between each two points. One point gives an empty lane, and an
        // empty point array gives a length of -1, which throws OverflowException.
        line.polylineSegments = new PolylineSegment[points.Length - 1];
        for (int i = 0; i < line.polylineSegments.Length; i++)
        {
            line.polylineSegments[i] = new PolylineSegment(points[i], points[i + 1], Quaternion.identity, Quaternion.identity, start, RouteFlag.Straight, i);
            start = line.polylineSegments[i].endDistance;
        }
        // The lane is its own next lane, so it forms a loop by itself with no second lane to
        // switch to.
        line.nextPolyline = line;
        return line;
    }

    /// <summary>
    /// The parent is set before the position, and position is in world space, so the child lands on
    /// the given point whatever its parent is. A null parent leaves it at the scene root, as the
    /// waypoints and the post below use.
    /// </summary>
    static Transform Child(string name, Transform parent, Vector3 position)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent);
        child.position = position;
        return child;
    }

    [Fact]
    public void J20_TrackToolsSortValidateAndPlaceSegmentsMakeLanesAndResampleThem()
    {
        Reset(false);
        float arc = 4 * Mathf.PI;
        Track built = Track((RouteFlag.Straight, 15, 0), (RouteFlag.CurveRight, arc, 180), (RouteFlag.Straight, 15, 0), (RouteFlag.CurveRight, arc, 180));
        // order holds the pieces in their intended order, read before the scramble; the sort must
        // bring them back to it.
        PolylineBuilder road = Object.FindObjectOfType<PolylineBuilder>();
        Segment[] order = road.segments;
        // the designer's pieces out of order, one laid backwards and one with its slots swapped
        order[0].transform.SetAsLastSibling();
        foreach (Transform slot in order[2].transform)
        {
            // Each child from the second-last down to the first is moved to the end, which
            // reverses them: with a, b, c, moving b gives a, c, b and moving a gives c, b, a.
            for (int i = slot.childCount - 2; i >= 0; i--) slot.GetChild(i).SetAsLastSibling();
        }
        // With two children, moving the first to the end swaps them.
        order[3].transform.GetChild(0).SetAsLastSibling();
        // The first piece now sits last among its siblings, so the sort is told where to begin.
        road.firstSegment = order[0];
        road.GetSegments();
        road.SortSegments();
        road.ValidateSegments();
        road.CreatePolylines();
        // CreatePolylines adds a second Track. Single picks the one that is not the reference and
        // throws unless exactly one such Track exists.
        Track track = Object.FindObjectsOfType<Track>().Single(t => t != built);
        Assert.Equal(order, road.segments);
        // The rebuilt first lane leads onto the second. It matches the reference in length and in
        // the point 25 along it, which lies past the first straight of 15.
        Assert.Same(track[1], track[0].nextPolyline);
        Assert.Equal(built[0].totalLength, track[0].totalLength, 3);
        Near(built[0].GetPosition(25), track[0].GetPosition(25));

        Polyline lane = track[0];
        Vector3 at10 = lane.GetPosition(10);
        // The longest new piece is then expected between 0.45 and 0.5001.
        lane.pieceDistance = 0.5f;
        Output(() => lane.StartIteration());
        lane.ReplacePolylineSegments();
        // divided has one entry more than the new segments.
        Assert.Equal(lane.divided.Count, lane.polylineSegments.Length + 1);
        Assert.InRange(lane.polylineSegments.Max(s => s.length), 0.45f, 0.5001f);
        // With pieces of 0.5, segment 20 starts at distance 20 × 0.5 = 10, so it must start at the
        // point the lane gave for 10 before resampling.
        Near(at10, lane.polylineSegments[20].startPosition);
        // Resampling keeps the total length to 4 decimals.
        Assert.Equal(lane.polylineSegments.Sum(s => s.length), lane.totalLength, 4);
        // the other resampling: a long last piece, and last points closer together than a piece
        foreach (Polyline piece in new[] { Line(Vector3.zero, Vector3.forward, Vector3.forward * 2, Vector3.forward * 12), Line(Vector3.zero, Vector3.forward * 10, Vector3.forward * 10.1f, Vector3.forward * 10.2f) })
        {
            // The first lane has gaps of 1, 1 and then 10. The second has a gap of 10 and then two
            // gaps of 0.1. In both, the last new segment must end where the old lane ended.
            Output(piece.DivideSplineByPoints);
            Near(piece.polylineSegments[^1].endPosition, piece.newPolylineSegmentsList[^1].endPosition);
        }

        // The collider and renderer on piece 1 give the builder's switches something to turn off.
        Collider collider = order[1].gameObject.AddComponent<Collider>();
        MeshRenderer renderer = order[1].gameObject.AddComponent<MeshRenderer>();
        road.DisableColliders();
        road.EnableRenderers(false);
        road.EnableGizmos(true);
        road.EnableSlotSegments(false);
        // Expected: collider off, renderer off, gizmos on for piece 3, and piece 3's second slot
        // inactive.
        Assert.Equal((false, false, true, false), (collider.enabled, renderer.enabled, order[3].drawGizmos, order[3].slots[1].gameObject.activeSelf));
        // The first piece was moved last among the road's children at the start; now it must be
        // the first active child.
        Assert.Equal(new[] { order[0].transform }, road.transform.GetActiveChildren().Take(1));

        // BuildRoad lays each piece at the nearest mesh point to the last one's search origin, turning after curves
        PolylineBuilder kit = new GameObject("Kit", typeof(NearestPointTest)).AddComponent<PolylineBuilder>();
        // BuildRoad searches through the NearestPointTest on the same object.
        kit.searchScript = kit.GetComponent<NearestPointTest>();
        foreach (RouteFlag flag in new[] { RouteFlag.Straight, RouteFlag.CurveRight, RouteFlag.Straight })
        {
            Segment piece = new GameObject("Piece").AddComponent<Segment>();
            piece.flag = flag;
            piece.transform.SetParent(kit.transform);
            // Each piece's search origin sits 12 along its local z, beyond the end of its mesh at
            // 10.
            piece.searchOrigin = Child("Origin", piece.transform, new Vector3(0, 0, 12)).gameObject;
            // The mesh the search runs over has two vertices, at 0 and at 10 along z.
            Child("Mesh", piece.transform, Vector3.zero).gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(0, 0, 10) } };
        }
        kit.BuildRoad();
        // Expected: piece 1 at z 1, piece 2 at z 2, and piece 2 turned 45° about y after the curve
        // piece.
        Near(new Vector3(0, 0, 1), kit.segments[1].transform.position);
        Near(new Vector3(0, 0, 2), kit.segments[2].transform.position);
        Assert.Equal(45f, kit.segments[2].transform.eulerAngles.y, 2);
        // BuildRoad leaves exactly the three pieces under the kit.
        Assert.Equal(3, UtilityMethods.Find(typeof(Segment)).Count(s => ((Segment)s).transform.parent == kit.transform));

        CatmullRomCreator spline = new GameObject("Spline", typeof(LineRenderer), typeof(CatmullRomCreator)).GetComponent<CatmullRomCreator>();
        foreach (Vector3 point in new[] { Vector3.zero, Vector3.right, new Vector3(1, 0, 1), Vector3.forward })
        {
            Child("Point", spline.transform, point);
        }
        // With both flags on, the frame computes the curve and writes it to the LineRenderer.
        spline.calculate = spline.render = true;
        // Four steps over the span between the second and third points give five positions, at t =
        // 0, 0.25, 0.5, 0.75 and 1.
        spline.interpolationCount = 4;
        Engine.RunFrame();
        LineRenderer line = spline.GetComponent<LineRenderer>();
        Assert.Equal(5, line.positionCount);
        // Position 2 is t = 0.5 of the uniform Catmull–Rom span from (1,0,0) to (1,0,1), with
        // neighbours (0,0,0) and (0,0,1). That gives x = 0.5·(2 + 0.5 − 0.25) = 1.125 and z =
        // 0.5·(0 + 0.5 + 0.75 − 0.25) = 0.5.
        Near(new Vector3(1.125f, 0, 0.5f), line.GetPosition(2));
        // The last position is the end of the span, the third point.
        Near(new Vector3(1, 0, 1), line.GetPosition(4));

        RotateObjects rotator = new GameObject("Rotator").AddComponent<RotateObjects>();
        Transform item = Child("Item", rotator.transform, Vector3.zero);
        // Rotate runs before targets, rotate and angle are set.
        rotator.Rotate();
        rotator.targets = new[] { item };
        rotator.rotate = Vector3.up;
        rotator.angle = 30;
        rotator.RotateTargets();
        // The expected rotation is 90° about x and then 30° about the item's own up axis.
        // Multiplying on the right applies the second turn in local space.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(90, 0, 0) * Quaternion.AngleAxis(30, Vector3.up), item.rotation), 2);
    }

    [Fact]
    public void J21_CamerasAndMoversFollowTheirTargets()
    {
        Reset();
        Track track = Track((RouteFlag.Straight, 10, 0));
        Rigidbody target = new GameObject("Target", typeof(Rigidbody)).GetComponent<Rigidbody>();
        // With gravity off, the target keeps 16 a second along z.
        target.useGravity = false;
        target.velocity = new Vector3(0, 0, 16);
        CameraFollow chase = new GameObject("ChaseCamera").AddComponent<CameraFollow>();
        chase.target = target.transform;
        chase.targetRigidbody = target;
        chase.distance = 3;
        chase.height = 1;
        chase.followPosition = true;
        chase.cameraSpeed = 60;
        chase.offset = Vector3.right;
        WheelsController wheels = new GameObject("Wheels").AddComponent<WheelsController>();
        wheels.wheels = new[] { Child("Wheel", wheels.transform, Vector3.zero) };
        wheels.carRigidbody = target;

        MotorController_2 motor = new GameObject("Motor", typeof(Rigidbody), typeof(MotorController_2)).GetComponent<MotorController_2>();
        // Kinematic, so gravity and collisions do not move the body.
        motor.GetComponent<Rigidbody>().isKinematic = true;
        motor.polyline = track[0];
        motor.ApplyData(new MotorData { acceleration = 10, maxVelocity = 20 });
        motor.Initialize();
        motor.gameObject.AddComponent<ConstVehicleController>().motor = motor;
        // The constant controller asks for 8; after wait 3 the motor is expected between 7 and 9.
        motor.GetComponent<ConstVehicleController>().velocity = 8;
        CameraWaypointFollow rail = new GameObject("RailCamera").AddComponent<CameraWaypointFollow>();
        // Four waypoints at the corners of a 10 by 10 square, made at the scene root.
        rail.waypoints = new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10) }.Select(p => Child("Waypoint", null, p)).ToList();
        // The positions and distances are cached after the waypoints are set.
        rail.CachePositionsAndDistances();
        rail.offset = -0.5f;
        Engine.RunFrame();
        Engine.RunFrame();
        // While the target moves, the camera is expected 6 behind it, twice the distance of 3,
        // with the offset of 1 to the right and the height of 1. Once the target stops, it is
        // expected 3 behind.
        Near(target.position + new Vector3(1, 1, -6), chase.transform.position);
        Assert.Equal(0f, Vector3.Angle(target.position - chase.transform.position, chase.transform.forward), 1);
        Assert.Equal(64f, wheels.wheels[0].localEulerAngles.x, 1);
        // After two frames the rail camera stands on the third corner and faces the motor.
        Near(new Vector3(10, 0, 10), rail.transform.position);
        Assert.Equal(0f, Vector3.Angle(motor.transform.position - rail.transform.position, rail.transform.forward), 1);

        MotorTest mover = new GameObject("Mover").AddComponent<MotorTest>();
        mover.speed = 2;
        // Turned 90° about y, the mover's forward is +x, so speed 2 over wait 3 gives x = 6.
        mover.transform.rotation = Quaternion.Euler(0, 90, 0);
        Follower follower = new GameObject("Follower").AddComponent<Follower>();
        // The post is 10 along x, and the follower is expected to end between 1.9 and 2 from it.
        follower.target = Child("Post", null, new Vector3(10, 0, 0));
        MotorController older = new GameObject("OlderMotor").AddComponent<MotorController>();
        older.pinRigidbody = new GameObject("Pin", typeof(Rigidbody)).GetComponent<Rigidbody>();
        older.pinRigidbody.isKinematic = true;
        older.polyline = track[1];
        older.ApplyData(new MotorData { acceleration = 10, maxVelocity = 8 });
        older.Initialize();
        int laps = 0;
        older.LapChanged += () => laps++;
        older.StartRace();
        older.isAccelerating = true;
        motor.StartRace();
        Output(() => Program.Run("wait 3"));
        Assert.InRange(motor.velocity, 7f, 9f);
        Assert.Equal(6f, mover.transform.position.x, 1);
        Assert.InRange(Vector3.Distance(follower.transform.position, follower.target.position), 1.9f, 2f);
        // After one lap, the older motor, which started on track[1], drives track[0], and its pin
        // body sits at the lane's point for its distance.
        Assert.Equal((1, track[0]), (laps, older.polyline));
        Near(track[0].GetPosition(older.polylineSegmentPosition.distance), older.pinRigidbody.position);
        // a drop slows time only while the force falls; the slow camera keeps its offset once the target stops
        target.velocity = Vector3.zero;
        chase.cameraSpeed = 20;
        // The lane drops by 1 between z = 5 and z = 6, then runs flat to z = 40, and loops onto
        // itself.
        older.polyline = Line(Vector3.zero, Vector3.forward * 5, new Vector3(0, -1, 6), new Vector3(0, -1, 40));
        // Initialize runs again after the lane is swapped.
        older.Initialize();
        Play("wait 3");
        Assert.Equal(1f, Time.timeScale);
        Near(target.position + new Vector3(1, 1, -3), chase.transform.position);

        CarBody body = new GameObject("OlderBody", typeof(Rigidbody), typeof(Collider)).AddComponent<CarBody>();
        body.rigidbody = body.GetComponent<Rigidbody>();
        // With gravity off, the velocity set below stays exactly Vector3.up while the body is
        // unpaused.
        body.rigidbody.useGravity = false;
        body.ApplyData(AppController.Instance.currentCar.bodyData);
        // After ApplyData, a WheelsController under the body holds the body's own rigidbody.
        Assert.Same(body.rigidbody, body.GetComponentInChildren<WheelsController>().carRigidbody);
        bool back = false;
        body.OnBackToTrackEvent += () => back = true;
        Engine.RunFrame();
        body.GhostState();
        body.offTrack = true;
        body.rigidbody.velocity = Vector3.up;
        body.paused = true;
        // Pausing zeroes the velocity at once and keeps the ghost layer.
        Assert.Equal((Layers.Ghost, Vector3.zero), (body.gameObject.layer, body.rigidbody.velocity));
        body.paused = false;
        Play("wait 2.2");
        // After 2.2 s unpaused, the back-to-track event has fired, the velocity from before the
        // pause is back, and the body is still a ghost.
        Assert.Equal((true, Layers.Ghost, Vector3.up), (back, body.gameObject.layer, body.rigidbody.velocity));
        Play("wait 2");
        // Two seconds more and it is on the car layer again.
        Assert.Equal(Layers.Car, body.gameObject.layer);
    }

    [Fact]
    public void J22_APhotoSessionWritesPngShotsWhileTurningTheCamera()
    {
        Reset();
        // The shots are expected in an Assets folder under the working directory, so the working
        // directory becomes that folder's parent.
        string folder = Path.Combine(Path.GetTempPath(), "slot-racing-shots", "Assets");
        Directory.CreateDirectory(folder);
        string[] shots = { Path.Combine(folder, "UITest_0.png"), Path.Combine(folder, "UITest_1.png") };
        Transform rig = new GameObject("Rig").transform;
        GameObject camera = new GameObject("PhotoCamera", typeof(Camera));
        camera.transform.SetParent(rig);
        Screenshot session = camera.AddComponent<Screenshot>();
        session.cameraParent = rig;
        session.shotsToTake = 2;
        // Each shot turns the rig by -5°.
        session.deltaAngle = -5;
        string working = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.GetDirectoryName(folder));
        try
        {
            // Old shots are removed, so reading them afterwards proves this session wrote them.
            // File.Delete does nothing for a missing file.
            System.Array.ForEach(shots, File.Delete);
            Play("wait 1.5");
        }
        finally
        {
            // Restored in finally even when Play throws, so later tests keep the usual working
            // directory.
            Directory.SetCurrentDirectory(working);
        }
        foreach (string shot in shots)
        {
            byte[] png = File.ReadAllBytes(shot);
            // Bytes 1 to 3 of any PNG spell PNG after the lead byte. The IHDR width is a
            // big-endian int at offset 16, after the 8-byte signature, the chunk length and the
            // chunk type, and it must equal the screen width.
            Assert.Equal(("PNG", Screen.width), (System.Text.Encoding.ASCII.GetString(png, 1, 3), BinaryPrimitives.ReadInt32BigEndian(new System.ReadOnlySpan<byte>(png, 16, 4))));
        }
        // Two turns of -5 leave the rig at -10°, which eulerAngles reads as 350.
        Assert.Equal(350f, rig.eulerAngles.y, 2);
    }
}
