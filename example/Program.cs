// The host's part, as BepInEx and the game do it: reads a lobby file (one player a line,
// `Name SteamID Category=Count ...`), loads the plugin, then takes each line of standard input as
// one frame's keys (KeyCode names), runs the frame and prints what the overlay shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Plugin = UpgradeChecker.UpgradeChecker;

foreach (var line in File.ReadAllLines(args[0]))
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 2) continue;
    SemiFunc.players.Add(new PlayerAvatar { playerName = words[0], steamID = words[1] });
    foreach (var upgrade in words.Skip(2).Select(w => w.Split('=')))
    {
        var field = typeof(StatsManager).GetField("playerUpgrade" + upgrade[0]);
        ((Dictionary<string, int>)field.GetValue(StatsManager.instance))[words[1]] = int.Parse(upgrade[1]);
    }
}

// The game's loaded UI font.
new TMP_FontAsset { name = "Teko-Regular SDF", material = new Material() };
new GameObject("BepInEx_Manager").AddComponent<Plugin>();

string keys;
while ((keys = Console.ReadLine()) != null)
{
    Input.FrameKeys = keys.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<KeyCode>).ToArray();
    StatsManager.instance.Update();
    if (Plugin.canvas != null && Plugin.canvas.enabled)
        Console.WriteLine($"{Plugin.text.rectTransform.anchoredPosition} fontSize {Plugin.text.fontSize} {Plugin.text.color} font {Plugin.text.font?.name}\n{Plugin.text.text}");
    else
        Console.WriteLine("(no overlay shown)");
}
