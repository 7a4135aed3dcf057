/*
 * Drives camera components through the Engine harness, which loads a registered scene, feeds
 * pointer, key, axis and second-finger input, and steps frames. The tests then check where each
 * camera stands and faces. The orbit tests share OrbitScene, which puts a focal point at the
 * origin and the camera 10 units back on -z, and Drag, a press, move and release over three
 * frames. The other tests cover a bounded pan camera, a tracking camera, culling-mask layers, a
 * viewport fitted to two world corners and a billboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LibraryCameraTests
{
    const float FrameTime = 1f / 30f;

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " but was " + actual);
    }

    /// Where a camera 10 back from the origin stands after turning the given degrees about world Y.
    static Vector3 Turned(float degrees, float distance = 10f)
    {
        // For θ degrees this is (−distance·sin θ, 0, −distance·cos θ).
        return Quaternion.Euler(0f, degrees, 0f) * new Vector3(0f, 0f, -distance);
    }

    /// <summary>
    /// setUp runs inside the scene builder just after the control mode is set, so options like Max
    /// or TimeTillAutomation are applied before the scene loads.
    /// </summary>
    static NTOrbitCamera OrbitScene(NTOrbitCamera.OrbitControl control, Action<NTOrbitCamera> setUp = null)
    {
        Engine.Reset();
        NTOrbitCamera orbit = null;
        Engine.RegisterScene("Orbit", () =>
        {
            new GameObject("Focus").AddComponent<NTFocalPoint>();
            GameObject camera = new GameObject("Camera");
            camera.transform.position = new Vector3(0f, 0f, -10f);
            orbit = camera.AddComponent<NTOrbitCamera>();
            orbit.OrbitController = control;
            if (setUp != null)
            {
                setUp(orbit);
            }
        });
        Engine.LoadScene("Orbit");
        return orbit;
    }

    static void Drag(float fromX, float toX, float y)
    {
        Engine.PointerDown(new Vector2(fromX, y));
        Engine.Frame(FrameTime);
        Engine.PointerMove(new Vector2(toX, y));
        Engine.Frame(FrameTime);
        Engine.PointerUp();
        Engine.Frame(FrameTime);
    }

    [Fact]
    public void OrbitCameraTurnsAboutItsFocalPointWhenDraggedInsideTheBand()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.Input);
        List<string> events = new List<string>();
        orbit.CameraStartRotating += () => events.Add("start");
        orbit.CameraEndRotating += () => events.Add("end");

        // A 40-pixel drag at y = 400 turns the camera 10 degrees and raises exactly one start
        // event and one end event.
        Drag(500f, 540f, 400f);

        Near(Turned(10f), orbit.transform.position);
        Assert.Equal(new[] { "start", "end" }, events);
        Assert.False(orbit.Dragging);

        // At y = 100 the drag falls outside the band, so there is no turn and no new event.
        Drag(500f, 600f, 100f);

        Near(Turned(10f), orbit.transform.position);
        Assert.Equal(2, events.Count);

        // Held still after the move, the camera stays where the move left it.
        Engine.PointerDown(new Vector2(500f, 400f));
        Engine.Frame(FrameTime);
        Engine.PointerMove(new Vector2(540f, 400f));
        // Only the 40-pixel move counts: 15 further held frames add nothing, so the camera ends 10
        // degrees on, at 20.
        Engine.Run(0.5f, FrameTime);
        Near(Turned(20f), orbit.transform.position);
    }

    [Fact]
    public void OrbitArrowKeysTurnAtFourTimesDragSpeedAndReverseFlipsThem()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.Input);

        // One frame with the left arrow held turns 2 degrees; the release frame adds nothing.
        Engine.SetKey(KeyCode.LeftArrow, true);
        Engine.Frame(FrameTime);
        Engine.SetKey(KeyCode.LeftArrow, false);
        Engine.Frame(FrameTime);
        Near(Turned(2f), orbit.transform.position);

        // With Reverse set, two held frames turn −2 degrees each, taking the camera from 2 back to
        // −2.
        orbit.Reverse = true;
        Engine.SetKey(KeyCode.LeftArrow, true);
        Engine.Frame(FrameTime);
        Engine.Frame(FrameTime);
        Engine.SetKey(KeyCode.LeftArrow, false);
        Engine.Frame(FrameTime);
        Near(Turned(-2f), orbit.transform.position);
    }

    [Fact]
    public void OrbitZoomsWithWheelAndArrowsBetweenMinAndMaxFromAnySide()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.Input, o => o.Max = 12f);
        // At DragSpeed 45 one arrow frame turns 180 degrees, which fits four times DragSpeed per
        // frame. The camera moves to (0, 0, 10), so the zoom below is checked from the far side.
        orbit.DragSpeed = 45f;
        Engine.SetKey(KeyCode.LeftArrow, true);
        Engine.Frame(FrameTime);
        Engine.SetKey(KeyCode.LeftArrow, false);
        Engine.Frame(FrameTime);
        Near(new Vector3(0f, 0f, 10f), orbit.transform.position);

        Engine.SetAxis("Mouse ScrollWheel", 0.1f);
        // Half a second of scroll brings the camera to 3 units from the focus at the origin.
        Engine.Run(0.5f, FrameTime);
        Near(new Vector3(0f, 0f, 3f), orbit.transform.position);

        Engine.SetAxis("Mouse ScrollWheel", 0f);
        Engine.SetKey(KeyCode.DownArrow, true);
        Engine.Run(0.5f, FrameTime);
        // Holding the down arrow for half a second moves it back out to 11 units.
        Near(new Vector3(0f, 0f, 11f), orbit.transform.position);

        // A pinch: fingers apart step the camera in, together step it back out.
        Engine.SetKey(KeyCode.DownArrow, false);
        Engine.PointerDown(new Vector2(400f, 400f));
        Engine.SecondFinger(new Vector2(600f, 400f));
        Engine.Frame(FrameTime);
        Engine.SecondFinger(new Vector2(700f, 400f));
        Engine.Frame(FrameTime);
        // Spreading the fingers from 200 to 300 pixels apart moves the camera from 11 to 10 units
        // out.
        Assert.Equal(10f, orbit.transform.position.magnitude, 3);
        Engine.SecondFinger(new Vector2(450f, 400f));
        Engine.Frame(FrameTime);
        // Closing them to 50 pixels apart moves it back out by the same single unit, to 11. The
        // step does not grow with the size of the pinch.
        Assert.Equal(11f, orbit.transform.position.magnitude, 3);
    }

    [Fact]
    public void AutomatedOrbitWaitsItsDelayThenTurnsEveryFrame()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.Automated, o => o.TimeTillAutomation = 0.5f);

        Engine.Frame(0.25f);
        Engine.Frame(0.25f);
        Drag(500f, 600f, 400f);
        // Automated mode does not follow the drag: after the 0.5-second wait and the drag frames,
        // the camera is still at 0 degrees.
        Near(Turned(0f), orbit.transform.position);

        Engine.Frame(0.25f);
        Engine.Frame(0.25f);
        // Each later frame turns a fixed 0.2 degrees whatever its length, so two 0.25-second
        // frames give 0.4.
        Near(Turned(0.4f), orbit.transform.position);
    }

    [Fact]
    public void OrbitAutomationWithInputResumesAfterADragInTheDraggedDirection()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.AutomatedWithInput, o =>
        {
            o.TimeTillAutomation = 1f;
            o.AutomateInLastDirection = true;
        });

        Engine.Frame(FrameTime);
        // With input allowed, automation turns on the very first frame, by 0.2 degrees.
        Near(Turned(0.2f), orbit.transform.position);

        Drag(540f, 500f, 400f);
        // One more 0.2 automatic step falls within the drag frames, and the 40-pixel leftward move
        // turns −10, giving 0.4 − 10.
        Near(Turned(0.4f - 10f), orbit.transform.position);

        Engine.Run(0.9f, FrameTime);
        // For 0.9 seconds after release, under TimeTillAutomation = 1, the camera stays put.
        Near(Turned(0.4f - 10f), orbit.transform.position);

        Engine.Run(0.2f, FrameTime);
        Assert.True(Vector3.Angle(Turned(0.4f - 10f), orbit.transform.position) > 0.3f);
        // Once automation resumes, x grows. Since x = −10·sin θ, θ keeps falling below −9.6, the
        // same way as the leftward drag.
        Assert.True(orbit.transform.position.x > Turned(0.4f - 10f).x);
    }

    [Fact]
    public void OrbitSnapsByTheTargetAngleThenStops()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.Input, o => o.SnapSpeed = 100f);

        orbit.TargetAngle = 5f;
        Engine.Run(2f, 0.1f);
        // A target of 5 leaves the camera at −6 degrees, and a following target of −2.5 moves it 3
        // degrees back to −3. Each target is applied from where the camera already stands.
        Near(Turned(-6f), orbit.transform.position);

        orbit.TargetAngle = -2.5f;
        Engine.Run(2f, 0.1f);
        Near(Turned(-3f), orbit.transform.position);
    }

    [Fact]
    public void PausedOrbitIgnoresInputUntilUnpausedAndResetPositionReturnsIt()
    {
        NTOrbitCamera orbit = OrbitScene(NTOrbitCamera.OrbitControl.AutomatedWithInput);

        // While paused, both the drag and the scroll leave the camera at its start.
        orbit.PauseMovement();
        Drag(500f, 540f, 400f);
        Engine.SetAxis("Mouse ScrollWheel", 0.1f);
        Engine.Frame(FrameTime);
        Engine.SetAxis("Mouse ScrollWheel", 0f);
        Near(Turned(0f), orbit.transform.position);

        orbit.UnPauseMovement();
        Engine.Run(0.5f, FrameTime);
        // After unpausing, automation turns the camera more than a degree within 15 frames.
        Assert.True(Vector3.Angle(Turned(0f), orbit.transform.position) > 1f);

        orbit.ResetPosition();
        Near(Turned(0f), orbit.transform.position);
        // ResetPosition restores both the start position and the facing along +z toward the
        // origin.
        Near(Vector3.forward, orbit.transform.forward);
    }

    [Fact]
    public void DragCameraPansOnXZAndDropsAMoveThatWouldCrossABound()
    {
        Engine.Reset();
        NTDragCamera drag = null;
        Engine.RegisterScene("Map", () =>
        {
            GameObject camera = new GameObject("Camera");
            camera.AddComponent<Camera>();
            drag = camera.AddComponent<NTDragCamera>();
            drag.Speed = new Vector2(3f, 3f);
            drag.Min = new Vector3(-2.5f, -1f, -10f);
            drag.Max = new Vector3(10f, 1f, 10f);
        });
        Engine.LoadScene("Map");

        Engine.PointerDown(new Vector2(500f, 400f));
        Engine.Frame(FrameTime);
        Engine.PointerMove(new Vector2(490f, 420f));
        Engine.Frame(FrameTime);
        // A pointer move of (−10, +20) pixels moves the camera by (+1, 0, −2): x runs against the
        // pointer's x, and z against its y.
        Near(new Vector3(1f, 0f, -2f), drag.transform.position);

        Engine.PointerMove(new Vector2(530f, 420f));
        Engine.Frame(FrameTime);
        Engine.PointerMove(new Vector2(550f, 420f));
        Engine.Frame(FrameTime);
        // The +40-pixel move would put x at 1 − 4 = −3, past Min.x = −2.5, so it is dropped whole
        // rather than clamped. The next +20 move gives 1 − 2 = −1.
        Near(new Vector3(-1f, 0f, -2f), drag.transform.position);

        drag.AcceptsInput = false;
        Engine.PointerMove(new Vector2(500f, 420f));
        Engine.Frame(FrameTime);
        // With AcceptsInput off, a −50 move changes nothing.
        Near(new Vector3(-1f, 0f, -2f), drag.transform.position);
    }

    [Fact]
    public void TrackingCameraKeepsItsOffsetFromTheFocalPointAndZoomsWithArrows()
    {
        Engine.Reset();
        GameObject focus = null;
        NTTrackingCamera tracking = null;
        Engine.RegisterScene("Chase", () =>
        {
            // The test never hands this object to the camera; its name is the only link shown.
            focus = new GameObject("CameraFocalPoint");
            GameObject camera = new GameObject("Camera");
            camera.transform.position = new Vector3(0f, 6f, -8f);
            tracking = camera.AddComponent<NTTrackingCamera>();
            tracking.ZoomSpeed = 5f;
        });
        Engine.LoadScene("Chase");
        Engine.Frame(FrameTime);

        focus.transform.position = new Vector3(20f, 0f, 5f);
        Engine.Frame(FrameTime);
        // Focus (20, 0, 5) plus the starting offset (0, 6, −8) gives (20, 6, −3). Looking back
        // along the offset, (0, −6, 8)/10, gives forward (0, −0.6, 0.8).
        Near(new Vector3(20f, 6f, -3f), tracking.transform.position);
        Near(new Vector3(0f, -0.6f, 0.8f), tracking.transform.forward);

        Engine.SetKey(KeyCode.UpArrow, true);
        Engine.Frame(FrameTime);
        Engine.SetKey(KeyCode.UpArrow, false);
        focus.transform.position = new Vector3(0f, 0f, 0f);
        Engine.Frame(FrameTime);
        // One up-arrow frame with ZoomSpeed 5 shortens the offset from length 10 to 5, so with the
        // focus back at the origin the camera sits at (0, 3, −4).
        Near(new Vector3(0f, 3f, -4f), tracking.transform.position);
    }

    [Fact]
    public void TrackingCameraWithoutAnyTargetFailsAtStart()
    {
        Engine.Reset();
        List<string> errors = new List<string>();
        // Only Exception-type log messages are collected, so the assertion checks the logged
        // exception text.
        Application.RegisterLogCallback((condition, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                errors.Add(condition);
            }
        });
        Engine.RegisterScene("Chase", () => new GameObject("Camera").AddComponent<NTTrackingCamera>());
        Engine.LoadScene("Chase");
        Engine.Frame(FrameTime);

        Assert.Contains("Exception: Tracking camera has no target: ", errors);
    }

    [Fact]
    public void CameraHelperSwitchesCullingLayersByName()
    {
        Engine.Reset();
        // Indices follow this order: UI is layer 5 and Carousel is layer 6, and the blank entry
        // holds index 3.
        Engine.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Carousel");
        Camera camera = new GameObject("Camera").AddComponent<Camera>();

        CameraHelper.RenderEverythingExcept(camera, "Carousel");
        Assert.Equal(~(1 << 6), camera.cullingMask);

        CameraHelper.SwitchOffLayer(camera, "UI");
        CameraHelper.SwitchOnLayer(camera, "Carousel");
        Assert.Equal(~(1 << 5), camera.cullingMask);

        // An unknown name acts on bit 31: switching it off clears that bit, and
        // RenderEverythingExcept with it leaves every other bit set.
        CameraHelper.SwitchOffLayer(camera, "Missing");
        Assert.Equal(~(1 << 5) & ~(1 << 31), camera.cullingMask);
        CameraHelper.RenderEverythingExcept(camera, "Missing");
        Assert.Equal(~(1 << 31), camera.cullingMask);
    }

    [Fact]
    public void ViewportCameraFitsItsRectBetweenTheCornersSeenByTheMainCamera()
    {
        Engine.Reset();
        Engine.SetScreen(1000, 500);
        Camera viewport = null;
        Engine.RegisterScene("Split", () =>
        {
            GameObject main = new GameObject("Main");
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            GameObject topLeft = new GameObject("TopLeft");
            GameObject bottomRight = new GameObject("BottomRight");
            // half is the half-height seen at depth 10 with a 60-degree vertical view, and the
            // 1000×500 screen makes the half-width 2·half. The corners therefore sit at viewport x
            // 0.1 and 0.6, and at y 0.8 and 0.2.
            float half = (float)Math.Tan(30f * Mathf.Deg2Rad) * 10f;
            topLeft.transform.position = new Vector3(-0.8f * half * 2f, 0.6f * half, 10f);
            bottomRight.transform.position = new Vector3(0.2f * half * 2f, -0.6f * half, 10f);
            UIViewport fit = new GameObject("Radar").AddComponent<UIViewport>();
            fit.topLeft = topLeft.transform;
            fit.bottomRight = bottomRight.transform;
            fit.fullSize = 4f;
            viewport = fit.GetComponent<Camera>();
        });
        Engine.LoadScene("Split");
        Engine.Frame(FrameTime);

        Rect rect = viewport.rect;
        Assert.Equal(0.1f, rect.x, 3);
        Assert.Equal(0.2f, rect.y, 3);
        Assert.Equal(0.5f, rect.width, 3);
        Assert.Equal(0.6f, rect.height, 3);
        // The rect spans 0.5 by 0.6, and orthographicSize is fullSize times that height: 4 × 0.6 =
        // 2.4.
        Assert.Equal(2.4f, viewport.orthographicSize, 3);
    }

    [Fact]
    public void BillboardFacesTheMainCameraOnceThereIsOneWithItsOffset()
    {
        Engine.Reset();
        NTBillboard sign = null;
        Engine.RegisterScene("Signs", () =>
        {
            sign = new GameObject("Sign").AddComponent<NTBillboard>();
            sign.OffsetRotation = new Vector3(0f, 180f, 0f);
        });
        Engine.LoadScene("Signs");
        Engine.Frame(FrameTime);
        // With no main camera yet, the sign keeps its default facing.
        Near(Vector3.forward, sign.transform.forward);

        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(5f, 0f, 0f);
        Engine.Frame(FrameTime);
        // Facing the camera at +x would give forward +x; the 180-degree OffsetRotation about Y
        // turns that to −x.
        Near(new Vector3(-1f, 0f, 0f), sign.transform.forward);
    }
}
