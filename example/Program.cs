// The start: launches scene 0 and plays it from typed commands, printing what changes on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static Dictionary<string, string> shown = new Dictionary<string, string>();

    public static void Main()
    {
        Host.scene = Scene.Build;
        Host.Launch();
        PrintChanges();

        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                RunCommand(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            PrintChanges();
        }
    }

    static void RunCommand(string[] words)
    {
        if (words.Length == 0)
            return;
        if (words[0] == "wait")
            Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "key")
            Host.PressKey(words[1]);
        else if (words[0] == "set")
        {
            Component target = Target(words[1]);
            FieldInfo field = target.GetType().GetField(words[1].Split('.').Last());
            field.SetValue(target, Parse(words[2], field.FieldType));
        }
        else
        {
            Component target = Target(words[0]);
            MethodInfo method = target.GetType().GetMethods().First(m => m.Name == words[0].Split('.').Last() && m.GetParameters().Length == words.Length - 1);
            method.Invoke(target, method.GetParameters().Select((p, i) => Parse(words[i + 1], p.ParameterType)).ToArray());
        }
    }

    // "Name.member" is a member of a script on the object Name; a plain "member" is GameManager's.
    static Component Target(string path)
    {
        string[] parts = path.Split('.');
        string objectName = parts.Length > 1 ? parts[0] : "GameManager";
        GameObject go = GameObject.Find(objectName);
        if (go == null)
            throw new Exception("no shown object " + objectName);
        Component target = go.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMember(parts.Last()).Length > 0);
        if (target == null)
            throw new Exception(objectName + " has no " + parts.Last());
        return target;
    }

    static object Parse(string word, Type type)
    {
        if (type != typeof(Vector3))
            return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        float[] xyz = word.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(xyz[0], xyz[1], xyz[2]);
    }

    // Objects shown or hidden, texts, and images' fills and pictures; those of a new object only where they differ from a blank one.
    static void PrintChanges()
    {
        Dictionary<string, string> now = new Dictionary<string, string>();
        Dictionary<string, int> sameName = new Dictionary<string, int>();
        foreach (GameObject go in Host.objects)
        {
            sameName[go.name] = sameName.GetValueOrDefault(go.name) + 1;
            string key = go.name + "#" + sameName[go.name];
            Show(now, key, (go.activeSelf ? "+" : "-") + go.name, go.activeSelf);
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                Show(now, key + "text", go.name + ": " + text.text.Replace("\n", ", "), text.text != "");
                Show(now, key + "enabled", (text.enabled ? "+" : "-") + go.name, false);
            }
            Image image = go.GetComponent<Image>();
            if (image != null)
            {
                Show(now, key + "fill", go.name + " " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture), image.fillAmount != 1f);
                Show(now, key + "sprite", go.name + " = " + (image.sprite == null ? "none" : image.sprite.name), image.sprite != null);
            }
        }
        foreach (KeyValuePair<string, string> gone in shown)
            if (!now.ContainsKey(gone.Key) && gone.Value.StartsWith("+"))
                Console.WriteLine("-" + gone.Value.Substring(1));
        shown = now;
    }

    static void Show(Dictionary<string, string> now, string key, string value, bool showIfNew)
    {
        now[key] = value;
        string before;
        if (shown.TryGetValue(key, out before) ? before != value : showIfNew)
            Console.WriteLine(value);
    }
}
