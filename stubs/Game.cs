// Stand-in for the game's classes that DomaRapida patches and reads: only the members it uses, as plain state.
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps only the game state the plug-in uses as plain fields, with the taming time left held as a
/// ZDO float that counts down and stops at zero.
/// </summary>
public class Tameable
{
    public float m_tamingTime = 1800f;
    private ZNetView m_nview;
    private Character m_character;
    private MonsterAI m_monsterAI;

    public Tameable(ZNetView nview, Character character, MonsterAI monsterAI)
    {
        m_nview = nview;
        m_character = character;
        m_monsterAI = monsterAI;
    }

    public void Awake() { }

    public void DecreaseRemainingTime(float time)
    {
        ZDO zdo = m_nview.GetZDO();
        zdo.Set(ZDOVars.s_tameTimeLeft, Math.Max(0f, zdo.GetFloat(ZDOVars.s_tameTimeLeft, m_tamingTime) - time));
    }

    public void Tame() { m_character.m_tamed = true; }

    public string GetHoverText() => m_nview.IsValid() ? m_character.m_name : "";
}

public class Character
{
    public string m_name;
    public bool m_tamed;
    public int m_level = 1;
    public float m_health;

    public bool IsTamed() => m_tamed;
    public int GetLevel() => m_level;
    public void SetLevel(int level) { m_level = level; }
    public float GetMaxHealth() => 100f * m_level;
    public void SetHealth(float health) { m_health = health; }
}

public class MonsterAI
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
}

public class ItemDrop
{
    public ItemData m_itemData = new ItemData();

    public class ItemData { public SharedData m_shared = new SharedData(); }
    public class SharedData { public string m_name; }
}

public class ZNetView
{
    public ZDO m_zdo = new ZDO();
    public bool m_owner = true;

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_owner;
    public ZDO GetZDO() => m_zdo;
}

public class ZDO
{
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

    public float GetFloat(string key, float defaultValue = 0f) => floats.TryGetValue(key, out float v) ? v : defaultValue;
    public void Set(string key, float value) { floats[key] = value; }
}

public static class ZDOVars
{
    public static readonly string s_tameTimeLeft = "TameTimeLeft";
}

public class Localization
{
    public static Localization instance = new Localization();
    public string m_language = "English";
    public Dictionary<string, string> m_words = new Dictionary<string, string>();

    public string GetSelectedLanguage() => m_language;
    public string Localize(string text) => m_words.TryGetValue(text, out string word) ? word : text;
}
