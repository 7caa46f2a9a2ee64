// One test for each of the game's jobs, then the rules they rest on. Each test builds the scene with
// the example's builder, presses the start button as it does and runs frames through the engine's loop.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests here share statics (gauge, elapsed, and game statics such as Variables, Gameplay.taxiState
/// and GameConfiguration), so the assembly attribute turns off parallel runs, and each test calls
/// Start before reading anything.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The first Image under the RCC canvas serves as the parking gauge: tests read its enabled
    /// flag as "car in the zone" and its fillAmount as progress.
    /// </summary>
    static Image gauge;
    /// <summary>
    /// Simulated seconds, summed by Tick and never reset by Start, so tests only use the difference
    /// between two readings.
    /// </summary>
    static float elapsed;
    /// <summary>
    /// These properties search the scene on each access, so after a reload they find the new
    /// objects rather than stale ones.
    /// </summary>
    static Gameplay Game => Object.FindObjectOfType<Gameplay>();
    static Car Car => Object.FindObjectOfType<Car>();
    static SoundManager Sound => Object.FindObjectOfType<SoundManager>();
    /// <summary>
    /// Follows GameConfiguration.levelSelected, so it names whichever level Start chose.
    /// </summary>
    static Level Level => Game.levels[GameConfiguration.levelSelected];
    static bool Frozen => Car.GetComponent<Rigidbody>().isKinematic;

    static void Start(int level = 0, int vehicle = 0, int mode = 0)
    {
        Example.Start(level, vehicle, mode);
        // The gauge is looked up only after Example.Start, because it lives under the canvas of
        // the scene just built.
        gauge = Game.RCCCanvas.GetComponentInChildren<Image>();
    }

    static void Run(float seconds)
    {
        // Counts 60 frames per requested second, rounded, so Run(0.95f) ticks 57 frames and
        // Run(0.1f) ticks 6.
        for (int i = 0; i < Math.Round(seconds * 60); i++) Tick();
    }

    static void Tick()
    {
        Example.Tick();
        elapsed += Example.Step;
    }

    // Runs frames until done, and says how many seconds that took.
    static float Until(Func<bool> done, float limit = 90)
    {
        // done is checked before each frame, so a condition that already holds returns 0 without
        // ticking; the limit is limit*60 frames, e.g. 5400 for the default 90.
        int frames = 0;
        for (; !done(); frames++)
        {
            Assert.True(frames < limit * 60, "timed out");
            Tick();
        }
        return frames * Example.Step;
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void StartingALevelShowsTheFirstPickup(int mode, bool timerShown)
    {
        // Mode 1 shows the timer and mode 0 hides it; both cases still expect the text "20" for
        // level 1.
        Start(level: 1, vehicle: 1, mode: mode);
        var car = Game.vehicles[1].vehiclePrefab;
        var body = car.GetComponent<Rigidbody>();
        // The car gets motion and an off-start pose before LoadVehicle, so the asserts below show
        // that LoadVehicle clears the velocity and moves the car to the level's start.
        body.velocity = body.angularVelocity = new Vector3(1, 2, 3);
        car.transform.position = new Vector3(9, 0, 9);
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        Game.LoadVehicle();

        Assert.True(car.activeSelf);
        Assert.False(Game.vehicles[0].vehiclePrefab.activeSelf);
        Assert.Equal(Level.startingPos.transform.position, car.transform.position);
        Assert.Equal(Level.startingPos.transform.rotation, car.transform.rotation);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(Vector3.zero, body.angularVelocity);
        // Only the selected level, index 1 of three, keeps its level object active.
        Assert.Equal(new[] { false, true, false }, Array.ConvertAll(Game.levels, l => l.levelObject.activeSelf));
        Assert.True(Level.isUnlocked);
        Assert.Equal((0, 0, 0), (Variables.stopNumber, Variables.passengerNumber, Gameplay.taxiState));
        Assert.Same(car, Game.mainCamera.GetComponent<RCC_Camera>().playerCar);
        Assert.True(Game.parkingBarriers.activeSelf);
        Assert.True(Level.pickingPos[0].activeSelf && Level.parkingMarker[0].activeSelf && Level.civilians[0].activeSelf);
        Assert.False(Level.pickingPos[1].activeSelf || Level.dropingPos[0].activeSelf);
        Assert.True(Sound.musicSource.isPlaying);
        Assert.Equal("city", Sound.musicSource.clip.name);
        Assert.Equal("car_selected", Sound.effectsSource.clip.name);
        Assert.Equal(timerShown, Game.timer.enabled && Game.timer.gameObject.activeSelf);
        Assert.Equal("20", Game.timer.text);
    }

    [Theory]
    [InlineData(12.7f, "12", false)]
    [InlineData(-3f, "-3", true)]
    public void TheTimedStartShowsWholeSecondsAndFailsWithNoTime(float time, string shown, bool failed)
    {
        // 12.7 shows "12" because only whole seconds are shown; -3 shows "-3" and fails the level.
        Start(mode: 1);
        Game.levels[0].time = time;
        Game.LoadVehicle();
        Assert.Equal(shown, Game.timer.text);
        // The failed panel is checked only after one frame, so LoadVehicle alone is not expected
        // to show it.
        Tick();
        Assert.Equal(failed, Game.uiscript.levelFailedPanel.activeSelf);
    }

    [Fact]
    public void NearingThePickupStepsTheStateOnEachFrame()
    {
        Start(mode: 1);
        Until(() => Gameplay.taxiState != 0);
        Assert.True(Vector3.Distance(Car.transform.position, Level.pickingPos[0].transform.position) < 15);
        var states = new int[4];
        // Each state is read before its Tick, so the array holds the state on arrival and after
        // three more frames: it steps 1, 2, 3 and then stays at 3.
        for (int i = 0; i < states.Length; i++, Tick()) states[i] = Gameplay.taxiState;
        Assert.Equal(new[] { 1, 2, 3, 3 }, states);

        // The rain flag is copied into shouldProduceParticles on the next frame, in both
        // directions.
        Game.rainBool = true;
        Tick();
        Assert.True(Game.shouldProduceParticles);
        Game.rainBool = false;
        Tick();
        Assert.False(Game.shouldProduceParticles);
    }

    [Theory]
    [InlineData(0, "118")]
    [InlineData(3, "118")]
    [InlineData(7, "120")]
    public void TheClockRunsOnlyInStatesZeroAndThree(int state, string shown)
    {
        // Level 0 starts at 120 seconds, so after 2 seconds states 0 and 3 show "118", while state
        // 7 leaves the clock at "120".
        Start(mode: 1);
        Gameplay.taxiState = state;
        Run(2);
        Assert.Equal(shown, Game.timer.text);
    }

    [Fact]
    public void ParkingFillsTheGaugeThenFreezesTheCar()
    {
        Start();
        Until(() => gauge.enabled);
        Assert.Equal(0, gauge.fillAmount);
        Run(1);
        // A quarter filled after one second means a full gauge takes about four seconds in the
        // zone.
        Assert.Equal(0.25f, gauge.fillAmount, 0.01f);
        Assert.False(Frozen);
        // The gauge hides when it is full, and at that moment the car is frozen and the RCC canvas
        // is hidden.
        Until(() => !gauge.enabled);
        Assert.True(Frozen);
        Assert.False(Game.RCCCanvas.activeSelf);
    }

    [Fact]
    public void LeavingTheZoneHidesTheGaugeAndReenteringRestartsIt()
    {
        Start();
        Until(() => gauge.enabled);
        Run(1);
        // The origin lies outside the zone, so the gauge hides within one frame; when the car
        // drives back in, the fill restarts at 0 instead of resuming from 0.25.
        Car.transform.position = Vector3.zero;
        Tick();
        Assert.False(gauge.enabled);
        Until(() => gauge.enabled);
        Assert.Equal(0, gauge.fillAmount);
    }

    [Fact]
    public void OnlyTheVehicleCountsInATrigger()
    {
        // In level 2 the car is near z 20 when gameState turns 1 (see the falling test), so a
        // plain collider at z 20 and z 40 must change neither the gauge nor the game state.
        Start(level: 2);
        var crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();
        foreach (var z in new[] { 20f, 40f })
        {
            crate.transform.position = new Vector3(0, 0, z);
            Run(0.1f);
        }
        Assert.False(gauge.enabled);
        Assert.Equal(0, GameConfiguration.gameState);
    }

    [Fact]
    public void APickupWithNoPassengerReleasesTheCarAtOnce()
    {
        Start();
        // With the passenger removed, the full gauge releases the car straight away instead of
        // freezing it.
        Object.Destroy(Level.civilians[0]);
        Until(() => gauge.enabled);
        Until(() => !gauge.enabled);
        Assert.False(Frozen);
        Assert.True(Game.RCCCanvas.activeSelf);
    }

    [Fact]
    public void APassengerWalksToTheDoorAndBoards()
    {
        Start();
        var passenger = Level.civilians[0].GetComponent<Passenger>();
        var animation = passenger.GetComponent<Animation>();
        var zone = Level.pickingPos[0].GetComponentInChildren<Parking>().gameObject;
        Until(() => passenger.enabled);
        // The passenger's script turning on marks the stop; stop and left record elapsed so that
        // later timings can be measured from them.
        float stop = elapsed;
        Until(() => animation.IsPlaying("Walk"));
        float left = elapsed;
        Assert.True(Level.cameras[0].activeSelf);
        Assert.False(Game.mainCamera.activeSelf);
        // Runs to 0.95 s after the stop, when the zone is still shown; 0.1 s later it is hidden,
        // so the zone goes off about one second after the stop.
        Run(stop + 0.95f - elapsed);
        Assert.True(zone.activeSelf);
        Run(0.1f);
        Assert.False(zone.activeSelf);

        Until(() => animation.IsPlaying("car_enter_wo_door_open"));
        var door = GameObject.FindGameObjectWithTag("Door").transform.position;
        // The boarding clip starts within one unit of the object tagged Door.
        Assert.True(Vector3.Distance(passenger.transform.position, door) < 1);
        // The door animator turns on between 0.75 and 0.85 s after the boarding clip starts.
        Run(0.75f);
        Assert.False(Car.doorAnimator.enabled);
        Run(0.1f);
        Assert.True(Car.doorAnimator.enabled);
        Assert.Equal("door_open", Sound.effectsSource.clip.name);
        Until(() => !Car.doorAnimator.enabled);
        Assert.Equal("door_close", Sound.effectsSource.clip.name);
        // Music is stopped here, so the isPlaying check further on shows that finishing the pickup
        // starts it again.
        Sound.musicSource.Stop();

        Until(() => Variables.stopNumber == 1);
        // The stop counter reaches 1 between 7.95 and 8.05 s after the walk began.
        Assert.InRange(elapsed - left, 7.95f, 8.05f);
        Assert.True(Car.passengerSeated);
        Assert.False(Level.civilians[0].activeSelf);
        Assert.False(Frozen);
        Assert.True(Game.RCCCanvas.activeSelf && Game.mainCamera.activeSelf);
        Assert.False(Level.cameras[0].activeSelf);
        Assert.True(Level.dropingPos[0].activeSelf && Level.parkingMarker[1].activeSelf);
        Assert.False(Level.pickingPos[0].activeSelf);
        Assert.True(Sound.musicSource.isPlaying);
        // One more second without change shows that the pickup counts only once.
        Run(1);
        Assert.Equal(1, Variables.stopNumber);
    }

    [Fact]
    public void DroppingOffOpensTheDoorThenLoadsTheNextPickup()
    {
        Start();
        Until(() => Variables.stopNumber == 1);
        Until(() => Car.doorAnimator.enabled);
        var exiting = Car.exitingCharacter;
        // The first passenger to get out is characters[0], named "Anna".
        Assert.Equal("Anna", exiting.name);
        Assert.Same(Car.characters[0], exiting);
        // The passenger and the drop-off camera appear between 0.95 and 1.05 s after the door
        // opens.
        Run(0.95f);
        Assert.False(exiting.activeSelf || Level.cameras[1].activeSelf);
        Run(0.1f);
        Assert.True(exiting.activeSelf && Level.cameras[1].activeSelf);
        Assert.False(Game.mainCamera.activeSelf);

        // The 1.05 s already run is added, so passengerNumber reaches 1 between 4.7 and 4.75 s
        // after the door opened.
        Assert.InRange(1.05f + Until(() => Variables.passengerNumber == 1), 4.7f, 4.75f);
        Assert.Equal(2, Variables.stopNumber);
        Assert.Equal(5, Gameplay.taxiState);
        Assert.False(Car.doorAnimator.enabled);
        Assert.Equal("door_close", Sound.effectsSource.clip.name);
        // A Unity object reads as false once it is destroyed, so this passes only if the zone's
        // Parking component is gone.
        Assert.False(Level.dropingPos[0].GetComponentInChildren<Parking>(), "the zone hid itself");
        Assert.True(Game.mainCamera.activeSelf);
        // One further frame moves state 5 to 0 and brings up the second pickup and passenger.
        Tick();
        Assert.Equal(0, Gameplay.taxiState);
        Assert.True(Level.pickingPos[1].activeSelf && Level.civilians[1].activeSelf);
        Assert.False(Level.dropingPos[0].activeSelf);
        Assert.DoesNotContain(Car.characters, c => c.activeSelf);
        Assert.False(Frozen);
    }

    [Fact]
    public void TheLastDropOffCompletesTheLevelAndPaysOnce()
    {
        Start(mode: 1);
        Until(() => Game.uiscript.levelCompletePanel.activeSelf);
        // Mode 1 completes after four stops; the extra two seconds check that the 100 coins are
        // paid only once and that no failure follows.
        Assert.Equal(4, Variables.stopNumber);
        Run(2);
        Assert.Equal(100, Game.coins);
        Assert.False(Game.uiscript.levelFailedPanel.activeSelf);
    }

    [Theory]
    [InlineData(1f, true)]
    [InlineData(0.9f, false)]
    public void CompletingNeedsAWholeSecondLeft(float time, bool completes)
    {
        Start();
        // One second left still completes and pays 100; 0.9 s fails and pays nothing.
        Game.levels[0].time = time;
        Game.LoadVehicle();
        Until(() => Game.uiscript.levelCompletePanel.activeSelf || Game.uiscript.levelFailedPanel.activeSelf);
        Assert.Equal(completes, Game.uiscript.levelCompletePanel.activeSelf);
        Assert.Equal(completes ? 100 : 0, Game.coins);
    }

    [Fact]
    public void RunningOutOfTimeFailsTheLevelOnce()
    {
        // The clock runs out during the last drop-off, which then ends before the reload.
        Start(mode: 1);
        // 55.5 seconds runs out before the fourth stop.
        Game.levels[0].time = 55.5f;
        Game.LoadVehicle();
        Until(() => Game.uiscript.levelFailedPanel.activeSelf);
        Tick();
        Assert.Equal("0", Game.timer.text);
        Assert.True(Variables.stopNumber < 4);
        // The panel is hidden by hand, so a second failure would show it again; builds staying 1
        // after state 7 shows that no reload happened.
        Game.uiscript.levelFailedPanel.SetActive(false);
        Until(() => Gameplay.taxiState == 7, 2.9f);
        Run(0.1f);
        Assert.Equal(1, Example.builds);
        Assert.False(Game.uiscript.levelFailedPanel.activeSelf);
        Assert.False(Game.uiscript.levelCompletePanel.activeSelf);
        Assert.Equal(0, Game.coins);
    }

    [Fact]
    public void FallingFailsTheLevelAndReloadsIt()
    {
        Start(level: 2);
        Until(() => GameConfiguration.gameState == 1);
        // Level 2 drops the car within three units of z 20.
        Assert.Equal(20, Car.transform.position.z, 3f);
        Tick();
        Assert.True(Game.uiscript.levelFailedPanel.activeSelf);
        // The reload, counted by builds reaching 2, comes between 2.9 and 3.05 s after the failed
        // panel shows.
        Assert.InRange(Until(() => Example.builds == 2, 3.1f), 2.9f, 3.05f);
    }

    [Fact]
    public void ResettingTheCarPutsItBackBeforeAPickup()
    {
        Start();
        Tick();
        var car = Car;
        // Puts the car into its after-trip state (frozen, seated, entering character hidden,
        // exiting character switched, door turned 70 degrees, camera cleared), so Reset must undo
        // each of these.
        car.GetComponent<Rigidbody>().isKinematic = true;
        car.passengerSeated = true;
        car.enteringCharacter.SetActive(false);
        var previous = car.exitingCharacter = car.characters[1];
        previous.SetActive(true);
        car.doorAnimator.transform.localEulerAngles = new Vector3(0, 70, 0);
        Game.mainCamera.GetComponent<RCC_Camera>().SetPlayerCar(null);

        car.Reset();
        Assert.False(Frozen || car.passengerSeated || previous.activeSelf);
        Assert.True(car.enteringCharacter.activeSelf);
        Assert.Same(car.characters[0], car.exitingCharacter);
        Assert.Equal(Vector3.zero, car.doorAnimator.transform.localEulerAngles);
        Assert.Same(car.gameObject, Game.mainCamera.GetComponent<RCC_Camera>().playerCar);
    }

    [Fact]
    public void TheDoorClosesOnATimer()
    {
        Start();
        // Engine.Frame is called directly, so elapsed does not advance; one frame runs before the
        // coroutine starts.
        Engine.Frame(Example.Step);
        Car.doorAnimator.enabled = true;
        Car.StartCoroutine(Car.DoorAnimationTime());
        for (int i = 0; i < 330; i++) Engine.Frame(Example.Step);
        // After 330 frames the door is still open and no close sound has played; it closes on
        // frame 331.
        Assert.True(Car.doorAnimator.enabled);
        Assert.Equal("car_selected", Sound.effectsSource.clip.name);
        Engine.Frame(Example.Step);
        Assert.False(Car.doorAnimator.enabled);
        Assert.Equal("door_close", Sound.effectsSource.clip.name);
    }

    [Fact]
    public void TheDoorClipClosesTheDoor()
    {
        Start();
        Tick();
        // Turning the animator on without the coroutine tests the clip alone: at 282 frames the
        // door is still open, and within 3 more frames it closes.
        Car.doorAnimator.enabled = true;
        Run(4.7f);
        Assert.True(Car.doorAnimator.enabled);
        Run(0.05f);
        Assert.False(Car.doorAnimator.enabled);
        Assert.Equal("door_close", Sound.effectsSource.clip.name);
    }

    [Fact]
    public void TheParkingMarkerAnimatesOnceTheCarIsNear()
    {
        Start();
        var marker = Level.parkingMarker[0];
        Tick();
        Assert.False(marker.GetComponent<Animator>().enabled);
        Until(() => marker.GetComponent<Animator>().enabled);
        // The marker animator turns on when the car comes within 11.8 to 12 units of it, and stays
        // on after the car is moved far away.
        Assert.InRange(Vector3.Distance(Car.transform.position, marker.transform.position), 11.8f, 12f);
        Car.transform.position = new Vector3(0, 0, -100);
        Tick();
        Assert.True(marker.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void TheChaseCameraFollowsBehindAndAbove()
    {
        Start();
        var camera = Object.FindObjectOfType<SmoothFollow>().transform;
        Tick();
        // After the first frame the camera is 0.25 high; after three seconds it is 10 units behind
        // the car in z, 5 up and level in x.
        Assert.Equal(0.25f, camera.position.y, 0.001f);
        Run(3);
        var car = Car.transform.position;
        Assert.Equal(car.x, camera.position.x, 0.01f);
        Assert.Equal(car.z - 10, camera.position.z, 0.01f);
        Assert.Equal(5, camera.position.y, 0.01f);
        var toCar = car - camera.position;
        // The normalized camera-to-car vector must match the camera's forward direction, so the
        // camera looks at the car.
        Assert.True(Vector3.Distance(toCar * (1 / toCar.magnitude), camera.rotation * Vector3.forward) < 0.001f);

        Car.transform.rotation = Quaternion.Euler(0, 90, 0);
        // One frame after a 90 degree turn, the camera yaw is only about 4.5 degrees, so it turns
        // gradually.
        Engine.Frame(Example.Step);
        Assert.Equal(4.5f, camera.eulerAngles.y, 0.05f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheTimedActivatorRunsEachEntryUnlessDeactivatedFirst(bool deactivated)
    {
        Start();
        GameObject shown = new GameObject("Shown"), hidden = new GameObject("Hidden"), gone = new GameObject("Gone");
        shown.SetActive(false);
        var timers = new GameObject("Timers");
        // The holder stays inactive until its entries are set, so enabling it afterwards starts
        // with the full list.
        timers.SetActive(false);
        timers.AddComponent<TimedObjectActivator>().entries.entries = new[] {
            new TimedObjectActivator.Entry { target = shown, action = TimedObjectActivator.Action.Activate, delay = 1 },
            new TimedObjectActivator.Entry { target = hidden, action = TimedObjectActivator.Action.Deactivate, delay = 1 },
            new TimedObjectActivator.Entry { target = gone, action = TimedObjectActivator.Action.Destroy, delay = 1 },
            new TimedObjectActivator.Entry { target = hidden, action = TimedObjectActivator.Action.Call, delay = 0 } };
        timers.SetActive(true);
        // Nothing happens in the first 0.9 s; deactivating the holder then stops the pending
        // activate and deactivate, but the destroy entry takes effect in both cases.
        Run(0.9f);
        Assert.False(shown.activeSelf || !hidden.activeSelf || !gone);
        if (deactivated) timers.SetActive(false);
        Run(0.2f);
        Assert.Equal(!deactivated, shown.activeSelf);
        Assert.Equal(deactivated, hidden.activeSelf);
        Assert.False(gone);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheTimedDestructorDestroysItsObject(bool detachChildren)
    {
        Start();
        Game.uiscript.LevelComplete();
        var destructor = Game.uiscript.levelCompletePanel.GetComponentInChildren<TimedObjectDestructor>();
        // m_DetachChildren is private, so it is set through reflection before the timer runs out.
        typeof(TimedObjectDestructor).GetField("m_DetachChildren", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(destructor, detachChildren);
        var child = new GameObject("Spark");
        child.transform.parent = destructor.transform;
        // The destructor survives one second and is gone 0.05 s later; the child survives only
        // when it was detached.
        Run(1);
        Assert.True(destructor);
        Run(0.05f);
        Assert.False(destructor);
        Assert.Equal(detachChildren, (bool)child);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void SoundAndMusicPlayOnlyWhileSwitchedOn(bool sound, bool music)
    {
        (GameSettings.sound, GameSettings.music, GameSettings.volume) = (sound, music, 0.5f);
        try
        {
            Start();
            Assert.Equal(sound, Sound.effectsSource.isPlaying);
            Assert.Equal(music, Sound.musicSource.isPlaying);
            Sound.effectsSource.Stop();
            // PlaySound(5) plays only while sound is on; the 0.5 volume is checked on whichever
            // source is switched on.
            Sound.PlaySound(5);
            Assert.Equal(sound, Sound.effectsSource.isPlaying);
            Assert.Equal(0.5f, (sound ? Sound.effectsSource : Sound.musicSource).volume);
        }
        finally
        {
            (GameSettings.sound, GameSettings.music, GameSettings.volume) = (true, true, 1f);
        }
    }
}
