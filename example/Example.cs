// Plays Unity's part for one level, as the scene, the menus' start button, the door
// clip's event and the player at the wheel would. No game rule lives here: src/ computes them.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Object = UnityEngine.Object;

/// <summary>
/// Stands in for Unity's scene and player. Start builds the scene and loads the vehicle. Each Tick
/// acts as the driver and the door clip's event, then runs one engine frame. Main prints what Show
/// reports whenever it changes.
/// </summary>
public static class Example
{
    public const string SceneName = "City";
    /// <summary>
    /// Fixed frame length of 1/60 s. It is the engine's deltaTime and the base for the driving
    /// speed, the door timer and the printed clock.
    /// </summary>
    public const float Step = 1f / 60;
    // How many times the scene has been built since Start: above 1 it was reloaded.
    public static int builds;
    /// <summary>
    /// Kept from the last Build so Show can read the parking gauge. It starts disabled, so Show
    /// prints hidden until something enables it.
    /// </summary>
    static Image gauge;
    static float doorTime;

    // The menus set the choices, then the start button loads the vehicle.
    public static void Start(int level, int vehicle, int mode)
    {
        // These must be set before the scene is built, because Build reads levelSelected at its
        // end to pick gameplay.characters. A level outside 0 to 2 makes that index throw.
        GameConfiguration.levelSelected = level;
        GameConfiguration.vehicleSelected = vehicle;
        GameConfiguration.gameMode = mode;
        builds = 0;
        doorTime = 0;
        // Builds the scene at once, so the Gameplay found next exists. No script has had Awake or
        // Start yet, though: those come only from the first Engine.Frame.
        SceneManager.Open(SceneName, Build);
        Object.FindObjectOfType<Gameplay>().LoadVehicle();
    }

    // One frame: the driver, the door clip, then the engine's loop.
    public static void Tick()
    {
        // The car is moved before the engine frame, so that frame's trigger checks already see its
        // new position.
        Drive();
        DoorClip();
        Engine.Frame(Step);
    }

    // Unless the car is frozen, it turns toward the active parking zone and drives to its centre.
    public static void Drive()
    {
        var car = Object.FindObjectOfType<Car>();
        var zone = Object.FindObjectOfType<Parking>();
        // FindObjectOfType skips inactive objects, so the car waits until a stop holding a Parking
        // zone is activated. A kinematic Rigidbody means the car is frozen.
        if (!car || !zone || car.GetComponent<Rigidbody>().isKinematic) return;
        car.transform.LookAt(zone.transform);
        // The speed is 10 units a second, or 1/6 unit a frame. A zone 40 units ahead is reached
        // after 240 frames (4 s), and MoveTowards then holds the car exactly on its centre.
        car.transform.position = Vector3.MoveTowards(car.transform.position, zone.transform.position, 10 * Step);
    }

    // The door clip's animation event: 4.71 s after the door's Animator is enabled, if it still is.
    public static void DoorClip()
    {
        var car = Object.FindObjectOfType<Car>();
        // Any frame with the Animator missing or disabled restarts the count, so the event needs
        // 4.71 s without a break. At 1/60 s a step, that is the 283rd frame. The reset after
        // firing makes the event repeat while the Animator stays enabled.
        if (!car || !car.doorAnimator || !car.doorAnimator.enabled) { doorTime = 0; return; }
        doorTime += Step;
        if (doorTime >= 4.71f)
        {
            doorTime = 0;
            // Reaches each script on the DoorAnimator object that has a method of this name; other
            // scripts are skipped.
            car.doorAnimator.gameObject.SendMessage("PlayDoorCloseSound_");
        }
    }

    /// <summary>
    /// Places the object at its parent's world position plus an offset along the world x and z
    /// axes, ignoring the parent's rotation, then parents it keeping that position. A stop at z 40
    /// gets its Zone at (0, 0, 40).
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float z = 0, bool active = true, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = (parent ? parent.transform.position : Vector3.zero) + new Vector3(x, 0, z);
        if (parent) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    static AudioClip[] Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

