// Drives the plugin as example/ does: the plugin added as a component, players in the game
// stand-in, each frame's keys set and StatsManager.Update called; then reads its canvas and text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using Plugin = UpgradeChecker.UpgradeChecker;

namespace Tests
{
    /// <summary>The patch and the plugin's static state last for the whole run, so the tests run in name order.</summary>
    public class ByName : ITestCaseOrderer
    {
        /// <summary>
        /// Ordinal order follows the single-digit T0 to T8 prefixes; a test named T10 would sort
        /// before T2.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }

    [TestCaseOrderer("Tests.ByName", "Tests")]
    public class PluginTests
    {
        /// <summary>
        /// The static initializer runs before the static constructor, so this font exists before
        /// the plugin is added. T6 checks that the plugin's text ends up with this very object and
        /// its material.
        /// </summary>
        private static readonly TMP_FontAsset Teko = new TMP_FontAsset { name = "Teko-Regular SDF", material = new Material() };

        static PluginTests()
        {
            // Removes any config file left by an earlier run, so Bind finds no saved values and T1
            // sees the defaults.
            if (Directory.Exists("BepInEx"))
                Directory.Delete("BepInEx", true);
            // Through the stub base constructor, the plugin's config file is
            // BepInEx/config/<GUID>.cfg.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        /// <summary>
        /// Sets the keys held for one frame and runs one StatsManager update. It returns the
        /// overlay text, or null while no text object exists.
        /// </summary>
        private static string Frame(params KeyCode[] keys)
        {
            Input.FrameKeys = keys;
            StatsManager.instance.Update();
            return Plugin.text?.text;
        }

        [Fact]
        public void T0_NoPlayersNothingHappens()
        {
            // With no players, even the show combination creates nothing, so the canvas stays
            // null.
            Frame(KeyCode.LeftAlt, KeyCode.C);
            Frame(KeyCode.LeftAlt, KeyCode.RightArrow);
            Assert.Null(Plugin.canvas);
        }

        [Fact]
        public void T1_LoadBindsDefaultsAndCreatesHiddenOverlay()
        {
            Assert.Equal(Plugin.Upgrades.Total, Plugin.Type.Value);
            Assert.Equal(0f, Plugin.UIText_Offset_X.Value);
            Assert.Equal(0f, Plugin.UIText_Offset_Y.Value);
            Assert.Equal(30f, Plugin.UIText_FontSize.Value);
            Assert.False(Plugin.DebugLog.Value);

            // Alice has Health 2 and Speed 3, a total of 5. Bartholomew has Launch 1 and
            // TumbleWings 3, a total of 4. T3 expects these totals.
            SemiFunc.players.Add(new PlayerAvatar { playerName = "Alice", steamID = "1" });
            SemiFunc.players.Add(new PlayerAvatar { playerName = "Bartholomew", steamID = "2" });
            StatsManager.instance.playerUpgradeHealth["1"] = 2;
            StatsManager.instance.playerUpgradeSpeed["1"] = 3;
            StatsManager.instance.playerUpgradeLaunch["2"] = 1;
            StatsManager.instance.playerUpgradeTumbleWings["2"] = 3;
            Frame();
            // The first frame with players builds the overlay, but it starts hidden.
            Assert.False(Plugin.canvas.enabled);
        }

        [Fact]
        public void T2_LeftAltCShowsAndHides()
        {
            // C without LeftAlt held does not toggle the overlay.
            Frame(KeyCode.C);
            Assert.False(Plugin.canvas.enabled);
            Frame(KeyCode.LeftAlt, KeyCode.C);
            Assert.True(Plugin.canvas.enabled);
            Frame(KeyCode.LeftAlt, KeyCode.C);
            Assert.False(Plugin.canvas.enabled);
        }

        [Fact]
        public void T3_TotalViewSumsEachPlayer()
        {
            // T2 left the overlay hidden, so this press shows it. Bartholomew appears as its first
            // ten characters, Bartholome.
            Assert.Equal(" < Total >  \n Alice      :      5 \n Bartholome :      4 \n", Frame(KeyCode.LeftAlt, KeyCode.C));
        }

        [Fact]
        public void T4_ArrowsSwitchToOneUpgrade()
        {
            // One right arrow from Total gives Health. Two left arrows from Health pass Total and
            // wrap to TumbleWings. The final right arrow goes back to Total for later tests.
            Assert.Equal(" < Health >  \n Alice      :     2 \n Bartholome :     0 \n", Frame(KeyCode.LeftAlt, KeyCode.RightArrow));
            Frame(KeyCode.LeftAlt, KeyCode.LeftArrow);
            Assert.Equal(" < TumbleWings >  \n Alice      :     0 \n Bartholome :     3 \n", Frame(KeyCode.LeftAlt, KeyCode.LeftArrow));
            Frame(KeyCode.LeftAlt, KeyCode.RightArrow);
        }

        [Fact]
        public void T5_SettingsApplyWhileShown()
        {
            // The entries are changed in code with no key pressed, and one frame applies them to
            // the visible text.
            Plugin.UIText_FontSize.Value = 40f;
            Plugin.UIText_Offset_X.Value = 12f;
            Plugin.UIText_Offset_Y.Value = -7f;
            Frame();
            Assert.Equal(40f, Plugin.text.fontSize);
            Assert.Equal(new Vector2(12f, -7f), Plugin.text.rectTransform.anchoredPosition);
            Assert.Equal(Color.white, Plugin.text.color);
        }

        [Fact]
        public void T6_TextUsesLoadedTekoFont()
        {
            Assert.Same(Teko, Plugin.text.font);
            Assert.Same(Teko.material, Plugin.text.fontMaterial);
        }

        [Fact]
        public void T7_HiddenOverlayKeepsTextButTakesModeChanges()
        {
            // T3 left the overlay shown, so this press hides it, and shown holds the Total text.
            // While hidden, the text stays the same, but the right arrow still switches to Health.
            // Showing the overlay again gives the new Health value of 9.
            var shown = Frame(KeyCode.LeftAlt, KeyCode.C);
            StatsManager.instance.playerUpgradeHealth["1"] = 9;
            Assert.Equal(shown, Frame(KeyCode.LeftAlt, KeyCode.RightArrow));
            Assert.Equal(" < Health >  \n Alice      :     9 \n Bartholome :     0 \n", Frame(KeyCode.LeftAlt, KeyCode.C));
        }

        [Fact]
        public void T8_NullPlayerIsSkipped()
        {
            // A null inserted between the two players leaves the output unchanged rather than
            // failing.
            SemiFunc.players.Insert(1, null);
            Assert.Equal(" < Health >  \n Alice      :     9 \n Bartholome :     0 \n", Frame());
        }
    }
}
