// The host: does for the game's scripts what the Unity player would. It loads SC_MainMenu, runs
// frames at a fixed step and turns the player's commands into mouse and button input.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        Console.WriteLine("MireNex: main menu. Commands: click NAME, press NAME, wait SECONDS (README.md lists the names).");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            host.Execute(line);
        }
    }
}

public class Host
{
    public const float FrameTime = 1f / 60f;

    // CameraController turns 100 * 0.02 degrees per unit of mouse axis at its default sensitivity.
    private const float DegreesPerMouseUnit = 2f;

    public Host()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("SC_MainMenu");
        Engine.Step(FrameTime);
    }

    /// <summary>
    /// Runs one command: `click NAME`, `press NAME` or `wait SECONDS`. Click and press are
    /// followed by one second of game time.
    /// </summary>
    public void Execute(string command)
    {
        string[] parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        Console.WriteLine("> " + command.Trim());
        if (parts[0] == "wait" && parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Wait(seconds);
            return;
        }
        if (parts[0] == "click" && parts.Length == 2) Click(parts[1]);
        else if (parts[0] == "press" && parts.Length == 2) Press(parts[1]);
        else
        {
            Console.WriteLine("Commands: click NAME, press NAME, wait SECONDS.");
            return;
        }
        Wait(1f);
    }

    public void Wait(float seconds)
    {
        int frames = (int)Math.Round(seconds / FrameTime);
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    /// <summary>
    /// Points at the object, or at what lies in a slot, the way a player would: with the cursor
    /// locked the mouse turns the camera onto it, with the cursor free the pointer goes over it.
    /// Then the left button is pressed.
    /// </summary>
    public void Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target != null && target.GetComponent<Collider>() == null && target.transform.childCount > 0)
        {
            target = target.transform.GetChild(0).gameObject;
        }
        Camera camera = Camera.main;
        if (target == null || camera == null)
        {
            Console.WriteLine($"There is no {name} to click.");
            return;
        }
        Vector3 point = target.transform.position;
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            Vector3 direction = (point - camera.transform.position).normalized;
            float yaw = (float)Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            float pitch = (float)Math.Asin(-direction.y) * Mathf.Rad2Deg;
            Vector3 current = camera.transform.eulerAngles;
            Input.SetAxisRaw("Mouse X", DeltaAngle(current.y, yaw) / DegreesPerMouseUnit);
            Input.SetAxisRaw("Mouse Y", -DeltaAngle(current.x, pitch) / DegreesPerMouseUnit);
        }
        else
        {
            Input.mousePosition = camera.WorldToScreenPoint(point);
        }
        Engine.Step(FrameTime);
        Input.PressMouseButton(0);
        Engine.Step(FrameTime);
    }

    private static float DeltaAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f) delta -= 360f;
        if (delta < -180f) delta += 360f;
        return delta;
    }

    public void Press(string name)
    {
        GameObject go = GameObject.Find(name);
        PanelButton button = go != null ? go.GetComponent<PanelButton>() : null;
        if (button == null)
        {
            Console.WriteLine($"No button {name} is showing.");
            return;
        }
        button.onPress();
    }
}