    // The scene: what the scripts look up or are handed. Three levels share one straight road.
    public static void Build()
    {
        // Counts every build, including the rebuild the scene manager runs after a LoadScene. Main
        // stops once this passes 1.
        builds++;
        var gameplay = Make("Gameplay", null).AddComponent<Gameplay>();
        var sound = Make("SoundManager", null).AddComponent<SoundManager>();
        sound.effectsSource = sound.gameObject.AddComponent<AudioSource>();
        sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
        // The order matters, because SoundManager picks effects by index: door_open must stay at 5
        // and door_close at 6.
        sound.sounds = Clips("sound0", "sound1", "sound2", "sound3", "sound4", "door_open", "door_close");
        sound.music = Clips("menu", "city");
        sound.carSelectedSound = Clips("car_selected")[0];

        var ui = gameplay.uiscript = Make("UI", null).AddComponent<UIScript>();
        ui.levelCoins = 100;
        // Both panels start inactive. Show reports whichever becomes active, and Main then runs
        // about five more seconds.
        ui.levelCompletePanel = Make("LevelComplete", ui.gameObject, active: false);
        Make("Confetti", ui.levelCompletePanel).AddComponent<TimedObjectDestructor>();
        ui.levelFailedPanel = Make("LevelFailed", ui.gameObject, active: false);
        ui.levelFailedPanel.AddComponent<TimedObjectActivator>().entries.entries = new[] {
            new TimedObjectActivator.Entry { action = TimedObjectActivator.Action.ReloadLevel, delay = 3 } };

        gameplay.RCCCanvas = Make("RCCCanvas", null);
        var gaugeObject = Make("ParkingGauge", gameplay.RCCCanvas);
        gauge = gaugeObject.AddComponent<Image>();
        gauge.enabled = false;
        gameplay.timer = Make("Timer", gameplay.RCCCanvas).AddComponent<Text>();
        gameplay.mainCamera = Make("MainCamera", null, tag: "MainCamera");
        gameplay.mainCamera.AddComponent<RCC_Camera>();
        gameplay.parkingBarriers = Make("ParkingBarriers", null, active: false);
        var chase = Make("ChaseCamera", null).AddComponent<SmoothFollow>();
        chase.rotationDamping = 3;
        chase.heightDamping = 3;

        // The same two names serve as each car's characters and as the pickups' civilians, which
        // index names by passenger. So a level can have at most two passengers.
        string[] names = { "Anna", "Ben" };
        gameplay.vehicles = new Gameplay.Vehicle[2];
        for (int v = 0; v < 2; v++)
        {
            var car = Make("Vehicle " + v, null, active: false, tag: "Vehicle");
            var script = car.AddComponent<Car>();
            car.AddComponent<Rigidbody>();
            // A solid box, not a trigger, so the stops' 6 by 6 trigger zones and the InAir edge
            // can detect it.
            car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
            var door = Make("DoorAnimator", car, -1, 0.5f, tag: "DoorAnimator");
            door.AddComponent<Animator>();
            door.AddComponent<PlayDoorCloseSound>();
            Make("Door", car, -1, 0, tag: "Door");
            // Points 3 units ahead of and behind the car and 2 to its right and left. They lie
            // along the world axes because the car is built unrotated, and they then turn with the
            // car.
            script.pointsToLocateDoor = new[] { ("Front", 0, 3), ("Back", 0, -3), ("Right", 2, 0), ("Left", -2, 0) }
                .Select(p => new Points { point = Make(p.Item1, car, p.Item2, p.Item3).transform }).ToArray();
            script.characters = names.Select(n => Make(n, car, active: false)).ToArray();
            gameplay.vehicles[v] = new Gameplay.Vehicle { vehiclePrefab = car };
        }

        // Passengers, time, and whether the road falls away before the first pickup.
        (int passengers, float time, bool fall)[] specs = { (2, 120f, false), (2, 20f, false), (1, 60f, true) };
        gameplay.levels = new Level[specs.Length];
        for (int l = 0; l < specs.Length; l++)
        {
            var root = Make("Level " + l, null, active: false);
            // Stops alternate between pickup and drop-off. Two passengers give four stops at z 40,
            // 80, 120 and 160, named Pickup 0, Dropoff 0, Pickup 1 and Dropoff 1.
            int passengers = specs[l].passengers, stops = passengers * 2;
            var level = gameplay.levels[l] = new Level {
                levelObject = root, startingPos = Make("Start", root), time = specs[l].time, isUnlocked = l == 0,
                cameras = new GameObject[stops], parkingMarker = new GameObject[stops],
                pickingPos = new GameObject[passengers], dropingPos = new GameObject[passengers], civilians = new GameObject[passengers] };
            for (int s = 0; s < stops; s++)
            {
                float z = 40 * (s + 1);
                // Stops start inactive, so neither Drive nor the engine's trigger checks see their
                // zone until the stop is activated.
                var stop = Make((s % 2 == 0 ? "Pickup " : "Dropoff ") + s / 2, root, 0, z, active: false);
                var zone = Make("Zone", stop);
                var box = zone.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(6, 4, 6);
                var parking = zone.AddComponent<Parking>();
                parking.RCCCanvas = gameplay.RCCCanvas;
                parking.parkingFillerGameObject = gaugeObject;
                level.cameras[s] = Make("StopCamera " + s, root, -8, z, active: false);
                level.parkingMarker[s] = Make("Marker " + s, root, 0, z, active: false);
                level.parkingMarker[s].AddComponent<Animator>();
                level.parkingMarker[s].AddComponent<ParkingAnimationController>();
                if (s % 2 == 1)
                {
                    level.dropingPos[s / 2] = stop;
                    continue;
                }
                level.pickingPos[s / 2] = stop;
                // Stands on the side where the car's Left point is once it stops in the zone.
                var passenger = level.civilians[s / 2] = Make(names[s / 2], stop, -6, 0);
                // Disabled, so the engine sends this script no Start or Update until it is
                // enabled.
                passenger.AddComponent<Passenger>().enabled = false;
                passenger.AddComponent<Animation>();
            }
            if (specs[l].fall)
            {
                // A trigger across the road at z 20, halfway to the first pickup at z 40, 20 wide
                // and 10 high.
                var edge = Make("InAir", root, 0, 20);
                var box = edge.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(20, 10, 1);
                edge.AddComponent<InAir>();
            }
        }
        gameplay.characters = gameplay.levels[GameConfiguration.levelSelected].civilians;
    }

