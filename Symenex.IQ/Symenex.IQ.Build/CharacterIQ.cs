/*
 * Represents one character of a WordIQ, with its classification, position and formatting flags,
 * and sorts any char into an eCharacterType. The constructor takes the position from the word and
 * classifies the character once. The neighbour links and formatting flags have internal setters,
 * so code in this assembly fills them after construction.
 */
using System.Globalization;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// One character of a word, with its formatting. Characters are chained through the whole
    /// document (NextCharacter, PreviousCharacter).
    /// </summary>
    public partial class CharacterIQ
    {
        /// <summary>
        /// word must not be null, because its Position is read; index becomes the CharacterIndex of
        /// this character's position.
        /// </summary>
        public CharacterIQ(WordIQ word, char character, int index)
        {
            Word = word;
            Character = character;
            CharacterType = GetCharacterType(character);
            Position = word.Position.CopyForPart();
            Position.CharacterIndex = index;
        }

        public char Character { get; private set; }

        public eCharacterType CharacterType { get; private set; }

        public WordIQ Word { get; private set; }

        public ParagraphIdIQ Position { get; private set; }

        public CharacterIQ NextCharacter { get; internal set; }

        public CharacterIQ PreviousCharacter { get; internal set; }

        public bool Bold { get; internal set; }

        public bool Italic { get; internal set; }

        public bool Underline { get; internal set; }

        public bool Hidden { get; internal set; }

        public string FontColor { get; internal set; }

        public string FontHighlight { get; internal set; }

        /// <summary>
        /// The hyphen, the non-breaking hyphen and the other dashes.
        /// </summary>
        public static bool IsHyphen(char character)
        {
            // Any Unicode dash-punctuation character counts, such as the en dash U+2013, besides
            // the two DocumentIQ hyphen constants.
            return character == DocumentIQ.HYPHEN || character == DocumentIQ.HYPHEN_H
                   || CharUnicodeInfo.GetUnicodeCategory(character) == UnicodeCategory.DashPunctuation;
        }

        /// <summary>
        /// The tests run in a fixed order and the first match wins: '7' gives Content, '$' gives
        /// Symbol, and '-' gives Punctuation, because dash punctuation is a punctuation category.
        /// </summary>
        public static eCharacterType GetCharacterType(char character)
        {
            if (char.IsLetterOrDigit(character))
            {
                return eCharacterType.Content;
            }
            // Besides the two DocumentIQ space constants, any Unicode separator counts as Space
            // unless it is the left-to-right mark.
            if (character == DocumentIQ.SPACE || character == DocumentIQ.SPACE_NONBREAKING || (char.IsSeparator(character) && character != DocumentIQ.LEFT_TO_RIGHT_MARK))
            {
                return eCharacterType.Space;
            }
            if (char.IsPunctuation(character))
            {
                return eCharacterType.Punctuation;
            }
            if (char.IsSymbol(character))
            {
                return eCharacterType.Symbol;
            }
            // Whatever matched none of the tests above ends up here.
            return eCharacterType.Control;
        }

        public override string ToString()
        {
            return Character.ToString();
        }
    }
}
