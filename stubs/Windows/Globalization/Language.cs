// Stand-in for WinRT Windows.Globalization.Language: the script subtag from the tag itself or from
// the .NET culture of that tag and its parents (e.g. zh-CN has the parent zh-Hans).
using System;
using System.Globalization;
using System.Linq;

namespace Windows.Globalization
{
    public sealed class Language
    {
        public Language(string languageTag)
        {
            if (languageTag == null)
            {
                throw new ArgumentNullException("languageTag");
            }
            Script = FindScript(languageTag);
        }

        /// <summary>
        /// Four-letter script subtag such as "Hans" or "Latn"; empty when none can be found.
        /// </summary>
        public string Script { get; private set; }

        private static string FindScript(string tag)
        {
            string script = ScriptSubtag(tag);
            if (script.Length > 0)
            {
                return script;
            }
            try
            {
                for (var culture = new CultureInfo(tag); !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
                {
                    script = ScriptSubtag(culture.Name);
                    if (script.Length > 0)
                    {
                        return script;
                    }
                }
            }
            catch (CultureNotFoundException)
            {
                // Not a culture known here: only the tag itself could tell.
            }
            return string.Empty;
        }

        private static string ScriptSubtag(string tag)
        {
            // Script subtags are written title-cased, e.g. "hans" becomes "Hans".
            string script = tag.Split('-', '_').Skip(1)
                .FirstOrDefault(s => s.Length == 4 && s.All(c => (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')));
            return script == null ? string.Empty
                : script.Substring(0, 1).ToUpperInvariant() + script.Substring(1).ToLowerInvariant();
        }
    }
}
