/*
 * Checks game helper components and static helpers, with each test building its own state. XML and
 * JSON text resources feed string tables and bracketed property references. Curve, polygon and
 * path maths run on plain point lists. The rest load a scene through TestScene.Build and step
 * frames with the Engine harness, checking rotators, particle clean-up, texture scrolling, a
 * ground shadow, power-profile culling, animation helpers and hierarchy lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LibraryComponentTests
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
    }

    // ---------------------------------------------------------------- XML and property references

    [Fact]
    public void XmlDictionaryReadsEveryElementOfAResourceLowerCasingKeysWhenAsked()
    {
        Engine.Reset();
        Engine.AddResource("Strings", new TextAsset("<?xml version=\"1.0\"?><strings><!-- menu --><Title>Chopper Strike</Title>"
            + "<Start>Go <b>now</b></Start></strings>"));
        Dictionary<string, string> strings = new Dictionary<string, string> { { "quit", "Quit" }, { "title", "Old" } };

        Assert.True(XmlHelper.XmlDictionary("Strings", ref strings, true));
        // Entries merge into the existing dictionary: quit stays, title is overwritten and keys
        // are lower-cased. The XML comment adds nothing, and Start's value is its text without the
        // <b> tag.
        Assert.Equal(new Dictionary<string, string> { { "quit", "Quit" }, { "title", "Chopper Strike" }, { "start", "Go now" } }, strings);

        Dictionary<string, string> exact = new Dictionary<string, string>();
        Assert.True(XmlHelper.XmlDictionary((TextAsset)Resources.Load("Strings"), ref exact));
        // The TextAsset overload without the flag keeps element names as written, in document
        // order.
        Assert.Equal(new[] { "Title", "Start" }, exact.Keys);
    }

    [Fact]
    public void XmlDictionaryAnswersFalseForAMissingResourceOrBrokenText()
    {
        Engine.Reset();
        Engine.AddResource("Broken", new TextAsset("<strings><Title>Chopper</strings>"));
        Dictionary<string, string> strings = new Dictionary<string, string>();

        Assert.False(XmlHelper.XmlDictionary("Missing", ref strings));
        Assert.False(XmlHelper.XmlDictionary("Broken", ref strings));
        // Neither failing call adds an entry; the broken text leaves no partial Title behind
        // either.
        Assert.Empty(strings);
    }

    /// <summary>
    /// A JSON resource with a plain value path and a table keyed by platform names.
    /// </summary>
    static void AddSettings()
    {
        Engine.AddResource("Settings", new TextAsset("{ \"Audio\": { \"Volume\": \"0.8\" },"
            + " \"Store\": { \"Android\": \"market://details\", \"IPhonePlayer\": \"itms://app\" } }"));
    }

    [Fact]
    public void PropertyReferencesReadTheirValueFromAJsonResource()
    {
        Engine.Reset();
        AddSettings();
        Engine.Platform = RuntimePlatform.Android;
        string answer;

        // A reference is bracketed, comma-separated text: the resource name, then the keys walked
        // down to a value.
        Assert.True(ParsePropertyReference.TryParsePropertyReference("[Settings,Audio,Volume]", out answer));
        Assert.Equal("0.8", answer);
        // The platform form names only the resource and the table; the entry returned is the one
        // under the current platform, Android here.
        Assert.True(ParsePropertyReference.TryParsePlatformPropertyReference("[Settings,Store]", out answer));
        Assert.Equal("market://details", answer);
    }

    /// <summary>
    /// Failing inputs in order: no brackets, an empty key, a path ending on an object rather than a
    /// value, and a missing resource. Each answer is the input text unchanged.
    /// </summary>
    [Theory]
    [InlineData("Volume")]
    [InlineData("[Settings,]")]
    [InlineData("[Settings,Audio]")]
    [InlineData("[Missing,Audio,Volume]")]
    public void PropertyReferencesThatCannotBeReadAnswerFalseWithTheTextItself(string text)
    {
        Engine.Reset();
        AddSettings();
        string answer;

        Assert.False(ParsePropertyReference.TryParsePropertyReference(text, out answer));
        Assert.Equal(text, answer);
    }

    // ---------------------------------------------------------------- curve, polygon and path maths

    static readonly List<Vector3> s_square = new List<Vector3>
    {
        new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(100f, 0f, 100f), new Vector3(0f, 0f, 100f),
    };

    [Fact]
    public void CurvePointsRunThroughEachPointInTurnWithSlicesByLength()
    {
        List<Vector3> curve = new List<Vector3>();
        // Null start and end cover the whole list without wrapping, and 2 slices per span add one
        // point midway between neighbours.
        NTCurveMath.GetCurvePoints(s_square, null, null, 2f, ref curve);

        Vector3[] expected =
        {
            new Vector3(0f, 0f, 0f), new Vector3(50f, 0f, -12.5f), new Vector3(100f, 0f, 0f), new Vector3(112.5f, 0f, 50f),
            new Vector3(100f, 0f, 100f), new Vector3(50f, 0f, 112.5f), new Vector3(0f, 0f, 100f),
        };
        Assert.Equal(expected.Length, curve.Count);
        for (int i = 0; i < expected.Length; ++i)
        {
            Near(expected[i], curve[i]);
        }

        List<Vector3> closing = new List<Vector3>();
        // Start 3 and end 4 wrap the last span back to point 0. Its 4 slices give 5 points, with
        // the middle one bowing out to x = −12.5.
        NTCurveMath.GetCurvePoints(s_square, 3, 4, 4f, ref closing);
        Assert.Equal(5, closing.Count);
        Near(s_square[3], closing[0]);
        Near(new Vector3(-12.5f, 0f, 50f), closing[2]);
        Near(s_square[0], closing[4]);
    }

    [Fact]
    public void PointInPolygonTellsInsideFromOutsideOnTheGroundPlane()
    {
        List<Vector3> ell = new List<Vector3>
        {
            new Vector3(0f, 0f, 0f), new Vector3(20f, 0f, 0f), new Vector3(20f, 0f, 10f),
            new Vector3(10f, 0f, 10f), new Vector3(10f, 0f, 20f), new Vector3(0f, 0f, 20f),
        };

        // Only x and z count, so a point 30 units up over the ell's upper arm is still inside.
        Assert.True(NTPolyMath.PointInPolygon(new Vector3(5f, 30f, 15f), ell));
        Assert.True(NTPolyMath.PointInPolygon(new Vector3(15f, 0f, 5f), ell));
        // (15, 15) lies in the notch cut out of the square, and (5, −0.5) lies just past the
        // bottom edge.
        Assert.False(NTPolyMath.PointInPolygon(new Vector3(15f, 0f, 15f), ell));
        Assert.False(NTPolyMath.PointInPolygon(new Vector3(25f, 0f, 5f), ell));
        Assert.False(NTPolyMath.PointInPolygon(new Vector3(5f, 0f, -0.5f), ell));
        // Scaled by 0.05, the first three points form the triangle (0,0), (1,0), (1,0.5). (0.8,
        // 0.2) is inside because 0.2 < 0.5 × 0.8. Two points enclose nothing.
        Assert.True(NTPolyMath.PointInPolygon(new Vector3(0.8f, 0f, 0.2f), ell.GetRange(0, 3).ConvertAll(v => v * 0.05f)));
        Assert.False(NTPolyMath.PointInPolygon(new Vector3(5f, 0f, 5f), ell.GetRange(0, 2)));
    }

    [Fact]
    public void PathWrapsToItsFirstPointAndFindsTheClosestOne()
    {
        NTPath path = TestScene.Build("Track", () => new GameObject("Track").AddComponent<NTPath>());
        path.Points = new[] { new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f) };

        // GetNextPoint wraps past the last index to point 0.
        Assert.Equal(path.Points[0], path.GetNextPoint(2));
        Assert.Equal(path.Points[2], path.GetNextPoint(1));
        Assert.Equal(1, path.GetClosetPointIndex(new Vector3(9f, 0f, 1f)));
        // (10, 0, 5) is 5 units from both point 1 and point 2, and the tie goes to the lower
        // index.
        Assert.Equal(1, path.GetClosetPointIndex(new Vector3(10f, 0f, 5f)));
    }

    // ---------------------------------------------------------------- small effects

    [Fact]
    public void AutoRotatorsTurnByDegreesPerSecondInTheirSpace()
    {
        CFX_AutoRotate[] spinners = TestScene.Build("Effects", () =>
        {
            CFX_AutoRotate[] made = new CFX_AutoRotate[2];
            for (int i = 0; i < 2; ++i)
            {
                made[i] = new GameObject("Spinner" + i).AddComponent<CFX_AutoRotate>();
                made[i].transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                made[i].rotation = new Vector3(0f, 90f, 0f);
            }
            made[1].space = Space.World;
            new GameObject("Coin").AddComponent<CFX2_AutoRotate>();
            return made;
        });

        Engine.Run(1f, 0.1f);

        // Both start pitched down, with forward (0, −1, 0). A 90-degree turn about local Y swings
        // forward to +x, while a turn about world Y leaves the downward forward unchanged.
        Near(new Vector3(1f, 0f, 0f), spinners[0].transform.forward);
        Near(new Vector3(0f, -1f, 0f), spinners[1].transform.forward);
        float forty = 40f * Mathf.Deg2Rad;
        // The coin rotator, left at its defaults, turns 40 degrees about Y in that second.
        Near(new Vector3((float)Math.Sin(forty), 0f, (float)Math.Cos(forty)), GameObject.Find("Coin").transform.forward);
    }

    static ParticleSystem Burst(string name, bool onlyDeactivate)
    {
        GameObject go = new GameObject(name);
        ParticleSystem system = go.AddComponent<ParticleSystem>();
        system.loop = false;
        system.duration = 1f;
        system.startLifetime = 0.5f;
        go.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
        return system;
    }

    [Fact]
    public void ParticleEffectRemovesItselfOnceItsParticlesAreGone()
    {
        ParticleSystem[] bursts = TestScene.Build("Effects", () => new[] { Burst("Smoke", false), Burst("Sparks", true) });

        // At 1.4 seconds, the one-second non-looping burst with half-second particles still leaves
        // both objects in place.
        Engine.Run(1.4f, 0.1f);
        Assert.NotNull(GameObject.Find("Smoke"));
        Assert.True(bursts[1].gameObject.activeSelf);

        Engine.Run(1.2f, 0.1f);
        // By 2.6 seconds the destroying effect is gone (Unity's == null reports a destroyed
        // object), while the OnlyDeactivate one is only made inactive.
        Assert.True(bursts[0] == null);
        Assert.False(bursts[1].gameObject.activeSelf);
        Assert.False(bursts[1] == null);
    }

    [Fact]
    public void ShurikenThreadFixHoldsEmissionForAFrameThenPlaysEverySystem()
    {
        ParticleSystem[] systems = TestScene.Build("Effects", () =>
        {
            GameObject explosion = new GameObject("Explosion");
            ParticleSystem[] made = new ParticleSystem[2];
            for (int i = 0; i < 2; ++i)
            {
                GameObject part = new GameObject("Part" + i);
                part.transform.parent = explosion.transform;
                made[i] = part.AddComponent<ParticleSystem>();
                made[i].playOnAwake = false;
            }
            explosion.AddComponent<CFX_ShurikenThreadFix>();
            return made;
        });
        // Right after the scene is built, emission is already off on every child system.
        Assert.False(systems[0].enableEmission);
        Assert.False(systems[1].enableEmission);

        Engine.Frame(0.1f);

        foreach (ParticleSystem system in systems)
        {
            // One frame later each child is emitting and playing, even though playOnAwake was off.
            Assert.True(system.enableEmission);
            Assert.True(system.isPlaying);
        }
    }

    [Fact]
    public void MovingTextureScrollsItsSharedMaterialAndWrapsAfterAFullTurn()
    {
        Material water = new Material((Shader)null);
        TestScene.Build("Sea", () =>
        {
            GameObject sea = new GameObject("Sea");
            sea.AddComponent<MeshRenderer>().sharedMaterial = water;
            MovingTexture moving = sea.AddComponent<MovingTexture>();
            moving.Direction = new Vector2(1f, 0.5f);
            new GameObject("Lake").AddComponent<MeshRenderer>().sharedMaterial = water;
            return moving;
        });

        Engine.Run(5f, 0.1f);
        // The offset is read through the Lake renderer, which shares the material. After 5 s,
        // Direction (1, 0.5) has moved it to (0.5, 0.25), i.e. 0.1 per second per unit of
        // direction.
        Vector2 offset = GameObject.Find("Lake").GetComponent<MeshRenderer>().sharedMaterial.GetTextureOffset("_MainTex");
        Assert.Equal(0.5f, offset.x, 3);
        Assert.Equal(0.25f, offset.y, 3);

        Engine.Run(5.5f, 0.1f);
        // At 10.5 s the x offset would reach 1.05, so a value below 0.1 shows it has wrapped past
        // 1.
        Assert.True(water.GetTextureOffset("_MainTex").x < 0.1f);
    }

    [Fact]
    public void ShadowStaysOnTheGroundUnderItsParentAndShrinksWithItsHeight()
    {
        NTShadow shadow = TestScene.Build("Field", () =>
        {
            GameObject helicopter = new GameObject("Helicopter");
            helicopter.transform.position = new Vector3(0f, 10f, 0f);
            GameObject go = new GameObject("Shadow");
            go.transform.parent = helicopter.transform;
            go.transform.localPosition = new Vector3(0f, -5f, 0f);
            go.AddComponent<MeshRenderer>();
            NTShadow made = go.AddComponent<NTShadow>();
            made.ScaleHeightFactor = 0.05f;
            return made;
        });
        Transform helicopter = shadow.transform.parent;

        Engine.Frame(0.1f);
        // The shadow drops to y = 0.1 under its parent. With the parent at height 10 and
        // ScaleHeightFactor 0.05, the scale is 1 − 10 × 0.05 = 0.5.
        Near(new Vector3(0f, 0.1f, 0f), shadow.transform.position);
        Near(new Vector3(0.5f, 0.5f, 0.5f), shadow.transform.localScale);

        helicopter.position = new Vector3(5f, 4f, 3f);
        helicopter.rotation = Quaternion.Euler(0f, 45f, 0f);
        Engine.Frame(0.1f);
        Near(new Vector3(5f, 0.1f, 3f), shadow.transform.position);
        Near(new Vector3(0.8f, 0.8f, 0.8f), shadow.transform.localScale);
        // With the parent at height 4 the scale is 1 − 4 × 0.05 = 0.8. The parent's 45-degree yaw
        // does not turn the shadow, which keeps facing +z.
        Near(Vector3.forward, shadow.transform.forward);

        shadow.TurnOff();
        // TurnOff and TurnOn toggle the MeshRenderer's enabled flag.
        Assert.False(shadow.GetComponent<MeshRenderer>().enabled);
        shadow.TurnOn();
        Assert.True(shadow.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void PowerProfileCullerKeepsObjectsTheDesktopProfileCanShow()
    {
        GameObject rain = TestScene.Build("Field", () =>
        {
            GameObject go = new GameObject("Rain");
            go.AddComponent<PowerProfileCuller>().PowerProfileSetting = PowerProfile.High;
            return go;
        });

        // The High-profile object is still active once the scene has loaded.
        Assert.True(rain.activeSelf);
    }

    [Fact]
    public void AnimationHelperPlaysFromARandomTimeAndPosesAClipWithoutLeavingItRunning()
    {
        Animation animation = TestScene.Build("Field", () =>
        {
            Animation made = new GameObject("Tower").AddComponent<Animation>();
            AnimationClip idle = new AnimationClip();
            idle.name = "Idle";
            made.clip = idle;
            return made;
        });
        AnimationClip collapse = new AnimationClip();
        collapse.name = "Collapse";

        AnimationHelper.PlayAnimation(animation, collapse);
        float started = animation["Collapse"].time;
        Assert.True(animation.IsPlaying("Collapse"));
        // Playing by clip adds the clip under its name and starts it at a time between 0 and 1.
        Assert.InRange(started, 0f, 1f);
        animation["Collapse"].time = 5f;
        AnimationHelper.PlayAnimation(animation, "Collapse", false);
        // Playing by name with false keeps the time already set, 5.
        Assert.Equal(5f, animation["Collapse"].time);

        AnimationHelper.StepIntoAnimation(animation, "Collapse", 0.3f);
        Assert.False(animation.IsPlaying("Collapse"));
        // StepIntoAnimation poses the clip at the given time and leaves it stopped.
        Assert.Equal(0.3f, animation["Collapse"].time);

        animation["Idle"].time = 2f;
        AnimationHelper.ResetAnimation(animation);
        Assert.False(animation.IsPlaying("Idle"));
        // ResetAnimation stops the default clip, Idle, and rewinds it to 0.
        Assert.Equal(0f, animation["Idle"].time);
    }

    [Fact]
    public void FindLooksUpChildrenByTagAndNameDirectlyOrThroughTheHierarchy()
    {
        GameObject tank = TestScene.Build("Field", () =>
        {
            GameObject root = new GameObject("Tank");
            root.tag = "AimPoint";
            GameObject turret = new GameObject("Turret");
            turret.transform.parent = root.transform;
            turret.tag = "AimPoint";
            GameObject barrel = new GameObject("Barrel");
            barrel.transform.parent = turret.transform;
            barrel.tag = "AimPoint";
            GameObject hatch = new GameObject("Hatch");
            hatch.transform.parent = turret.transform;
            hatch.SetActive(false);
            return root;
        });

        // Without the flag, only direct children are searched and the tagged root is left out.
        // With it, the root and all tagged descendants come back in hierarchy order.
        Assert.Equal(new[] { "Turret" }, Array.ConvertAll(Find.ChildrenWithTags(tank, "AimPoint"), t => t.name));
        Assert.Equal(new[] { "Tank", "Turret", "Barrel" }, Array.ConvertAll(Find.ChildrenWithTags(tank, "AimPoint", true), t => t.name));

        Assert.Null(Find.ChildrenWithName(tank.transform, "Barrel"));
        Assert.Equal("Barrel", Find.ChildrenWithName(tank.transform, "Barrel", true).name);
        // A name can also be a slash-separated path from the given transform.
        Assert.Equal("Barrel", Find.ChildrenWithName(tank.transform, "Turret/Barrel").name);

        Assert.Null(Find.GameObjectChildWithName(tank.transform, "Hatch", true));
        // An inactive child is found only when the fourth argument is true, and a null parent
        // gives null.
        Assert.Equal("Hatch", Find.GameObjectChildWithName(tank.transform, "Hatch", true, true).name);
        Assert.Null(Find.GameObjectChildWithName(null, "Hatch"));
    }
}
