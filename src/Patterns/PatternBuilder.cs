/*
 * Fluent builder that assembles word checks into a single IWordPattern. It keeps a stack of
 * levels, each a list of patterns. The constructor pushes a plain bottom level, and each
 * PreviousWord call pushes a level whose checks apply to the word before. Adder methods append to
 * the top level only, and levels are never closed. Build folds the stack once, after which every
 * method throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.Filters.Patterns
{
    internal class PatternBuilder
    {
        private enum CompositePatternType
        {
            None,
            Previous,
        }

        /// <summary>
        /// Set by Build and checked by every adder, so a builder yields at most one pattern.
        /// </summary>
        private bool _isBuilt;

        /// <summary>
        /// Never empty before Build, because the constructor pushes the None level; Peek in the
        /// adders relies on that.
        /// </summary>
        private readonly Stack<KeyValuePair<CompositePatternType, List<IWordPattern>>> _compositePatterns =
            new Stack<KeyValuePair<CompositePatternType, List<IWordPattern>>>();

        public PatternBuilder()
        {
            // push default 'CompositePatternType.None' pattern type
            _compositePatterns.Push(new KeyValuePair<CompositePatternType, List<IWordPattern>>(CompositePatternType.None, new List<IWordPattern>()));
        }

        private void EnsurePatternIsNotBuilt()
        {
            if (_isBuilt)
            {
                throw new InvalidOperationException("Pattern has been already built.");
            }
        }

        /// <summary>
        /// Example: IsCapitalized().PreviousWord().IsSpace().PreviousWord().IsEqualTo("the") puts
        /// the capitalization check on the word itself, the space check on the word before it, and
        /// the "the" check on the word before that.
        /// </summary>
        public PatternBuilder PreviousWord()
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Push(new KeyValuePair<CompositePatternType, List<IWordPattern>>(CompositePatternType.Previous, new List<IWordPattern>()));
            return this;
        }

        public PatternBuilder IsSpace()
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new IsSpace());
            return this;
        }

        public PatternBuilder IsAPunctuation(char punctuation)
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new IsAPunctuation(punctuation));
            return this;
        }

        public PatternBuilder IsEqualTo(string text)
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new EqualsToText(text));
            return this;
        }

        public PatternBuilder IsEqualTo(WordIQ wordIq)
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new EqualsTo(wordIq));
            return this;
        }

        public PatternBuilder NotEqualTo(string text)
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new NotEqualsToText(text));
            return this;
        }

        /// <summary>
        /// A null pattern is rejected before the built check, so it throws ArgumentNullException
        /// even after Build.
        /// </summary>
        public PatternBuilder AppendPattern(IWordPattern pattern)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException();
            }
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(pattern);
            return this;
        }

        public PatternBuilder IsCapitalized()
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new IsCapitalized());
            return this;
        }

        //do not match any reference patterns to pattern
        public PatternBuilder NotAReferencePattern()
        {
            EnsurePatternIsNotBuilt();
            _compositePatterns.Peek().Value.Add(new NotAReferencePattern());
            return this;
        }

        public IWordPattern Build()
        {
            EnsurePatternIsNotBuilt();
            _isBuilt = true;

            //prepare pattern from pack of single patterns
            IWordPattern compiledPattern = null;
            // Pops from the top: each level's list receives the pattern folded so far, is wrapped
            // in a CompositeWordPattern, and is wrapped again in MoveToPreviousWord if it is a
            // Previous level. The None level is popped last, so it forms the outermost pattern.
            while (_compositePatterns.Count > 0)
            {
                KeyValuePair<CompositePatternType, List<IWordPattern>> patternItem = _compositePatterns.Pop();

                if (compiledPattern != null)
                {
                    patternItem.Value.Add(compiledPattern);
                }

                // Every level, even one with no checks, becomes a CompositeWordPattern; a builder
                // with no calls yields one over an empty array.
                compiledPattern = new CompositeWordPattern(patternItem.Value.ToArray());

                if (patternItem.Key == CompositePatternType.Previous)
                {
                    compiledPattern = new MoveToPreviousWord(compiledPattern);
                }
            }

            return compiledPattern;
        }
    }
}
