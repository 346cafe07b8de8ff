/*
 * Shows an on-screen table of each player's upgrade counts in a BepInEx plugin for a Unity game.
 * At load the plugin binds its settings, keeps the logger in a static field and applies the
 * Harmony patches in this assembly, which hooks a postfix onto StatsManager.Update. That postfix
 * reads hotkeys and builds one text block from the StatsManager per-player dictionaries. It
 * creates the overlay once, on its first full pass, and pushes the text into the overlay while it
 * is visible. The static canvas and text fields are shared between the plugin class and the patch,
 * so UpdateUI must not run before CreateUI has filled them. FontUtil supplies an optional font and
 * caches the first match it finds.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UpgradeChecker;
using HarmonyLib;
using UnityEngine;
using BepInEx.Logging;
using UnityEngine.UI;
using Input = UnityEngine.Input;
using TMPro;

namespace UpgradeChecker
{
    /// <summary>
    /// The same identifier names the Harmony instance below, so this plugin's patches sit under one
    /// id.
    /// </summary>
    [BepInPlugin("zalleno.UpgradeChecker", "UpgradeChecker", "1.0.2")]
    public class UpgradeChecker : BaseUnityPlugin
    {
        /// <summary>
        /// Display modes for the overlay. Total sums all twelve categories, and each other member
        /// selects one StatsManager dictionary in the patch. The arrow hotkeys step through them in
        /// underlying-value order, so inserting a member changes that order and the wrap-around
        /// point.
        /// </summary>
        public enum Upgrades
        {
            Total = 0,
            Health = 1,
            Stamina = 2,
            ExtraJump = 3,
            TumbleLaunch = 4,
            TumbleClimb = 5,
            DeathHeadBattery = 6,
            MapPlayerCount = 7,
            Speed = 8,
            Strength = 9,
            Range = 10,
            CrouchRest = 11,
            TumbleWings = 12
        }

        /// <summary>
        /// Set in Awake from the plugin's Logger. CreateUI and UpdateUI log through it when
        /// DebugLog is on, so both rely on Awake having run first.
        /// </summary>
        internal static ManualLogSource mls;
        public static ConfigEntry<Upgrades> Type;
        /// <summary>
        /// UpdateUI reads these on every call rather than caching them, so a changed entry takes
        /// effect on the next refresh; the offsets are in canvas reference units.
        /// </summary>
        public static ConfigEntry<float> UIText_Offset_X, UIText_Offset_Y, UIText_FontSize;
        public static ConfigEntry<Color> UIText_Color;
        public static ConfigEntry<bool> DebugLog;
        /// <summary>
        /// Stays null until the patch's first full pass calls CreateUI. The patch checks it before
        /// toggling or updating, and its enabled flag doubles as the show/hide state.
        /// </summary>
        public static Canvas canvas;
        public static TextMeshProUGUI text;
        private readonly Harmony harmony = new Harmony("zalleno.UpgradeChecker");

        /// <summary>
        /// Builds the overlay once: a screen-space canvas kept across scene loads, with a single
        /// text child pinned to the top-left corner. It fills the static canvas and text fields
        /// that UpdateUI writes to, but leaves the text's content, size and configured offset to
        /// UpdateUI.
        /// </summary>
        public static void CreateUI()
        {
            GameObject canvasGO = new GameObject("UpgradeCheckerCanvas");
            canvas = canvasGO.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.worldCamera = null;
            canvas.sortingOrder = 999;
            canvas.scaleFactor = 1f;

            CanvasScaler scaler = canvasGO.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            // Scaling against a 1920x1080 reference with matchWidthOrHeight 1 follows screen
            // height only, so 1080 reference units span the full screen height at any aspect
            // ratio.
            scaler.matchWidthOrHeight = 1f;

            canvasGO.AddComponent<GraphicRaycaster>();
            // Without this, a scene load would destroy the canvas while createdUI stays true. The
            // patch's null checks would then skip the overlay for good, because CreateUI never
            // runs again.
            UnityEngine.Object.DontDestroyOnLoad(canvasGO);

            GameObject textGO = new GameObject("UpgradeCheckerText");
            textGO.transform.SetParent(canvasGO.transform);
            text = textGO.AddComponent<TextMeshProUGUI>();

            // If no matching font is loaded yet, the text keeps TextMeshPro's default font, and
            // the lookup is not retried for this text object.
            TMP_FontAsset font = FontUtil.GetTekoFont();
            if (font != null) {
                text.font = font;
                text.fontMaterial = FontUtil.GetTekoMaterial();
            }
            // Overflow lets lines wider than the 300-unit box spill past it instead of wrapping.
            text.overflowMode = TextOverflowModes.Overflow;
            // The top-left anchor and pivot put the 300x1080 box's top-left corner at the screen's
            // top-left. Bottom-left alignment settles the lines at the box's lower edge, which
            // with the height-matched scaler is the bottom of the screen. The configured offsets
            // shift the box from there.
            text.alignment = TextAlignmentOptions.BottomLeft;
            text.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
            text.rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
            text.rectTransform.pivot = new Vector2(0.0f, 1.0f);
            text.rectTransform.anchoredPosition = Vector2.zero;
            text.rectTransform.sizeDelta = new Vector2(300.0f, 1080.0f);

            if (DebugLog.Value) mls.LogInfo("CreateUI!");
        }

        /// <summary>
        /// Pushes a freshly built string into the text and reapplies the font size and position
        /// from the config on every call, forcing the color to white each time. It needs CreateUI
        /// to have set the text field.
        /// </summary>
        public static void UpdateUI(string __text)
        {
            text.text = __text;
            text.fontSize = UIText_FontSize.Value;
            text.color = Color.white;
            text.rectTransform.anchoredPosition = new Vector2(UIText_Offset_X.Value, UIText_Offset_Y.Value);
            if (DebugLog.Value) mls.LogInfo("UpdateUI!");
        }

        /// <summary>
        /// Runs once when the plugin loads. It binds the config entries, using the given defaults
        /// when the file lacks them, then stores the logger and applies the patches, so the entries
        /// already exist when the Update postfix first reads them.
        /// </summary>
        private void Awake()
        {
            Type = Config.Bind("Settings", "Show Upgrades Type", Upgrades.Total, new ConfigDescription("Show upgrades"));
            UIText_Offset_X = Config.Bind("UI Settings", "X Offset", 0f, new ConfigDescription("X-axis offset"));
            UIText_Offset_Y = Config.Bind("UI Settings", "Y Offset", 0f, new ConfigDescription("Y-axis offset"));
            UIText_FontSize = Config.Bind("UI Settings", "Text Size", 30f, new ConfigDescription("UI text size"));
            DebugLog = Config.Bind("DebugLog", "EnableLogging", false, new ConfigDescription("Display the logs used during debugging"));
            
            mls = Logger;
            mls.LogInfo("Starting UpgradeChecker...");
            harmony.PatchAll();
        }
    }

    /// <summary>
    /// Finds and caches a TextMeshPro font asset by name. GetTekoMaterial returns the material
    /// saved by a successful GetTekoFont call, and null before that.
    /// </summary>
    public class FontUtil
    {
        /// <summary>
        /// cachedFont and cachedMat are set together on the first match. A failed search leaves
        /// both null, so GetTekoFont scans again on its next call.
        /// </summary>
        private static TMP_FontAsset cachedFont;
        private static Material cachedMat;

        public static TMP_FontAsset GetTekoFont()
        {
            if (cachedFont != null) return cachedFont;

            // 查找场景中加载的字体
            var fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
            foreach (var f in fonts)
            {
                // Both substrings must appear in the asset name, compared case-sensitively, and
                // the first match in the order the search returns wins.
                if (f.name.Contains("Teko") && f.name.Contains("SDF"))
                {
                    cachedFont = f;
                    cachedMat = f.material;
                    return cachedFont;
                }
            }
            return null;
        }

        public static Material GetTekoMaterial()
        {
            return cachedMat;
        }
    }

    /// <summary>
    /// Harmony runs Postfix after every call of StatsManager.Update, so the hotkeys are polled and
    /// the whole table is rebuilt at that call rate.
    /// </summary>
    [HarmonyPatch(typeof(StatsManager), "Update")]
    public class UpgradeListUpdate
    {
        /// <summary>
        /// The patch's current mode. It starts at Total, and only the arrow hotkeys change it.
        /// </summary>
        private static UpgradeChecker.Upgrades Type = UpgradeChecker.Upgrades.Total;
        /// <summary>
        /// Set before CreateUI is called, so no later pass builds a second canvas.
        /// </summary>
        private static bool createdUI = false;

        /// <summary>
        /// Handles the toggle and mode hotkeys, then builds a header line plus one line per player.
        /// It creates the UI on its first full pass and refreshes the text only while the overlay
        /// is enabled.
        /// </summary>
        public static void Postfix()
        {
            List<PlayerAvatar> players = SemiFunc.PlayerGetAll();

            // With no players, the hotkeys and first-time UI creation are skipped too, so the
            // overlay is not created until a player exists.
            if (players == null || players.Count == 0)
                return;

            // LeftAlt must be held while C goes down; before CreateUI has run this toggle does
            // nothing.
            if (UpgradeChecker.canvas != null && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.C))
                UpgradeChecker.canvas.enabled = !UpgradeChecker.canvas.enabled;

            //LeftAlt + 左右切换显示模式
            var values = (UpgradeChecker.Upgrades[])Enum.GetValues(typeof(UpgradeChecker.Upgrades));
            // Enum.GetValues returns the members sorted by value, and Type always holds one of
            // them, so index is a valid position.
            var index = Array.IndexOf(values, Type);
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftArrow))
                index = (index - 1 + values.Length) % values.Length;
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.RightArrow))
                index = (index + 1) % values.Length;

            Type = values[index];

            // The header puts the mode name between angle brackets, for example " < Speed >  "
            // followed by a newline.
            string text = string.Format(" < {0} >  \n", Type);

            foreach (PlayerAvatar p in players)
            {
                if (p == null) continue;
                // Once the overlay exists and is hidden, the method stops here before formatting
                // any player and never reaches UpdateUI. On the first pass the canvas is still
                // null, so the loop finishes and the UI is created below.
                if (UpgradeChecker.canvas != null && !UpgradeChecker.canvas.enabled) return;
                string pName = SemiFunc.PlayerGetName(p);
                // Padding and then cutting fixes the name column at ten characters: a 3-letter
                // name gains seven spaces, and a 12-letter name loses its last two.
                text += " " + pName.PadRight(10).Substring(0, 10) + " : ";

                // The Steam ID is the key into every StatsManager upgrade dictionary read below.
                string steamID = SemiFunc.PlayerGetSteamID(p);
                // In Total mode every block below adds its value into total_value and prints
                // nothing. In a single mode only the matching block runs, and it prints its value.
                var total = Type == UpgradeChecker.Upgrades.Total;
                var total_value = 0;

                if (total || Type == UpgradeChecker.Upgrades.Health)
                {
                    // A player with no entry counts as zero: nothing is added to the sum, and
                    // single mode prints 0 right-aligned in four characters so the columns stay
                    // lined up. For example, a value of 3 prints as " " + "   3" + " ".
                    if (StatsManager.instance.playerUpgradeHealth.ContainsKey(steamID))
                    {
                        int value = StatsManager.instance.playerUpgradeHealth[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.Stamina)
                {
                    if (StatsManager.instance.playerUpgradeStamina.ContainsKey(steamID))
                    { 
                        int value = StatsManager.instance.playerUpgradeStamina[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.ExtraJump)
                {
                    if (StatsManager.instance.playerUpgradeExtraJump.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeExtraJump[steamID];
                        total_value += value;
                        if(!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.TumbleLaunch)
                {
                    if (StatsManager.instance.playerUpgradeLaunch.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeLaunch[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.TumbleClimb)
                {
                    if (StatsManager.instance.playerUpgradeTumbleClimb.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeTumbleClimb[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.DeathHeadBattery)
                {
                    if (StatsManager.instance.playerUpgradeDeathHeadBattery.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeDeathHeadBattery[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.MapPlayerCount)
                {
                    if (StatsManager.instance.playerUpgradeMapPlayerCount.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeMapPlayerCount[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.Speed)
                {
                    if (StatsManager.instance.playerUpgradeSpeed.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeSpeed[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.Strength)
                {
                    if (StatsManager.instance.playerUpgradeStrength.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeStrength[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.Range)
                {
                    if (StatsManager.instance.playerUpgradeRange.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeRange[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.CrouchRest)
                {
                    if (StatsManager.instance.playerUpgradeCrouchRest.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeCrouchRest[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }

                if (total || Type == UpgradeChecker.Upgrades.TumbleWings)
                {
                    if (StatsManager.instance.playerUpgradeTumbleWings.ContainsKey(steamID))
                    {
                        var value = StatsManager.instance.playerUpgradeTumbleWings[steamID];
                        total_value += value;
                        if (!total)
                            text += $" {value,4} ";
                    }
                    else
                    {
                        if (!total)
                            text += $" {0,4} ";
                    }
                }


                if (Type == UpgradeChecker.Upgrades.Total) {
                    // The sum is right-aligned in 5 characters: Health 2 plus Speed 3 prints "    5".
                    text += $" {total_value,5} ";
                }

                text += "\n";
            }

            // The UI is created only after the first text has been built, and that text is not
            // shown. The canvas starts disabled, so the overlay stays hidden until LeftAlt+C is
            // pressed.
            if (!createdUI)
            {
                createdUI = true;
                UpgradeChecker.CreateUI();
                if (UpgradeChecker.canvas != null)
                    UpgradeChecker.canvas.enabled = false;
            }
            // Only a visible overlay is refreshed. Hidden passes that reached a player already
            // returned inside the loop.
            if (UpgradeChecker.canvas != null && UpgradeChecker.canvas.enabled)
                UpgradeChecker.UpdateUI(text);
        }
    }
}
