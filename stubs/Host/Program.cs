// Stand-in for the mod loader and the game: loads the plug-in, then plays the game's part for one creature.
// Usage: <name> <own taming time> <level> <foods, comma-separated> [saved time left] [language]
using System;
using System.Linq;
using System.Reflection;
using BepInEx;

// The loader's part: create the class marked [BepInPlugin] and call its private Awake.
Type type = Assembly.Load("DomaRapida").GetTypes().Single(t => t.IsDefined(typeof(BepInPlugin)));
type.GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Activator.CreateInstance(type), null);

// The game's part, as the owner of the creature.
if (args.Length > 5) Localization.instance.m_language = args[5];
var character = new Character { m_name = args[0], m_level = int.Parse(args[2]) };
character.m_health = character.GetMaxHealth();
var ai = new MonsterAI();
foreach (string food in args[3].Split(','))
    ai.m_consumeItems.Add(new ItemDrop { m_itemData = { m_shared = { m_name = food } } });
var view = new ZNetView();
ZDO zdo = view.GetZDO();
if (args.Length > 4) zdo.Set(ZDOVars.s_tameTimeLeft, float.Parse(args[4]));
var tameable = new Tameable(view, character, ai) { m_tamingTime = float.Parse(args[1]) };
tameable.Awake();
Console.WriteLine("Taming time: " + tameable.m_tamingTime);
Console.WriteLine("Hover: " + tameable.GetHoverText());
tameable.DecreaseRemainingTime(60f);
Console.WriteLine("Time left after 60 s: " + zdo.GetFloat(ZDOVars.s_tameTimeLeft));
while (zdo.GetFloat(ZDOVars.s_tameTimeLeft) > 0f) tameable.DecreaseRemainingTime(60f);
tameable.Tame();
Console.WriteLine("Tamed: " + character.IsTamed() + ", level " + character.GetLevel()
    + ", health " + character.m_health + " of " + character.GetMaxHealth());
Console.WriteLine("Hover: " + tameable.GetHoverText());
