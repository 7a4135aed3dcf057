/*
 * Exercises the UI component library through a simulated engine. Each test builds a scene with
 * TestScene.Build, moves time forward with Engine.Frame or Engine.Run, feeds pointer and key
 * input, and checks component state, transforms and raised events. The helpers are shared across
 * the tests. Tap is a press and release spread over two frames. CentredTexture places a 100x50 GUI
 * texture at the centre of the 1024x768 screen, and MessageLog records NGUI messages in order.
 * Most tests call Engine.Frame once after building, so the components have run a frame before any
 * input or handler arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LibraryUiTests
{
    /// <summary>
    /// A frame lasts 1/30 s, about 0.033 s, so Engine.Run(0.2f, FrameTime) covers roughly six
    /// frames.
    /// </summary>
    const float FrameTime = 1f / 30f;

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Transform positions and scales come out of float arithmetic, so vectors are compared
        // within 0.001 world units instead of exactly. The message prints both vectors.
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " but was " + actual);
    }

    /// <summary>
    /// The press is seen on one frame and the release on the next, so every tap moves time forward
    /// by two frames, about 0.067 s.
    /// </summary>
    static void Tap(Vector2 position)
    {
        Engine.PointerDown(position);
        Engine.Frame(FrameTime);
        Engine.PointerUp();
        Engine.Frame(FrameTime);
    }

    /// A legacy GUI texture 100x50 pixels centred on the screen (1024x768).
    static GUITexture CentredTexture(GameObject go)
    {
        GUITexture texture = go.AddComponent<GUITexture>();
        // The position is in viewport units, so (0.5, 0.5) is the screen centre.
        go.transform.position = new Vector3(0.5f, 0.5f, 0f);
        // A zero scale leaves the on-screen size to pixelInset alone.
        go.transform.localScale = new Vector3(0f, 0f, 1f);
        // The rectangle is offset by half its size so it is centred on the anchor. At 1024x768 it
        // covers x 462 to 562 and y 359 to 409, so (512, 384) is inside and (600, 384) is outside.
        texture.pixelInset = new Rect(-50f, -25f, 100f, 50f);
        return texture;
    }

    /// Records the NGUI messages its object receives.
    class MessageLog : MonoBehaviour
    {
        /// <summary>
        /// Entries appear in the order the messages arrive, so tests can check the sequence as well
        /// as the contents.
        /// </summary>
        public List<string> Messages = new List<string>();

        void OnPress(bool isPressed)
        {
            Messages.Add("OnPress " + isPressed);
        }

        void OnClick()
        {
            Messages.Add("OnClick");
        }
    }

    [Fact]
    public void GuiButtonRaisesPressedForAPressInsideAndShowsThePressedLookBriefly()
    {
        NTGUIButton button = TestScene.Build("Hud", () =>
        {
            GameObject go = new GameObject("Fire");
            CentredTexture(go).color = Color.white;
            NTGUIButton made = go.AddComponent<NTGUIButton>();
            made.DepressedColor = Color.red;
            return made;
        });
        // The button and its texture share one GameObject, which is why GetComponent finds the
        // texture that CentredTexture added.
        GUITexture texture = button.GetComponent<GUITexture>();
        List<NTGUIButton> pressed = new List<NTGUIButton>();
        button.Pressed += b => pressed.Add(b);
        Engine.Frame(FrameTime);

        Engine.PointerDown(new Vector2(512f, 384f));
        Engine.Frame(FrameTime);
        Assert.Equal(new[] { button }, pressed);
        // The pressed look trims 2 pixels from each side: x goes from -50 to -48, y from -25 to
        // -23, width from 100 to 96 and height from 50 to 46.
        Assert.Equal(new Rect(-48f, -23f, 96f, 46f), texture.pixelInset);
        Assert.Equal(Color.red, texture.color);

        Engine.PointerUp();
        // Within 0.2 s of the release, the inset and colour are back to their built values.
        Engine.Run(0.2f, FrameTime);
        Assert.Equal(new Rect(-50f, -25f, 100f, 50f), texture.pixelInset);
        Assert.Equal(Color.white, texture.color);

        // x = 600 lies right of the texture's edge at 562, so this tap misses and adds no press.
        Tap(new Vector2(600f, 384f));
        button.Enabled = false;
        // Once Enabled is false, even a tap on the centre adds nothing, so the single press from
        // the first press remains.
        Tap(new Vector2(512f, 384f));
        Assert.Single(pressed);
    }

    [Fact]
    public void GuiButtonHeldDownPressesAgainOnlyAfterThePressedLookEnds()
    {
        NTGUIButton button = TestScene.Build("Hud", () =>
        {
            GameObject go = new GameObject("Fire");
            CentredTexture(go);
            return go.AddComponent<NTGUIButton>();
        });
        int presses = 0;
        button.Pressed += b => presses++;
        Engine.Frame(FrameTime);

        Engine.PointerDown(new Vector2(512f, 384f));
        // 0.09 s is about three frames of holding. Only the first press has been raised by then.
        Engine.Run(0.09f, FrameTime);
        Assert.Equal(1, presses);
        // The pointer stays down for about 0.34 s in total, and two more presses arrive during
        // that time, for three in all.
        Engine.Run(0.25f, FrameTime);
        Assert.Equal(3, presses);
    }

    [Fact]
    public void ToggleButtonCyclesItsTexturesAndLockingDisablesIt()
    {
        Texture[] textures = { new Texture(), new Texture(), new Texture() };
        NTGUIToggleButton toggle = TestScene.Build("Hud", () =>
        {
            GameObject go = new GameObject("Music");
            CentredTexture(go);
            NTGUIToggleButton made = go.AddComponent<NTGUIToggleButton>();
            // Textures holds the sequence the toggle steps through. The toggle starts on
            // textures[0].
            made.Textures = textures;
            return made;
        });
        GUITexture texture = toggle.GetComponent<GUITexture>();
        List<int> indices = new List<int>();
        toggle.Pressed += t => indices.Add(t.Index);
        Engine.Frame(FrameTime);
        Assert.Same(textures[0], texture.texture);

        Engine.PointerDown(new Vector2(512f, 384f));
        Engine.Frame(FrameTime);
        Assert.Same(textures[1], texture.texture);
        // The toggle's pressed look is set through localScale instead of the inset, and is undone
        // within 0.6 s of the release.
        Assert.Equal(new Vector3(0.001f, 0.001f, 0.5f), texture.transform.localScale);
        Engine.PointerUp();
        Engine.Run(0.6f, FrameTime);
        Assert.Equal(new Vector3(0f, 0f, 1f), texture.transform.localScale);

        // The 0.6 s gaps let each pressed look end before the next tap. The indices 1, 2 and 0
        // show the toggle wrapping to the first texture after the third.
        Tap(new Vector2(512f, 384f));
        Engine.Run(0.6f, FrameTime);
        Tap(new Vector2(512f, 384f));
        Engine.Run(0.6f, FrameTime);
        Assert.Equal(new[] { 1, 2, 0 }, indices);
        Assert.Same(textures[0], texture.texture);

        // A locked toggle disables its GUITexture and raises no Pressed event, so the count stays
        // at three.
        toggle.Locked = true;
        Tap(new Vector2(512f, 384f));
        Assert.False(texture.enabled);
        Assert.Equal(3, indices.Count);
    }

    [Fact]
    public void ToggleButtonWithoutTexturesFailsAtStart()
    {
        List<string> errors = new List<string>();
        TestScene.Build("Hud", () =>
        {
            GameObject go = new GameObject("Music");
            CentredTexture(go);
            return go.AddComponent<NTGUIToggleButton>();
        });
        // The callback is registered after Build but before the first frame. That way it captures
        // the exception raised when the toggle starts with no Textures.
        Application.RegisterLogCallback((condition, stack, type) => errors.Add(condition));
        Engine.Frame(FrameTime);
        // Unity reports an unhandled exception's log condition as its type name and message, hence
        // the "Exception: " prefix.
        Assert.Contains("Exception: No textures for toggle button", errors);
    }

    static NTObjectButton ObjectButtonScene()
    {
        return TestScene.Build("Shop", () =>
        {
            GameObject camera = new GameObject("Camera");
            // The MainCamera tag is what makes Camera.main return this camera later.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // The camera looks down +z from 10 units back, so the screen centre projects onto the
            // crate at the origin.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            GameObject crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>();
            // Scaling the default box collider by 2 gives a 2-unit cube, and this scale is what
            // the pressed look shrinks and restores.
            crate.transform.localScale = new Vector3(2f, 2f, 2f);
            NTObjectButton made = crate.AddComponent<NTObjectButton>();
            made.ScreenMinY = 0.2f;
            return made;
        });
    }

    [Fact]
    public void ObjectButtonRaisesPressedForAQuickClickOnItsColliderAndShrinksBriefly()
    {
        NTObjectButton button = ObjectButtonScene();
        int presses = 0;
        button.Pressed += b => presses++;
        Engine.Frame(FrameTime);

        Tap(new Vector2(512f, 384f));
        Assert.Equal(1, presses);
        // Two frames after the tap, the scale reads 0.9 on each axis. It returns to the original 2
        // within 0.2 s.
        Near(new Vector3(0.9f, 0.9f, 0.9f), button.transform.localScale);
        Engine.Run(0.2f, FrameTime);
        Near(new Vector3(2f, 2f, 2f), button.transform.localScale);
    }

    [Fact]
    public void ObjectButtonIgnoresSlowReleasesMissesAndPressesOutsideItsScreenBand()
    {
        NTObjectButton button = ObjectButtonScene();
        int presses = 0;
        button.Pressed += b => presses++;
        Engine.Frame(FrameTime);

        // Holding for 0.2 s before releasing counts as a slow release and raises no press.
        Engine.PointerDown(new Vector2(512f, 384f));
        Engine.Run(0.2f, FrameTime);
        Engine.PointerUp();
        Engine.Frame(FrameTime);
        // x = 900 misses the crate's collider.
        Tap(new Vector2(900f, 384f));

        // Moving the crate 5 units down puts its projection below 0.2 * 768 = 153.6 pixels. A tap
        // that does hit the collider is then still rejected, because it lies outside the screen
        // band.
        button.transform.position = new Vector3(0f, -5f, 0f);
        Vector3 below = Camera.main.WorldToScreenPoint(button.transform.position);
        Assert.True(below.y < 0.2f * 768f);
        Tap(new Vector2(below.x, below.y));

        Assert.Equal(0, presses);
    }

    [Fact]
    public void DraggableIsPickedUpFollowsThePointerAndSnapsBackAfterItIsDropped()
    {
        NTGUIDraggable draggable = TestScene.Build("Inventory", () =>
        {
            GameObject go = new GameObject("Gem");
            CentredTexture(go);
            return go.AddComponent<NTGUIDraggable>();
        });
        GUITexture texture = draggable.GetComponent<GUITexture>();
        List<string> events = new List<string>();
        // The width is recorded as the event fires. It reads 100 there but 96 after the frame, so
        // PickedUp is raised before the 2-pixel pressed look is applied.
        draggable.PickedUp += (d, at) => events.Add("up " + at + " " + texture.pixelInset.width);
        draggable.Dropped += (d, at) => events.Add("down " + at + " " + d.transform.position);
        Engine.Frame(FrameTime);

        Engine.PointerDown(new Vector2(512f, 384f));
        Engine.Frame(FrameTime);
        Assert.Equal(96f, texture.pixelInset.width);
        Engine.PointerMove(new Vector2(256f, 192f));
        Engine.Frame(FrameTime);
        // A pointer at (256, 192) is (0.25, 0.25) in viewport units: 256/1024 and 192/768. While
        // dragged, the z value reads 4.
        Near(new Vector3(0.25f, 0.25f, 4f), draggable.transform.position);
        Engine.PointerUp();
        Engine.Frame(FrameTime);

        Assert.Equal(new[] { "up " + new Vector2(512f, 384f) + " 100", "down " + new Vector2(256f, 192f) + " " + new Vector3(0.25f, 0.25f, 4f) }, events);
        // After the drop, the position returns to the built centre and the inset returns to full
        // width. Dropped saw the dragged position first.
        Near(new Vector3(0.5f, 0.5f, 0f), draggable.transform.position);
        Assert.Equal(100f, texture.pixelInset.width);
    }

    [Fact]
    public void DraggableShowingItsNonActiveTextureCannotBeDragged()
    {
        Texture spent = new Texture();
        NTGUIDraggable draggable = TestScene.Build("Inventory", () =>
        {
            GameObject go = new GameObject("Gem");
            // The texture being shown is the same object as NonActiveTexture, and that is the
            // condition that blocks dragging.
            CentredTexture(go).texture = spent;
            NTGUIDraggable made = go.AddComponent<NTGUIDraggable>();
            made.NonActiveTexture = spent;
            return made;
        });
        int pickups = 0;
        draggable.PickedUp += (d, at) => pickups++;
        Engine.Frame(FrameTime);

        Engine.PointerDown(new Vector2(512f, 384f));
        Engine.Frame(FrameTime);
        Engine.PointerMove(new Vector2(256f, 192f));
        Engine.Frame(FrameTime);

        Assert.Equal(0, pickups);
        Near(new Vector3(0.5f, 0.5f, 0f), draggable.transform.position);
    }

    static UIButton ButtonScene(bool colliderOn)
    {
        return TestScene.Build("Menu", () =>
        {
            GameObject go = new GameObject("Play");
            // The colliderOn flag decides whether the collider starts enabled. That in turn
            // decides whether the button starts disabled.
            go.AddComponent<BoxCollider>().enabled = colliderOn;
            go.AddComponent<UISprite>().color = Color.white;
            UIButton made = go.AddComponent<UIButton>();
            made.pressed = Color.red;
            made.disabledColor = Color.black;
            return made;
        });
    }

    [Fact]
    public void ButtonDisabledThroughIsEnabledTweensToItsDisabledColourAndIgnoresPresses()
    {
        UIButton button = ButtonScene(true);
        UISprite sprite = button.GetComponent<UISprite>();
        Engine.Frame(FrameTime);

        button.isEnabled = false;
        // Setting isEnabled to false disables the collider at once, without waiting for a frame.
        Assert.False(button.collider.enabled);
        // The colour changes by tweening. After 0.05 s it has not yet reached black, and it has by
        // 0.2 s.
        Engine.Frame(0.05f);
        Assert.NotEqual(Color.black, sprite.color);
        Engine.Run(0.15f, FrameTime);
        Assert.Equal(Color.black, sprite.color);

        // SendMessage delivers OnPress directly, without a pointer hit, so this checks that the
        // disabled button itself ignores the press.
        button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Engine.Run(0.3f, FrameTime);
        Assert.Equal(Color.black, sprite.color);

        button.isEnabled = true;
        Engine.Run(0.3f, FrameTime);
        Assert.Equal(Color.white, sprite.color);
        button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Engine.Run(0.3f, FrameTime);
        // Once re-enabled, the same direct OnPress tweens the sprite to the pressed colour.
        Assert.Equal(Color.red, sprite.color);
    }

    [Fact]
    public void ButtonWhoseColliderIsOffAtLoadShowsTheDisabledColourAtOnce()
    {
        UIButton button = ButtonScene(false);

        // No frame has run, so both the disabled state and the black colour are applied while the
        // scene is built.
        Assert.False(button.isEnabled);
        Assert.Equal(Color.black, button.GetComponent<UISprite>().color);
    }

    [Fact]
    public void KeyBindingTapsItsButtonAndButtonActivateSetsItsTargetsState()
    {
        GameObject panel = null;
        GameObject button = TestScene.Build("Menu", () =>
        {
            // The panel is assigned inside the builder so the test can reach it after Build
            // returns.
            panel = new GameObject("Options");
            new GameObject("Slider").transform.parent = panel.transform;
            panel.transform.GetChild(0).gameObject.SetActive(false);
            panel.SetActive(false);
            GameObject go = new GameObject("OptionsButton");
            go.AddComponent<UIButtonKeyBinding>().keyCode = KeyCode.Space;
            UIButtonActivate activate = go.AddComponent<UIButtonActivate>();
            activate.target = panel;
            go.AddComponent<MessageLog>();
            return go;
        });
        List<string> messages = button.GetComponent<MessageLog>().Messages;

        Engine.SetKey(KeyCode.Space, true);
        Engine.Frame(FrameTime);
        // Pressing the key sends only OnPress True. The panel stays inactive until the click.
        Assert.Equal(new[] { "OnPress True" }, messages);
        Assert.False(panel.activeSelf);
        Engine.SetKey(KeyCode.Space, false);
        Engine.Frame(FrameTime);
        // Releasing the key sends OnPress False followed by OnClick, and the click activates the
        // target.
        Assert.Equal(new[] { "OnPress True", "OnPress False", "OnClick" }, messages);
        Assert.True(panel.activeSelf);
        Assert.True(panel.transform.GetChild(0).gameObject.activeSelf);

        // Clicking again while state is true leaves the panel active. The target is set to state,
        // not flipped.
        button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.True(panel.activeSelf);
        button.GetComponent<UIButtonActivate>().state = false;
        button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.False(panel.activeSelf);
    }

    static SettingsSwitchButton SwitchScene(SettingsSwitchButton.SettingType type)
    {
        return TestScene.Build("Options", () =>
        {
            GameObject go = new GameObject("Shadows");
            SettingsSwitchButton made = go.AddComponent<SettingsSwitchButton>();
            // SettingName is the PlayerPrefs key the switch reads and writes.
            made.SettingName = "Shadows";
            made.TypeOfSetting = type;
            // A value setting stores OnState (2) when on and OffState (0.5) when off.
            made.OnState = 2f;
            made.OffState = 0.5f;
            return made;
        });
    }

    [Fact]
    public void ValueSettingSwitchStoresItsDefaultThenOnOrOffStateWhenClicked()
    {
        SettingsSwitchButton settingSwitch = SwitchScene(SettingsSwitchButton.SettingType.value);
        List<bool> changes = new List<bool>();
        settingSwitch.OnStateChanged += (s, state) => changes.Add(state);
        Engine.Frame(FrameTime);
        UICheckbox checkbox = settingSwitch.GetComponent<UICheckbox>();
        Assert.True(checkbox.isChecked);
        // With nothing stored for the key, the first frame stores the OnState and shows the box
        // checked. That is also where the first true in changes comes from.
        Assert.Equal(2f, PlayerPrefs.GetFloat("Shadows", 0f));

        settingSwitch.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Shadows", 0f));
        Assert.Equal(new[] { true, false }, changes);

        SettingsSwitchButton reopened = SwitchScene(SettingsSwitchButton.SettingType.value);
        // The stored 1 is written before the reopened switch's first frame. Because 1 equals
        // neither the on state nor the off state, the box shows unchecked and the 1 is left
        // unchanged.
        PlayerPrefs.SetFloat("Shadows", 1f);
        Engine.Frame(FrameTime);
        Assert.False(reopened.GetComponent<UICheckbox>().isChecked);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Shadows", 0f));
    }

    [Fact]
    public void FlagSettingSwitchReadsAStoredZeroAsOffAndStoresOneWhenSwitchedOn()
    {
        SettingsSwitchButton settingSwitch = SwitchScene(SettingsSwitchButton.SettingType.flag);
        // A stored 0 reads as off for a flag setting.
        PlayerPrefs.SetInt("Shadows", 0);
        Engine.Frame(FrameTime);
        UICheckbox checkbox = settingSwitch.GetComponent<UICheckbox>();
        Assert.False(checkbox.isChecked);

        settingSwitch.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.True(checkbox.isChecked);
        // Switching a flag on stores the int 1, not the OnState value of 2.
        Assert.Equal(1, PlayerPrefs.GetInt("Shadows", 0));
    }

    [Fact]
    public void LanguageSelectionListsTheLanguagesAndAPickSetsTheCurrentOne()
    {
        UIPopupList list = TestScene.Build("Options", () =>
        {
            Localization localization = new GameObject("Localization").AddComponent<Localization>();
            TextAsset english = new TextAsset("Play = Play");
            english.name = "English";
            TextAsset german = new TextAsset("Play = Spielen");
            german.name = "German";
            // The null entry is skipped, so the popup lists only the two named assets, in array
            // order. Each item's text is the TextAsset name.
            localization.languages = new TextAsset[] { english, null, german };
            GameObject go = new GameObject("Language");
            go.AddComponent<LanguageSelection>();
            return go.GetComponent<UIPopupList>();
        });
        Engine.Frame(FrameTime);
        Assert.Equal(new[] { "English", "German" }, list.items);
        Assert.Equal("English", list.selection);

        // Assigning the selection changes the current language at once, without a frame.
        list.selection = "German";
        Assert.Equal("German", Localization.instance.currentLanguage);
    }

    [Fact]
    public void FrameRateDisplayShowsTheFramesOfTheLastSecondOncePerSecond()
    {
        UILabel label = TestScene.Build("Hud", () =>
        {
            GameObject go = new GameObject("Fps");
            go.AddComponent<FrameRateDisplay>();
            return go.GetComponent<UILabel>();
        });

        Engine.Frame(0.09f);
        // After the first 0.09 s frame, no full second has passed yet, and the label shows two
        // zeros.
        Assert.Equal("00", label.text);
        Engine.Run(3f, 0.09f);
        // At 0.09 s per frame, 11 frames add up to 0.99 s and 12 frames to 1.08 s. The label
        // therefore shows the 12 frames it takes to fill a second.
        Assert.Equal("12", label.text);
        Engine.Run(2.5f, 0.045f);
        // At 0.045 s per frame, 22 frames make 0.99 s and 23 make 1.035 s, so the count becomes
        // 23.
        Assert.Equal("23", label.text);
    }

    [Fact]
    public void DragDropItemReportsItsDragAndDropToTheAreaAndReturnsHome()
    {
        DragDropArea area = null;
        DragDropItem item = TestScene.Build("Inventory", () =>
        {
            area = new GameObject("Slot").AddComponent<DragDropArea>();
            GameObject go = new GameObject("Gem");
            go.transform.localPosition = new Vector3(10f, 20f, 0f);
            return go.AddComponent<DragDropItem>();
        });
        Engine.Frame(FrameTime);
        List<string> events = new List<string>();
        // The handlers are attached after the first frame, so only the events from the sends below
        // are recorded.
        item.OnItemDrag += go => events.Add("drag " + go.name);
        item.OnItemDrop += (go, at) => events.Add("drop " + go.name + " " + at);
        area.OnItemDropped += (slot, dropped) => events.Add("into " + slot.name + " " + dropped.name);

        item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Assert.True(item.Dragging);
        // OnDrag's delta is added to the local position: (10, 20) plus (30, -5) gives (40, 15).
        item.SendMessage("OnDrag", new Vector2(30f, -5f), SendMessageOptions.DontRequireReceiver);
        area.SendMessage("OnDrop", item.gameObject, SendMessageOptions.DontRequireReceiver);
        item.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);

        // The order shows the area's OnItemDropped firing during OnDrop, before the item's own
        // OnItemDrop on release. OnItemDrop reports the dragged position.
        Assert.Equal(new[] { "drag Gem", "into Slot Gem", "drop Gem " + new Vector3(40f, 15f, 0f) }, events);
        Assert.False(item.Dragging);
        // With ResetOnDrop left at its default, the release puts the item back at its starting
        // local position.
        Near(new Vector3(10f, 20f, 0f), item.transform.localPosition);

        item.ResetOnDrop = false;
        item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        item.SendMessage("OnDrag", new Vector2(30f, -5f), SendMessageOptions.DontRequireReceiver);
        // The earlier drop reset the item to (10, 20), so the same delta leads to (40, 15) again.
        // This time the item stays there.
        item.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Near(new Vector3(40f, 15f, 0f), item.transform.localPosition);
    }

    static Carousel CarouselScene(float cullingDistance)
    {
        return TestScene.Build("Hangar", () =>
        {
            // "Carousel" is the ninth entry, so it becomes layer 8, the layer the culling test
            // expects.
            Engine.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Carousel");
            new GameObject("Centre").AddComponent<NTFocalPoint>();
            GameObject camera = new GameObject("Camera");
            camera.transform.position = new Vector3(0f, 0f, -10f);
            NTOrbitCamera orbit = camera.AddComponent<NTOrbitCamera>();
            orbit.OrbitController = NTOrbitCamera.OrbitControl.Input;
            // The camera orbits by input, and SnapSpeed sets how fast it settles on an item.
            orbit.SnapSpeed = 100f;
            Carousel made = new GameObject("Carousel").AddComponent<Carousel>();
            made.CullingDistance = cullingDistance;
            made.Items = new GameObject[5];
            for (int i = 0; i < 5; ++i)
            {
                GameObject item = new GameObject("Item" + i);
                GameObject model = new GameObject("Model");
                model.transform.parent = item.transform;
                // Each item's collider sits on its Model child, one unit above the item. That is
                // why the tests read GetChild(0) positions and layers.
                model.transform.localPosition = new Vector3(0f, 1f, 0f);
                model.AddComponent<BoxCollider>();
                GameObject label = new GameObject("Label");
                label.transform.parent = item.transform;
                label.AddComponent<TextMesh>();
                label.AddComponent<MeshRenderer>();
                made.Items[i] = item;
            }
            // Item4 starts inactive. The ring layout and Show both leave it out.
            made.Items[4].SetActive(false);
            return made;
        });
    }

    [Fact]
    public void CarouselArrangesItsItemsInARingAndTheCameraSnapsToTheNearestAfterASpin()
    {
        Carousel carousel = CarouselScene(0f);
        Engine.Frame(FrameTime);
        Transform camera = UnityEngine.Object.FindObjectOfType<NTOrbitCamera>().transform;
        // The camera starts 90 units out on -z, and the four active models sit 60 units from the
        // centre at quarter turns. Item0 faces the camera, then Item1 on +x, Item2 on +z and Item3
        // on -x.
        Near(new Vector3(0f, 0f, -90f), camera.position);
        Near(new Vector3(0f, 1f, -60f), carousel.Items[0].transform.GetChild(0).position);
        Near(new Vector3(60f, 1f, 0f), carousel.Items[1].transform.GetChild(0).position);
        Near(new Vector3(0f, 1f, 60f), carousel.Items[2].transform.GetChild(0).position);
        Near(new Vector3(-60f, 1f, 0f), carousel.Items[3].transform.GetChild(0).position);
        Collider first = carousel.Items[0].GetComponentInChildren<Collider>();

        Engine.PointerDown(new Vector2(500f, 400f));
        Engine.Frame(FrameTime);
        // Dragging 240 pixels to the right starts a spin. The item colliders are disabled while
        // the carousel rotates.
        Engine.PointerMove(new Vector2(740f, 400f));
        Engine.Frame(FrameTime);
        Assert.True(carousel.Rotating);
        Assert.False(first.enabled);
        Engine.PointerUp();
        Engine.Frame(0.1f);
        Assert.False(carousel.Rotating);
        // After the release, Rotating is already false, but the collider stays off until the
        // camera has finished snapping.
        Assert.False(first.enabled);

        Engine.Run(5f, 0.1f);
        Assert.True(first.enabled);
        Vector3 facing = new Vector3(camera.position.x, 0f, camera.position.z);
        // After 5 s the camera has turned more than 30 degrees away from its start on -z and
        // settled within about one degree of -x, the direction of Item3.
        Assert.True(Vector3.Angle(new Vector3(0f, 0f, -1f), facing) > 30f);
        Assert.True(Vector3.Angle(new Vector3(-1f, 0f, 0f), facing) < 1.01f);
    }

    [Fact]
    public void CarouselSnapsTheCameraToAnItemOnRequest()
    {
        Carousel carousel = CarouselScene(0f);
        Engine.Frame(FrameTime);
        Transform camera = UnityEngine.Object.FindObjectOfType<NTOrbitCamera>().transform;

        carousel.SnapToIndex(1);

        // SnapToIndex moves the camera at once, with no frames needed. It puts the camera on the
        // far side of Item1, at (60, 1, 0), looking at the centre.
        Near(new Vector3(90f, 0f, 0f), camera.position);
        Near(new Vector3(-1f, 0f, 0f), camera.forward);
    }

    [Fact]
    public void CarouselMovesItemsBeyondTheCullingDistanceToItsLayer()
    {
        Carousel carousel = CarouselScene(50f);
        Engine.Frame(FrameTime);

        // With the camera at (0, 0, -90), Item0's model is about 30 units away and stays on layer
        // 0. Item1 is about 108 away and Item2 150 away, so both go to layer 8.
        Assert.Equal(0, carousel.Items[0].transform.GetChild(0).gameObject.layer);
        Assert.Equal(8, carousel.Items[1].transform.GetChild(0).gameObject.layer);
        Assert.Equal(8, carousel.Items[2].transform.GetChild(0).gameObject.layer);

        // After snapping to Item2 the camera is at (0, 0, 90), and the distances swap.
        // RefreshCulling applies the new layers without waiting for a frame.
        carousel.SnapToIndex(2);
        carousel.RefreshCulling();
        Assert.Equal(8, carousel.Items[0].transform.GetChild(0).gameObject.layer);
        Assert.Equal(0, carousel.Items[2].transform.GetChild(0).gameObject.layer);
    }

    [Fact]
    public void CarouselHidesShowsAndRemovesItsItemsAndTheirTexts()
    {
        Carousel carousel = CarouselScene(0f);
        Engine.Frame(FrameTime);
        MeshRenderer text = carousel.Items[0].GetComponentInChildren<MeshRenderer>();

        carousel.HideText();
        Assert.False(text.enabled);
        carousel.ShowText();
        Assert.True(text.enabled);

        // RemoveItem looks the item up by its GameObject name and deactivates it.
        carousel.RemoveItem("Item2");
        Assert.False(carousel.Items[2].activeSelf);
        carousel.Hide();
        Assert.False(carousel.Items[0].activeSelf);
        carousel.Show();
        Assert.True(carousel.Items[0].activeSelf);
        // Show reactivates the items but leaves Item4, which was inactive from the start,
        // inactive.
        Assert.False(carousel.Items[4].activeSelf);
    }
}
