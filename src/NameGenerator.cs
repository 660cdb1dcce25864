/*
 * Builds random display names by joining one adjective and one noun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace ArcadeTowerDefense {
    public class NameGenerator {
        /// <summary>
        /// "Trial" and "Noob" are the only words available until LoadContent replaces both lists.
        /// </summary>
        private List<string> adjectives = new List<string> { "Trial" };

        private List<string> nouns = new List<string> { "Noob" };
        private Random random;

        public NameGenerator() {
            random = new Random();
        }

        /// <summary>
        /// Each asset is split on newlines and every word trimmed, which also removes carriage
        /// returns. A blank line becomes an empty entry.
        /// </summary>
        public void LoadContent(ContentManager content) {
            string[] rawAdjectives = content.Load<string>("adjectives").Split('\n');
            adjectives = rawAdjectives.Select(w => w.Trim()).ToList();

            string[] rawNouns = content.Load<string>("nouns").Split('\n');
            nouns = rawNouns.Select(w => w.Trim()).ToList();
        }

        public string Generate() {
            string adjective = adjectives[random.Next(0, adjectives.Count)];
            string noun = nouns[random.Next(0, nouns.Count)];

            // Needs a word of at least one character, because the first letter is capitalized. For
            // example, "swift" and "otter" become "SwiftOtter".
            adjective = char.ToUpper(adjective[0]) + adjective.Substring(1);
            noun = char.ToUpper(noun[0]) + noun.Substring(1);

            return string.Format("{0}{1}", adjective, noun);
        }
    }
}
