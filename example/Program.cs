using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the scene from typed lines: key words held together, then an optional number of frames.
/// Prints one status line per line; Debug output goes to standard error.
/// </summary>
public static class Program
{
    static readonly Dictionary<string, (string, float)> Keys = new Dictionary<string, (string, float)>
    {
        ["left"] = ("Horizontal", -1), ["right"] = ("Horizontal", 1), ["down"] = ("Vertical", -1),
        ["jump"] = ("Jump", 1), ["fire"] = ("Fire1", 1), ["dash"] = ("Dash", 1), ["q"] = ("Q", 1),
    };

    public static void Main()
    {
        Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string unknown = Play(line);
            Console.WriteLine(unknown == null ? Status() : "unknown word: " + unknown + " (line skipped)");
        }
    }

    /// <summary>
    /// Holds the line's keys for its number of frames; returns the first unknown word, and plays
    /// nothing, if there is one.
    /// </summary>
    public static string Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string unknown = words.FirstOrDefault(w => !Keys.ContainsKey(w) && !(int.TryParse(w, out int n) && n >= 0));
        if (unknown != null) { return unknown; }
        Input.Hold(words.Where(Keys.ContainsKey).Select(w => Keys[w]).ToArray());
        int frames = words.Where(w => !Keys.ContainsKey(w)).Select(int.Parse).DefaultIfEmpty(1).Last();
        for (int i = 0; i < frames; i++) { Engine.Step(); }
        return null;
    }

    static string Status()
    {
        GameObject player = GameObject.Find("Player");
        string enemies = string.Join(" ", GameObject.FindGameObjectsWithTag("Enemy")
            .Select(e => "enemy " + (Vector2)e.transform.position + " hp " + Scene.Get(e.GetComponent<EnemyScript>(), "EnemyHealth")));
        return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "t {0:F2} player {1} v {2} {3} hp {4} coins {5} camera {6} timeScale {7} {8}",
            Time.time, (Vector2)player.transform.position, player.GetComponent<Rigidbody2D>().linearVelocity,
            player.GetComponent<PlayerMovement>().currentState, GameObject.Find("Health Bar").GetComponent<UnityEngine.UI.Slider>().value,
            UnityEngine.Object.FindAnyObjectByType<GameManager>().coinAmmount, (Vector2)GameObject.Find("Main Camera").transform.position,
            Time.timeScale, enemies);
    }
}