    /// <summary>
    /// Returns the observable state as key=value strings in a fixed order. Main compares them by
    /// position and takes the last one, panel, as its end signal, so new entries belong before it.
    /// </summary>
    static string[] Show()
    {
        var gameplay = Object.FindObjectOfType<Gameplay>();
        var car = Object.FindObjectOfType<Car>();
        var sound = Object.FindObjectOfType<SoundManager>();
        var passenger = Object.FindObjectOfType<Passenger>();
        // The first of the two clip names the passenger's Animation is playing, or null when there
        // is no active passenger or neither clip plays.
        var walk = passenger ? new[] { "Walk", "car_enter_wo_door_open" }.FirstOrDefault(passenger.GetComponent<Animation>().IsPlaying) : null;
        return new[] {
            "state=" + Gameplay.taxiState, "stop=" + Variables.stopNumber, "passenger=" + Variables.passengerNumber,
            "timer=" + (gameplay.timer.enabled && gameplay.timer.gameObject.activeSelf ? gameplay.timer.text : "hidden"),
            "gauge=" + (gauge.enabled ? gauge.fillAmount.ToString("0.0") : "hidden"),
            "frozen=" + car.GetComponent<Rigidbody>().isKinematic,
            "camera=" + (car.mainCamera.activeSelf ? "main" : "stop"),
            "walk=" + (walk ?? "none"),
            "door=" + car.doorAnimator.enabled,
            "sound=" + (sound.effectsSource.clip ? sound.effectsSource.clip.name : "none"),
            "music=" + (sound.musicSource.isPlaying ? sound.musicSource.clip.name : "off"),
            "exiting=" + car.exitingCharacter.activeSelf,
            "coins=" + gameplay.coins,
            "panel=" + (gameplay.uiscript.levelCompletePanel.activeSelf ? "complete" : gameplay.uiscript.levelFailedPanel.activeSelf ? "failed" : "none") };
    }

    // dotnet run --project example -- LEVEL VEHICLE MODE (mode 1 is timed)
    static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        int Arg(int i) => args.Length > i ? int.Parse(args[i]) : 0;
        Start(Arg(0), Arg(1), Arg(2));
        string[] shown = null;
        int panelFrame = -1;
        // Runs at most 36000 frames (600 s) and stops about 300 frames (5 s) after a panel first
        // shows.
        for (int frame = 1; frame < 600 * 60 && (panelFrame < 0 || frame < panelFrame + 5 * 60); frame++)
        {
            Tick();
            string t = "t=" + (frame * Step).ToString("0.00");
            // Checked before Show, so the frame that rebuilds the scene prints only the reload and
            // ends the run.
            if (builds > 1)
            {
                Console.WriteLine(t + " scene reloaded");
                return;
            }
            var now = Show();
            // On the first frame every entry is printed; after that, only entries whose text
            // differs from the last frame's.
            var changed = now.Where((pair, i) => shown == null || pair != shown[i]).ToArray();
            if (changed.Length > 0) Console.WriteLine(t + " " + string.Join(" ", changed));
            shown = now;
            if (panelFrame < 0 && !now.Last().EndsWith("none")) panelFrame = frame;
        }
    }
}
