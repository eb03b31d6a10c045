/*
 * Loads DomaRapida once from a written config file, then each test resets the plug-in's static
 * settings and the language, builds a creature on fresh view, character and AI objects, and calls
 * the patched Tameable methods to check the timer, the taming result and the hover text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DomaRapida;
using HarmonyLib;
using Xunit;

// One class: its tests share the plug-in's settings, so they run one at a time.
public class PluginTests
{
    /// <summary>
    /// Holds the settings as Awake left them, before the instance constructor overwrites them for
    /// the tests.
    /// </summary>
    static readonly (float, int, bool) loaded;

    // Loads the plug-in once, as the loader does: Harmony patches are process-wide.
    static PluginTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // Both values lie outside their ranges and come back as 3600 and 0, so Bind clamped them;
        // MostrarAviso is absent, so its default true is used.
        File.WriteAllText("BepInEx/config/norvenex.DomaRapida.cfg", "[Doma]\nTiempoDoma = 5000\nNivelAlDomesticar = -1\n");
        // Awake is private, so it is invoked by reflection; the stub base constructor finds this
        // file by the plug-in's GUID.
        typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), null);
        loaded = (Plugin.TiempoDoma.Value, Plugin.NivelAlDomesticar.Value, Plugin.MostrarAviso.Value);
    }

    /// <summary>
    /// xUnit makes a new instance per test, so these start fresh each time, unlike the static
    /// settings.
    /// </summary>
    readonly ZNetView view = new ZNetView();
    readonly Character boar = new Character { m_name = "Boar" };
    readonly MonsterAI ai = new MonsterAI();

    public PluginTests()
    {
        Plugin.TiempoDoma.Value = 240f;
        Plugin.NivelAlDomesticar.Value = 3;
        Plugin.MostrarAviso.Value = true;
        Localization.instance.m_language = "English";
    }

    /// <summary>
    /// Foods are added to the shared AI list and stay there, so a later call in the same test still
    /// sees them.
    /// </summary>
    Tameable Creature(float tamingTime = 1800f, params string[] foods)
    {
        foreach (string food in foods) ai.m_consumeItems.Add(new ItemDrop { m_itemData = { m_shared = { m_name = food } } });
        var tameable = new Tameable(view, boar, ai) { m_tamingTime = tamingTime };
        tameable.Awake();
        return tameable;
    }

    [Fact]
    public void AwakeBindsTheSettingsIntoTheirRangesAndAppliesEveryPatch()
    {
        Assert.Equal((3600f, 0, true), loaded);
        Assert.Equal(4, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void TamingTimeIsLoweredToTheSettingButNeverRaised()
    {
        Assert.Equal(240f, Creature().m_tamingTime);
        // 100 is already below the 240 setting, so it is kept.
        Assert.Equal(100f, Creature(100f).m_tamingTime);
    }

    [Fact]
    public void SavedTimeLeftIsClampedBeforeTimePasses()
    {
        view.m_zdo.Set(ZDOVars.s_tameTimeLeft, 2400f);
        Creature().DecreaseRemainingTime(60f);
        // The saved 2400 is first cut to 240, then 60 is taken off: 240 - 60 = 180.
        Assert.Equal(180f, view.m_zdo.GetFloat(ZDOVars.s_tameTimeLeft));
    }

    [Fact]
    public void SavedTimeLeftIsLeftAloneOffTheOwner()
    {
        view.m_owner = false;
        view.m_zdo.Set(ZDOVars.s_tameTimeLeft, 2400f);
        Creature().DecreaseRemainingTime(60f);
        // Off the owner only the stub's subtraction runs: 2400 - 60 = 2340.
        Assert.Equal(2340f, view.m_zdo.GetFloat(ZDOVars.s_tameTimeLeft));
    }

    [Fact]
    public void TamingRaisesTheLevelAndFillsHealth()
    {
        Creature().Tame();
        // Health becomes GetMaxHealth at the new level: 100 × 3 = 300.
        Assert.Equal((3, 300f), (boar.m_level, boar.m_health));
    }

    [Fact]
    public void TamingNeverLowersALevelNorActsOffTheOwner()
    {
        Plugin.NivelAlDomesticar.Value = 2;
        boar.m_level = 3;
        Creature().Tame();
        Assert.Equal((3, 0f), (boar.m_level, boar.m_health));
        Plugin.NivelAlDomesticar.Value = 3;
        boar.m_level = 1;
        view.m_owner = false;
        Creature().Tame();
        Assert.Equal((1, 0f), (boar.m_level, boar.m_health));
    }

    [Fact]
    public void HoverOnAWildCreatureSaysItCanBeTamedAndWhatItEats()
    {
        Localization.instance.m_words["$item_raspberry"] = "Raspberries";
        // The repeated key shows once and is localized; unknown names pass through as written.
        Assert.Equal("Boar\n<color=#8FE36B><b>Can be tamed</b></color>\n<size=85%><color=#C8C8C8>Eats: Raspberries, Blueberries</color></size>",
            Creature(1800f, "$item_raspberry", "Blueberries", "$item_raspberry").GetHoverText());
    }

    [Fact]
    public void HoverIsInSpanishWhenSelectedAndCutsFoodsAfterFour()
    {
        boar.m_name = "Lobo";
        // Five foods give the first four and an ellipsis; the next Creature call reuses that list.
        Assert.EndsWith("Eats: A, B, C, D…</color></size>", Creature(1800f, "A", "B", "C", "D", "E").GetHoverText());
        Localization.instance.m_language = "Spanish";
        Assert.Equal("Lobo\n<color=#8FE36B><b>Se puede domesticar</b></color>\n<size=85%><color=#C8C8C8>Come: A, B, C, D…</color></size>",
            Creature().GetHoverText());
    }

    [Fact]
    public void HoverIsUnchangedWhenOffTamedOrWithoutBaseText()
    {
        Plugin.MostrarAviso.Value = false;
        Assert.Equal("Boar", Creature().GetHoverText());
        Plugin.MostrarAviso.Value = true;
        boar.m_tamed = true;
        Assert.Equal("Boar", Creature().GetHoverText());
        boar.m_tamed = false;
        view.m_zdo = null;
        // A null ZDO makes IsValid false, so the base text is empty and nothing is appended.
        Assert.Equal("", Creature().GetHoverText());
    }

    [Fact]
    public void ABrokenFoodLogsOneWarningAndShowsNoFoods()
    {
        boar.m_name = "Deer";
        ai.m_consumeItems.Add(new ItemDrop { m_itemData = { m_shared = null } });
        TextWriter before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Two hovers give one console line, so the warning is logged once and the foods line is
        // dropped.
        Creature().GetHoverText();
        string hover = Creature().GetHoverText();
        Console.SetOut(before);
        Assert.Equal("Deer\n<color=#8FE36B><b>Can be tamed</b></color>", hover);
        Assert.Single(output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }
}
