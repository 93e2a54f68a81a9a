// The host's part, which Unity does in a real build: it builds the scenes MainMenu, Loading and
// Gameplay, runs frames, and passes the player's taps, typed one a line, to the game's scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Fill takes each array field's length from this table by the field's name; an array field
    /// missing from it makes the lookup throw.
    /// </summary>
    static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
    {
        ["Panels"] = 5, ["CarSelectionCameraPos"] = 7, ["CarSelectionBtn"] = 2, ["ShopBtn"] = 4, ["ShopPanels"] = 4, ["graphicsBtn"] = 3,
        ["LevelUnlockImage"] = 20, ["Levels"] = 20, ["Cars"] = 7, ["CarPosition"] = 20, ["InstructionsPanel"] = 4, ["ControlsBtn"] = 3,
    };
    /// <summary>
    /// Prefixes that Make checks with StartsWith on the bare GameObjects it creates:
    /// "LevelUnlockImage[" covers all twenty images and "Panels[0]" only the first panel, while
    /// every other bare GameObject starts inactive.
    /// </summary>
    static readonly string[] ActiveAtStart = { "Panels[0]", "LevelUnlockImage[", "GearObject" };
    /// <summary>
    /// Fill spreads the elements of these arrays along x, ten units apart, so CarPosition[2] sits
    /// at (30, 0, 0) and no spot is at the origin.
    /// </summary>
    static readonly string[] Spots = { "CarSelectionCameraPos", "CarPosition" };
    static readonly string[] Keys = { "level", "UnlockLevel", "currentCurrency", "Car", "Car_1", "Car_2", "Car_3", "Car_4", "Car_5", "Car_6", "ADSUNLOCK" };
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static void Main()
    {
        Start();
        // Reads one command a line until input ends; Do prints failures instead of throwing, so
        // one bad line does not stop the host.
        for (string line; (line = Console.ReadLine()) != null;) Do(line);
    }

    /// <summary>Loads "MainMenu" and runs its first frame.</summary>
    public static void Start()
    {
        // Builders must be registered before LoadScene, since Host.Load throws for an unknown
        // name; each one runs at the start of the frame after its scene is loaded.
        Host.Scenes["MainMenu"] = () => Fill(new GameObject("MenuHandler").AddComponent<MenuHandler>());
        Host.Scenes["Loading"] = () => new GameObject("LoadingHandler").AddComponent<LoadingHandler>();
        Host.Scenes["Gameplay"] = BuildGameplay;
        // The stub's Screen size is zero until this call; the viewport corners set in
        // BuildGameplay are pixel positions on this 1000 by 1000 screen.
        Screen.SetResolution(1000, 1000, false);
        SceneManager.LoadScene("MainMenu");
        // LoadScene only queues MainMenu; this zero-second frame builds it and runs every Awake
        // and Start without moving the clock.
        Host.Frame(0);
    }

    static void BuildGameplay()
    {
        // Fill leaves value-type fields alone, so the 120-second timer is set here afterwards.
        Fill(new GameObject("UIScriptHandler").AddComponent<UIScriptHandler>()).TimeCounter = 120;
        var cars = new GameObject[7];
        CarHandlerScript first = null;
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i] = new GameObject($"Cars[{i}]");
            // Cars start inactive, so frames reach only the car the game activates; that car's
            // controller Awake then makes it RCC_SceneManager's active vehicle.
            cars[i].SetActive(false);
            cars[i].AddComponent<RCC_CarControllerV3>();
            var car = cars[i].AddComponent<CarHandlerScript>();
            // The first car gets new objects; the other six copy all of its public fields, so
            // every car shares one set of objects that tests find by a single name.
            if (first == null) first = Fill(car);
            else foreach (var f in Fields(car)) f.SetValue(car, f.GetValue(first));
        }
        var gameplay = new GameObject("GameplayScript").AddComponent<GameplayScript>();
        // Set before Fill so that Fill finds the field filled and does not make seven bare
        // GameObjects of its own.
        gameplay.Cars = cars;
        Fill(gameplay);
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var viewport = new GameObject("UIViewport");
        viewport.AddComponent<Camera>();
        var v = viewport.AddComponent<UIViewport>();
        v.topLeft = At("topLeft", 100, 500);
        v.bottomRight = At("bottomRight", 300, 200);
    }

    static Transform At(string name, float x, float y)
    {
        var t = new GameObject(name).transform;
        t.position = new Vector3(x, y, 0);
        return t;
    }

    static FieldInfo[] Fields(object script) => script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

    /// <summary>
    /// Fills each empty public field that holds objects or plain components (a behaviour is the
    /// scene's to wire) with new objects named after the field.
    /// </summary>
    static T Fill<T>(T script)
    {
        foreach (var f in Fields(script).Where(f => f.GetValue(script) == null))
        {
            var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Only GameObject and plain component types are made; MonoBehaviour fields stay null
            // for the scene's scripts to wire, and Transform counts as a plain component.
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || typeof(MonoBehaviour).IsAssignableFrom(type))) continue;
            if (!f.FieldType.IsArray)
            {
                f.SetValue(script, Make(f.Name, type));
                continue;
            }
            var array = Array.CreateInstance(type, Sizes[f.Name]);
            for (int i = 0; i < array.Length; i++)
            {
                var o = Make($"{f.Name}[{i}]", type);
                // A spot may be a component or a bare GameObject, so its transform is reached
                // either way; CarSelectionCameraPos[6] lands at (70, 0, 0).
                if (Spots.Contains(f.Name)) ((o as Component)?.gameObject ?? (GameObject)o).transform.position = new Vector3(10 * (i + 1), 0, 0);
                array.SetValue(o, i);
            }
            f.SetValue(script, array);
        }
        return script;
    }

    static object Make(string name, Type type)
    {
        var o = new GameObject(name);
        // A Transform field gets the new object's own transform, which the GameObject constructor
        // already added.
        if (type == typeof(Transform)) return o.transform;
        if (type != typeof(GameObject)) return o.AddComponent(type);
        o.SetActive(ActiveAtStart.Any(name.StartsWith));
        return o;
    }

    /// <summary>Runs one command; what goes wrong is printed as one "error:" line, and the host goes on.</summary>
    public static void Do(string line)
    {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0) return;
        string value = words.Length > 1 ? words[1] : null;
        try
        {
            if (words[0] == "wait")
            {
                // Runs 0.1-second frames, the seconds times ten rounded half to even: "wait 1.9"
                // runs 19 frames, "wait 0.25" only 2.
                for (int n = (int)Math.Round(float.Parse(value, CultureInfo.InvariantCulture) * 10); n > 0; n--) Host.Frame(0.1f);
                return;
            }
            if (words[0] == "show")
            {
                Show();
                return;
            }
            var name = words[0].Split('.');
            // Needs exactly one dot, then takes the first component of that exact type name on any
            // active object in creation order, so an inactive car is never the target.
            var target = name.Length != 2 ? null : Host.Objects.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == name[0]);
            if (target == null)
            {
                Console.WriteLine($"error: no active object has a {name[0]}; try show");
                return;
            }
            var type = target.GetType();
            // A method is tried before a field or property of that name; every parameter is
            // converted from the one typed value, and a method without parameters ignores it.
            if (type.GetMethod(name[1], Members) is MethodInfo m) m.Invoke(target, m.GetParameters().Select(p => Value(p.ParameterType, value)).ToArray());
            else if (type.GetField(name[1], Members) is FieldInfo f) f.SetValue(target, Value(f.FieldType, value));
            else if (type.GetProperty(name[1], Members) is PropertyInfo p) p.SetValue(target, Value(p.PropertyType, value));
            else Console.WriteLine($"error: {name[0]} has no member {name[1]}");
        }
        catch (Exception e)
        {
            // Invoke wraps a script's own exception, so the inner one's message is the one
            // printed.
            Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
        }
    }

    /// <summary>The typed value as the parameter's type; a Collider or Collision comes from a new object with that tag.</summary>
    static object Value(Type type, string value)
    {
        if (value == null) throw new ArgumentException("a value is missing");
        if (type != typeof(Collider) && type != typeof(Collision)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        // An inactive source object named and tagged with the typed text: "OnCollisionEnter Wall"
        // passes a Collision whose gameObject.tag is "Wall".
        var source = new GameObject(value) { tag = value };
        source.SetActive(false);
        return type == typeof(Collider) ? source.AddComponent<Collider>() : new Collision { gameObject = source };
    }

    static void Show()
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, timeScale {Time.timeScale}, volume {AudioListener.volume}, quality {QualitySettings.GetQualityLevel()}, controls {RCC_Settings.Instance.mobileController}");
        foreach (var key in Keys.Where(PlayerPrefs.HasKey)) Console.WriteLine($"saved {key} = {PlayerPrefs.GetInt(key)}");
        foreach (var o in Host.Objects.Where(o => o.activeSelf))
        {
            var s = o.name;
            if (o.GetComponent<Text>() is Text text) s += $" \"{text.text}\"";
            if (o.GetComponent<Button>() is Button button && !button.interactable) s += " (off)";
            if (o.GetComponent<Slider>() is Slider slider) s += " slider " + slider.value;
            if (o.GetComponent<AudioSource>() is AudioSource audio) s += " volume " + audio.volume;
            if (o.GetComponent<Camera>() is Camera camera) s += $" rect {camera.rect} size {camera.orthographicSize}";
            if (o.transform.position != default) s += " at " + o.transform.position;
            Console.WriteLine(s);
        }
    }
}
