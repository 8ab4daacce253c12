// Stand-in for the game's localisation (RoR2.Language): a token resolves to the registered text, else to itself.
using System.Collections.Generic;

namespace RoR2
{
    public class Language
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token)
            => token != null && strings.TryGetValue(token, out string text) ? text : token;

        public static void SetStringByToken(string token, string text) => strings[token] = text;
    }
}
