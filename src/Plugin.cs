using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace DomaRapida
{
    // DomaRapida acorta la doma de las criaturas domesticables.
    [BepInPlugin(GUID, "DomaRapida", VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "norvenex.DomaRapida";
        public const string VERSION = "1.0.0";

        internal static ConfigEntry<float> TiempoDoma;      // segundos de doma (vanilla 1800-3000)
        internal static ConfigEntry<int> NivelAlDomesticar; // 1 = sin estrellas, 2 = 1 estrella, 3 = 2 estrellas
        internal static ConfigEntry<bool> MostrarAviso;

        internal static BepInEx.Logging.ManualLogSource Log;

        private void Awake()
        {
            Log = Logger;
            TiempoDoma = Config.Bind("Doma", "TiempoDoma", 240f, new ConfigDescription(
                "Segundos de doma con el animal alimentado (vanilla: 1800 a 3000). Taming time in seconds.",
                new AcceptableValueRange<float>(10f, 3600f)));
            NivelAlDomesticar = Config.Bind("Doma", "NivelAlDomesticar", 3, new ConfigDescription(
                "Nivel minimo al quedar domesticado: 1 = sin estrellas, 2 = 1 estrella, 3 = 2 estrellas. 0 = no cambiar. Level given on taming (3 = two stars).",
                new AcceptableValueRange<int>(0, 3)));
            MostrarAviso = Config.Bind("Doma", "MostrarAviso", true,
                "Muestra 'Se puede domesticar' y lo que come al apuntar a un animal salvaje domesticable. Show a 'Tameable' hint on wild tameable creatures.");

            new Harmony(GUID).PatchAll(typeof(Plugin).Assembly);
        }

        /// <summary>
        /// Indica si el idioma seleccionado en Valheim es el castellano.
        /// </summary>
        internal static bool Espanol()
        {
            // Any exception counts as not Spanish, so the hint falls back to English.
            try { return Localization.instance != null && Localization.instance.GetSelectedLanguage() == "Spanish"; }
            catch { return false; }
        }
    }

    // Acota el tiempo de doma de cada criatura al configurado.
    [HarmonyPatch(typeof(Tameable), "Awake")]
    internal static class Patch_Awake
    {
        private static void Postfix(Tameable __instance)
        {
            // Only lowers the time. Creatures whose own taming time is already below the
            // configured value keep it.
            if (__instance.m_tamingTime > Plugin.TiempoDoma.Value)
                __instance.m_tamingTime = Plugin.TiempoDoma.Value;
        }
    }

    // Si el tiempo restante guardado en el ZDO supera el tiempo objetivo, el prefix lo
    // acota al objetivo antes de que Valheim le reste el tiempo transcurrido.
    [HarmonyPatch(typeof(Tameable), "DecreaseRemainingTime")]
    internal static class Patch_Restante
    {
        /// <summary>
        /// Runs before Valheim subtracts elapsed time, so a stored remainder from a longer time is
        /// clamped first. For example, a saved 2400 with a target of 240 becomes 240.
        /// </summary>
        private static void Prefix(Tameable __instance, ZNetView ___m_nview)
        {
            // Only the owner writes to the ZDO, so other clients leave the shared value alone.
            if (___m_nview == null || !___m_nview.IsValid() || !___m_nview.IsOwner())
                return;
            var zdo = ___m_nview.GetZDO();
            float objetivo = __instance.m_tamingTime;
            // Falls back to the target when the key is absent, so nothing is written in that case.
            float restante = zdo.GetFloat(ZDOVars.s_tameTimeLeft, objetivo);
            if (restante > objetivo) zdo.Set(ZDOVars.s_tameTimeLeft, objetivo);
        }
    }

    // Tras domesticar, sube el animal al nivel configurado y le llena la vida.
    [HarmonyPatch(typeof(Tameable), "Tame")]
    internal static class Patch_Tame
    {
        private static void Postfix(Tameable __instance, ZNetView ___m_nview,
            Character ___m_character)
        {
            int nivel = Plugin.NivelAlDomesticar.Value;
            // A value of 0 ("do not change") or 1 (no stars) skips the patch entirely.
            if (nivel <= 1 || ___m_character == null || ___m_nview == null
                || !___m_nview.IsValid() || !___m_nview.IsOwner())
                return;
            if (!___m_character.IsTamed())
                return;
            // Never lowers a level, and health is only refilled when the level is raised.
            if (___m_character.GetLevel() < nivel)
            {
                ___m_character.SetLevel(nivel);
                // Set after SetLevel, so the max health is read at the new level.
                ___m_character.SetHealth(___m_character.GetMaxHealth());
            }
        }
    }

    // Aviso al mirar a un salvaje domesticable: indica que se puede domesticar y lo que come
    // (hasta 4 nombres distintos de m_consumeItems).
    [HarmonyPatch(typeof(Tameable), "GetHoverText")]
    internal static class Patch_Hover
    {
        // Se anade el aviso al texto existente y, si la hay, la comida.
        private static void Postfix(Tameable __instance, ref string __result,
            Character ___m_character, MonsterAI ___m_monsterAI)
        {
            // Skips when there is no base hover text, so the hint never appears on its own.
            if (!Plugin.MostrarAviso.Value || ___m_character == null || ___m_character.IsTamed()
                || string.IsNullOrEmpty(__result))
                return;
            bool es = Plugin.Espanol();
            string aviso = "\n<color=#8FE36B><b>" + (es ? "Se puede domesticar" : "Can be tamed") + "</b></color>";
            string comida = Comida(___m_character, ___m_monsterAI);
            if (!string.IsNullOrEmpty(comida))
                aviso += "\n<size=85%><color=#C8C8C8>" + (es ? "Come: " : "Eats: ") + comida + "</color></size>";
            __result += aviso;
        }

        // Cache por criatura e idioma. Las que no consumen nada cachean "" y no se vuelven a mirar.
        private static readonly System.Collections.Generic.Dictionary<string, string> comidas =
            new System.Collections.Generic.Dictionary<string, string>();

        private static string Comida(Character c, MonsterAI ai)
        {
            // Language is part of the key, so switching language builds a new entry. A null name
            // shares the "" key.
            string clave = (c.m_name ?? "") + "|" + (Plugin.Espanol() ? "es" : "en");
            if (comidas.TryGetValue(clave, out var cacheada))
                return cacheada;
            string texto = "";
            // Si algo falla se registra un aviso y se cachea el texto vacio.
            try
            {
                if (ai != null && ai.m_consumeItems != null && ai.m_consumeItems.Count > 0)
                {
                    var nombres = ai.m_consumeItems
                        .Where(i => i != null && i.m_itemData != null)
                        .Select(i => Localization.instance.Localize(i.m_itemData.m_shared.m_name))
                        .Distinct().Take(4).ToList();
                    texto = string.Join(", ", nombres);
                    // Decided by the full m_consumeItems count, not by the number of names kept
                    // after filtering.
                    if (ai.m_consumeItems.Count > 4) texto += "…";
                }
            }
            catch (System.Exception e)
            {
                Plugin.Log.LogWarning("Comida de " + clave + ": " + e.Message);
            }
            // Also caches the empty text after an exception, so the warning is logged once per
            // key.
            comidas[clave] = texto;
            return texto;
        }
    }
}
