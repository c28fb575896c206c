// The start: plays the host's part. It builds the scene that splash's fields and
// GameObject.Find need, adds splash, and runs Start and a few Update frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// This holds every object BuildScene made, so the next call can take them out of the scene
    /// first. GameObject.Find returns the first match by name, so objects left over from an earlier
    /// build would answer in place of the new ones.
    /// </summary>
    static readonly List<GameObject> built = new List<GameObject>();

    public static splash BuildScene(bool loginRequired)
    {
        built.ForEach(UnityEngine.Object.Destroy);
        built.Clear();
        // errorText is not a field of splash and is reached only by name through GameObject.Find,
        // so this name must stay as it is.
        GameObject errorText = Add("errorText");
        errorText.AddComponent<Text>();
        splash script = Add("splash").AddComponent<splash>();
        script.ErrorPanel = Add("ErrorPanel").transform;
        script.OfflinePanel = Add("OfflinePanel").transform;
        script.BackgroundImage = AddImage("BackgroundImage");
        script.splashscreen = AddImage("splashscreen");
        script.copyrights = AddImage("copyrights");
        script.guidancescreen = AddImage("guidancescreen");
        script.errorimage = AddImage("errorimage");
        script.Login_Required = loginRequired;
        return script;
    }

    static GameObject Add(string name)
    {
        GameObject gameObject = new GameObject(name);
        built.Add(gameObject);
        return gameObject;
    }

    static Image AddImage(string name)
    {
        GameObject gameObject = Add(name);
        // The CanvasRenderer has to be added before the Image is used, because
        // Image.CrossFadeAlpha fetches it with GetComponent and would get null without it.
        gameObject.AddComponent<CanvasRenderer>();
        return gameObject.AddComponent<Image>();
    }

    // Calls one of the script's engine messages (Start, Update); a coroutine is run through.
    public static void Send(splash script, string message)
    {
        // Only non-public instance methods are found, so a public message method gives null here
        // and Invoke then throws. The null argument list fits messages that take no parameters.
        object result = typeof(splash).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
        if (result is IEnumerator routine)
            script.StartCoroutine(routine);
    }

    static void Main(string[] args)
    {
        splash script = BuildScene(args.Contains("--login"));
        Send(script, "Start");
        for (int frame = 0; frame < 3; frame++)
            Send(script, "Update");
        Console.WriteLine("errorText: " + GameObject.Find("errorText").GetComponent<Text>().text);
        Console.WriteLine("OfflinePanel shown: " + script.OfflinePanel.gameObject.activeSelf);
        Console.WriteLine("ErrorPanel shown: " + script.ErrorPanel.gameObject.activeSelf);
    }
}
