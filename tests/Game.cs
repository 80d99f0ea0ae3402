// Runs the example's scenes the way the example does: typed commands through Host.Run.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    static bool registered;
    static StringWriter output;

    // A fresh run of the scene.
    public static string Start(string scene, int best = 0)
    {
        Reset(best);
        return Run("load " + scene);
    }

    // GameManager as at start-up, no input held, a seeded Random.
    public static void Reset(int best = 0)
    {
        if (!registered) { Scenes.Register(); registered = true; }
        GameManager.stage = 1;
        GameManager.bestRecord = best;
        GameManager.life = 3;
        GameManager.firstPersonMode = false;
        GameManager.releasedCount = 2;
        foreach (int k in GameManager.shotFlags.Keys.ToList()) GameManager.shotFlags[k] = k == 0;
        foreach (int k in GameManager.bombFlags.Keys.ToList()) GameManager.bombFlags[k] = k == 0;
        GameManager.equipedShot = GameManager.equip_shot.Shell;
        GameManager.equipedBomb = GameManager.equip_bomb.Bomb;
        GameManager.BGM_volume = GameManager.SE_volume = 0.2f;
        Engine.quit = false;
        Engine.errors.Clear();
        Input.Reset();
        UnityEngine.Random.InitState(1);
    }

    // A battle that runs, its intro over; quiet leaves the enemy and the cannon out of it.
    public static void Battle(string scene = "Stage01", bool quiet = true)
    {
        Start(scene);
        if (quiet)
        {
            Body("Enemies/Enemy").SetActive(false);
            Named("Cannon").SetActive(false);
        }
        Run("wait 2.5");
    }

    // Runs the commands and gives what they printed; a script's exception fails the test.
    public static string Run(params string[] lines)
    {
        TextWriter before = Console.Out;
        output = new StringWriter();
        Console.SetOut(output);
        try { foreach (string line in lines) Host.Run(line); }
        finally { Console.SetOut(before); }
        Assert.Empty(Engine.errors);
        return output.ToString();
    }

    // The scene object at this path, active or not.
    public static GameObject Named(string path)
    {
        string[] p = path.Split('/');
        Transform t = Engine.Objects.First(o => o.name == p[0] && o.transform.parent == null).transform;
        foreach (string n in p.Skip(1)) t = t.Find(n);
        return t.gameObject;
    }

    // The enemy tank as a target that stands still: its script is off once it has started.
    public static GameObject Target(float x, float z)
    {
        GameObject body = Body("Enemies/Enemy");
        body.GetComponent<Tank>().enabled = false;
        Place(body, x, z);
        return body;
    }

    // Title, the garage's equip call (such as "ChangeEquipedShot 13"), then a quiet battle.
    public static void Equip(int best, string call)
    {
        Start("Title", best);
        Run("call EquipPanel ShowPanel", "call EquipPanel " + call, "call TitleManager StartGame");
        Body("Enemies/Enemy").SetActive(false);
        Named("Cannon").SetActive(false);
        Run("wait 2.5");
    }

    public static GameObject Body(string path) => Named(path).transform.Find("body").gameObject;
    public static string Text(string path) => Named(path).GetComponent<TMP_Text>().text;
    public static int Count(string path) => Named(path).transform.childCount;

    static FieldInfo FieldOf(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return f;
        throw new ArgumentException(name);
    }

    public static object Field(object o, string name) => FieldOf(o, name).GetValue(o);
    public static void SetField(object o, string name, object value) => FieldOf(o, name).SetValue(o, value);

    // Moves the mouse over the floor point (x, z), at the player's barrel height.
    public static string Aim(float x, float z)
    {
        Vector2 p = RectTransformUtility.WorldToScreenPoint(Camera.main, new Vector3(x, 0, z));
        return Run(FormattableString.Invariant($"mouse {p.x} {p.y}"));
    }

    // Puts a scene object's body at a point of the floor.
    public static void Place(GameObject body, float x, float z) => body.transform.position = new Vector3(x, 0, z);
}
