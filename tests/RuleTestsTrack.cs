// Rules of driving on a track built through PolylineBuilder: AiInput's speed limit ahead of curves, and position
// look-ups along a lane and across the switch to the other lane at the end of a lap.
using UnityEngine;
using Xunit;

public class RuleTestsTrack
{
    // A straight of 15, a half circle to the right, a straight of 15 and a half circle back.
    static Track Stadium()
    {
        TestWorld.Reset(false);
        float arc = 4 * Mathf.PI;
        return TestWorld.Track((RouteFlag.Straight, 15, 0), (RouteFlag.CurveRight, arc, 180), (RouteFlag.Straight, 15, 0), (RouteFlag.CurveRight, arc, 180));
    }

    static MotorController_2 Motor(Polyline lane, float velocity, float maxVelocity = 40)
    {
        GameObject go = new GameObject("Motor", typeof(Rigidbody), typeof(MotorController_2));
        go.GetComponent<Rigidbody>().isKinematic = true;
        MotorController_2 motor = go.GetComponent<MotorController_2>();
        motor.polyline = lane;
        motor.ApplyData(new MotorData { acceleration = 10, maxVelocity = maxVelocity });
        motor.Initialize();
        motor.StartRace();
        motor.velocity = velocity;
        return motor;
    }

    [Fact]
    public void AiBrakesOnlyWhenItCouldNotSlowToTheCurvesSpeedInTime()
    {
        Track track = Stadium();
        // the curve 15 ahead allows about 14.6; braking at 12 a second, 17 stops short of it and 26 cannot slow in time
        float[] speeds = { 0, 17, 26 };
        MotorController_2[] motors = System.Array.ConvertAll(speeds, v => Motor(track[0], v));
        foreach (MotorController_2 motor in motors) motor.gameObject.AddComponent<AiInput>().motor = motor;
        Engine.RunFrame();
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(motors, m => m.isAccelerating));
    }

    [Fact]
    public void LookUpsFollowTheLaneAndALapEndsOnTheOtherLane()
    {
        Track track = Stadium();
        Polyline lane = track[0];
        PolylineSegmentPosition position = new PolylineSegmentPosition(lane.firstSegment);
        lane.UpdateSegmentPosition(position, 6f);
        lane.UpdateSegmentPosition(position, 10f);
        Assert.Equal((4, RouteFlag.CurveRight), (position.segment.index, position.flag));
        Assert.Equal(16f, position.distance, 0.001f);
        Assert.Equal(lane.totalLength - 16f, lane.DistanceToEndOfPolyline(position), 0.001f);
        Assert.Equal(lane.GetPosition(16f), (Vector3)position);
        Assert.Equal(track[1].firstSegment.startPosition, lane.polylineSegments[lane.polylineSegments.Length - 1].endPosition);

        MotorController_2 motor = Motor(lane, 20, 20);
        int laps = 0;
        motor.LapChanged += () => laps++;
        motor.isAccelerating = true;
        for (int i = 0; i < 1000 && laps < 1; i++) Engine.RunFrame();
        position = motor.polylineSegmentPosition;
        Assert.Same(track[1], motor.polyline);
        Assert.InRange(position.distance, 0f, 0.4f);
        Assert.Equal(lane.totalLength + position.distance, motor.distance, 0.01f);
        for (int i = 0; i < 1000 && laps < 2; i++) Engine.RunFrame();
        Assert.Same(lane, motor.polyline);
        Assert.Equal(lane.totalLength + track[1].totalLength + motor.polylineSegmentPosition.distance, motor.distance, 0.01f);

        // with a crossover on the way each lane keeps its start, and its end still leads onto the next lane's start
        TestWorld.Reset(false);
        track = TestWorld.Track((RouteFlag.Straight, 10, 0), (RouteFlag.Cross, 5, 0), (RouteFlag.Straight, 10, 0));
        Assert.Equal(-0.5f, track[0].firstSegment.startPosition.x, 3);
        Assert.Equal(track[1].firstSegment.startPosition, track[0].polylineSegments[^1].endPosition);
        Assert.Equal(track[0].firstSegment.startPosition, track[1].polylineSegments[^1].endPosition);
    }
}
