/*
 * Applies one shared set of placeholder replacements to resource strings. A caller fills a
 * ReplacementTexts, calls Finish to take a copy, and passes it to SetReplacements, which swaps the
 * static map that Replace reads for each string CustomResourceManager returns. Because the map is
 * static, the last SetReplacements wins for every instance.
 */
namespace MelsaRa.Shared.Lib.Base.Localization
{
    /// <summary>
    /// Holds the placeholder replacements that every CustomResourceManager applies.
    /// </summary>
    public class AppResourceManager
    {
        /// <summary>
        /// Starts empty, so Replace returns text unchanged until SetReplacements runs.
        /// </summary>
        private static IReadOnlyDictionary<string, string> _replacements = new Dictionary<string, string>();

        /// <summary>
        /// Placeholders and their texts; only what is added before Finish is handed on.
        /// </summary>
        public class ReplacementTexts
        {
            private readonly Dictionary<string, string> _pending = new Dictionary<string, string>();

            internal IReadOnlyDictionary<string, string> Texts { get; private set; } = new Dictionary<string, string>();

            public void AddReplacement(string placeholder, string text)
            {
                // A repeated placeholder overwrites its earlier text.
                _pending[placeholder] = text;
            }

            public void Finish()
            {
                // Copies the pending texts, so later additions reach Texts only after another
                // Finish.
                Texts = new Dictionary<string, string>(_pending);
            }
        }

        public void SetReplacements(ReplacementTexts replacements)
        {
            // Keeps the snapshot reference; a later Finish makes a new dictionary, which is used
            // only after another SetReplacements.
            _replacements = replacements.Texts;
        }

        internal static string? Replace(string? text)
        {
            if (text == null)
            {
                return null;
            }

            foreach (var replacement in _replacements)
            {
                // Each replacement runs on the previous result, so with A→B then B→C, "A" ends as
                // "C".
                text = text.Replace(replacement.Key, replacement.Value);
            }

            return text;
        }
    }
}
