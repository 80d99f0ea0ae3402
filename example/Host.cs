// The start: does the engine's part for the scripts. It loads the scene Title, then runs one typed
// command a line until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try { Run(line); }
            catch (Exception e) { Console.WriteLine($"can't run \"{line}\": {e.Message}"); }
        }
    }

    public static void Start()
    {
        Scenes.Register();
        Run("load Title");
    }

    static GameObject Named(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "wait": Engine.Run(F(1)); break;
            case "key":
                var k = Enum.Parse<KeyCode>(w[1]);
                Input.Set(k, true); Engine.Frame();
                Input.Set(k, false); Engine.Frame();
                break;
            case "axis": Input.SetAxis(w[1], F(2)); break;
            case "mouse": Input.mousePosition = new Vector3(F(1), F(2), 0); Engine.Frame(); break;
            case "press": Input.Set(0, true); Engine.Frame(); break;
            case "release": Input.Set(0, false); Engine.Frame(); break;
            case "click": Run("press"); Run("release"); break;
            case "call": Call(w[1], w[2], w.Length > 3 ? w[3] : null); break;
            case "load": Time.timeScale = 1f; Engine.Load(w[1]); break;
            case "type":
                TMP_InputValidator v = w[1] == "phone" ? new TMP_PhoneNumberValidator() : new TMP_DigitValidator();
                string text = "";
                int pos = 0;
                foreach (char ch in w.Length > 2 ? w[2] : "") v.Validate(ref text, ref pos, ch);
                Console.WriteLine(text);
                break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    // What a UI button's click does: a public method of a component on the named object, then a frame.
    static void Call(string obj, string method, string arg)
    {
        GameObject go = Named(obj);
        var found = go?.GetComponents<Component>()
            .Select(c => (c, m: c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance)))
            .FirstOrDefault(p => p.m != null && p.m.GetParameters().Length == (arg == null ? 0 : 1));
        if (found?.m == null) { Console.WriteLine($"no method {method} on {obj}"); return; }
        object[] args = null;
        if (arg != null)
        {
            Type t = found.Value.m.GetParameters()[0].ParameterType;
            args = new[] { t == typeof(int) ? int.Parse(arg) : t == typeof(float) ? float.Parse(arg, CultureInfo.InvariantCulture) : (object)Named(arg) };
        }
        try { found.Value.m.Invoke(found.Value.c, BindingFlags.DoNotWrapExceptions, null, args, null); }
        catch (Exception e) { Engine.Fail(e); }
        Engine.Frame();
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static void Show()
    {
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy).ToList())
        {
            string line = Path(o.transform) + " " + o.transform.position;
            TMP_Text t = o.GetComponent<TMP_Text>();
            if (t != null) line += " \"" + t.text.Replace("\n", "\\n") + "\"";
            if (t != null && !t.enabled || o.GetComponent<Button>() is Button b && !b.interactable
                || o.GetComponent<ParticleSystem>() is ParticleSystem p && !p.isPlaying)
                line += " off";
            Console.WriteLine(line);
        }
    }
}
