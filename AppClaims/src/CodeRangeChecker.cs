/*
 * Checks whether a post code belongs to a state, and turns a state into one of a few fixed
 * strings, using only static tables built when the type is first used. Both public methods first
 * pass the state through GetUppercasedStateFromShortState, which maps a known key to a value from
 * CommonStates, ignoring case, or returns the input unchanged. MatchesCodeRange then picks the
 * CodeRangeGroup whose Name equals that result, parses the post code as an int and tests it
 * against that group's inclusive ranges and exact codes. GetInsurerName compares the same result
 * against fixed strings. The shown code never changes the tables after setup, so the methods can
 * be called in any order.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     Class to verify if a post code is valid for a state.
    /// </summary>
    internal static class CodeRangeChecker
    {
        /// <summary>
        /// Maps each key to the name used in States; the match is case-insensitive, through the
        /// lookup helper below.
        /// </summary>
        private static readonly Dictionary<string, string> CommonStates = new Dictionary<string, string>
                                                                              {
                                                                                  { StringTable3.Get(94655), StringTable3.Get(94468) }, 
                                                                                  { StringTable3.Get(94488), StringTable3.Get(94440) }, 
                                                                                  { StringTable3.Get(94231), StringTable3.Get(95218) }, 
                                                                                  { StringTable3.Get(95222), StringTable3.Get(94927) }, 
                                                                                  { StringTable3.Get(94924), StringTable3.Get(94939) }, 
                                                                                  { StringTable3.Get(95496), StringTable3.Get(95517) }, 
                                                                                  { StringTable3.Get(95506), StringTable3.Get(96206) }, 
                                                                                  { StringTable3.Get(96195), StringTable3.Get(96218) }
                                                                              };

        /// <summary>
        /// One range group per state name; the keys of each SortedList are lower bounds and the
        /// values are inclusive upper bounds.
        /// </summary>
        private static readonly IEnumerable<CodeRangeGroup> States = new List<CodeRangeGroup>
                                                                {
                                                                    new CodeRangeGroup
                                                                        {
                                                                            // This name must equal a value from CommonStates or
                                                                            // the raw state text, or the group is never found.
                                                                            Name =
                                                                                StringTable3.Get(94440), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              2000, 2599
                                                                                          }, 
                                                                                          {
                                                                                              2619, 2899
                                                                                          }, 
                                                                                          {
                                                                                              2921, 2999
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              1000, 1999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int>
                                                                                      {
                                                                                          2406, 
                                                                                          2540, 
                                                                                          2611, 
                                                                                          2620, 
                                                                                          2738, 
                                                                                          2734, 
                                                                                          3644, 
                                                                                          3691, 
                                                                                          3707, 
                                                                                          4380, 
                                                                                          4377, 
                                                                                          4385, 
                                                                                          2899
                                                                                      }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(95218), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              2600, 2618
                                                                                          }, 
                                                                                          {
                                                                                              2900, 2920
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              200, 299
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int> { 2611, 2620 }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(94939), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              3000, 3999
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              8000, 8999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int>
                                                                                      {
                                                                                          2738, 
                                                                                          2734, 
                                                                                          3644, 
                                                                                          3691
                                                                                      }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(94468), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              4000, 4999
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              9000, 9999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int>
                                                                                      {
                                                                                          4825, 
                                                                                          2406, 
                                                                                          4380, 
                                                                                          4385
                                                                                      }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(94927), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              5000, 5799
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              5800, 5999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int> { 872 }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(96206), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              6000, 6797
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              6800, 6999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int>
                                                                                      {
                                                                                          872, 
                                                                                          6798, 
                                                                                          6799
                                                                                      }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(96218), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              7000, 7799
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              7800, 7999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int> { 7151 }
                                                                        }, 
                                                                    new CodeRangeGroup
                                                                        {
                                                                            Name =
                                                                                StringTable3.Get(95517), 
                                                                            IncludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              800, 899
                                                                                          }
                                                                                      }, 
                                                                            ExcludedRanges
                                                                                = new SortedList<int, int>
                                                                                      {
                                                                                          {
                                                                                              900, 999
                                                                                          }
                                                                                      }, 
                                                                            ExactCodes
                                                                                = new List<int>
                                                                                      {
                                                                                          4825, 
                                                                                          872
                                                                                      }
                                                                        }
                                                                };

        /// <summary>
        ///     Check if the post code matches the ranges or the exact codes of the specified state.
        /// </summary>
        /// <param name="postCode">The post code of the address, as a string.</param>
        /// <param name="state">The state for the post code.</param>
        /// <param name="isForEditor">If true, the second range list is not checked.</param>
        /// <returns>
        ///     True if the post code matches the specified state.
        /// </returns>
        public static bool MatchesCodeRange(
            string postCode,
            string state,
            bool isForEditor)
        {
            // A state that is not found in CommonStates is passed through unchanged, so a full
            // name given in a different case finds no group.
            string standardizedState = GetUppercasedStateFromShortState(state);
            // The comparison is ordinal and case-sensitive, and the first group in list order
            // wins. A null state comes back from the lookup as null, so it finds a group only if
            // some Name is null. The second group's included ranges, 2600-2618 and 2900-2920, fill
            // exactly the gaps between the first group's ranges 2000-2599, 2619-2899 and
            // 2921-2999. A code such as 2610 is therefore accepted through the ranges of the
            // second group but not of the first.
            CodeRangeGroup group = States.FirstOrDefault(s => s.Name == standardizedState);
            // A post code that is not a whole number, or a state with no group, is always
            // rejected.
            if (!int.TryParse(postCode, out int postCodeAsInt) || group == null)
            {
                // int.TryParse with its default style accepts surrounding whitespace and a leading
                // sign, so " 2611 " parses to 2611. "0872" parses to 872, the same as "872", so a
                // leading zero is not kept. Text such as "2611A", an empty string or null fails
                // the parse and lands here. A negative code such as "-5" parses but then matches
                // nothing, because every bound and exact code in States is positive. The parse
                // runs before the group check, but nothing uses postCodeAsInt when either test
                // fails.
                return false;
            }

            // A match on any of the group's included ranges; 2611 is inside 2000-2599, so the
            // first group does not take it through this list.
            bool isAPostOfficeBox = group.IncludedRanges.Any(
                postZone => ItsValue(postCodeAsInt, postZone.Key, postZone.Value));
            // The "excluded" ranges are in fact accepted when isForEditor is false, alongside the
            // included ones.
            bool isAstreetAddress = group.ExcludedRanges.Any(
                postZone => ItsValue(postCodeAsInt, postZone.Key, postZone.Value));
            // Exact codes match codes outside the ranges, and the same code can appear in more
            // than one group, such as 872 and 4825.
            bool itsAPersonalHealthPharmacy = group.ExactCodes.Any(
                c => c == postCodeAsInt);

            // In the editor only the included ranges and exact codes count; the second range list
            // is skipped.
            if (isForEditor)
            {
                // All three flags are computed before this branch, so every list is scanned on
                // each call, whatever the value of isForEditor. Worked example with the first
                // group: "2611" misses its three included ranges and its range 1000-1999, but it
                // is in ExactCodes, so it is accepted here and below. "1500" misses the included
                // ranges and the exact codes but lies in 1000-1999, so this path returns false
                // while the path below returns true.
                return isAPostOfficeBox || itsAPersonalHealthPharmacy;
            }

            // A code can pass for more than one state. 3644 is in the first group's exact codes
            // and also inside the third group's range 3000-3999. 872 is an exact code of the
            // fifth, sixth and eighth groups and also lies in the eighth group's range 800-899.
            // The method only answers for the state it is given, so it never settles such
            // overlaps.
            return isAPostOfficeBox || isAstreetAddress || itsAPersonalHealthPharmacy;
        }

        /// <summary>
        ///     Gets the name that corresponds to the specified state.
        /// </summary>
        /// <param name="shortState">State to convert.</param>
        /// <returns>The corresponding name, or an empty string.</returns>
        public static string GetInsurerName(string shortState)
        {
            // A null state matches no key and comes back from the lookup helper as null, so the
            // check below returns an empty string for it.
            string standardizedState = GetUppercasedStateFromShortState(shortState);
            // Unlike the key lookup, the comparisons below are exact and case-sensitive. A state
            // that passes through the lookup unmapped must therefore already match one of the
            // fixed strings character for character. The tests use the mapped value, not the raw
            // input.
            if (standardizedState != null)
            {
                // Several standardized states can share one name; an unknown state gives an empty
                // string.
                if (standardizedState == StringTable3.Get(94096) || standardizedState == StringTable3.Get(94057))
                {
                    // Two different standardized states lead to this same result. Each branch
                    // returns at once, so once one condition matches, the later ones are not
                    // evaluated.
                    return StringTable3.Get(93859);
                }

                // A single standardized state leads to this result. The order of the branches
                // would matter only if one string appeared in two conditions; the earlier branch
                // would then win.
                if (standardizedState == StringTable3.Get(94002))
                {
                    // The returned string comes straight from StringTable3, and the method adds no
                    // formatting or case change of its own.
                    return StringTable3.Get(93861);
                }

                // As in the other branches, == on strings compares content, so a match depends on
                // the text StringTable3.Get returns, not on whether it returns the same instance.
                if (standardizedState == StringTable3.Get(94006) || standardizedState == StringTable3.Get(93962))
                {
                    // Reached for either of the two states tested just above. It is the third of
                    // the four possible non-empty results.
                    return StringTable3.Get(93882);
                }

                // The largest set, three states, leads to the last named result. With these four
                // branches the method can return at most four different non-empty strings, from
                // eight tested values in all.
                if (standardizedState == StringTable3.Get(93910)
                    || standardizedState == StringTable3.Get(93867)
                    || standardizedState == StringTable3.Get(93864))
                {
                    // This is the last branch, so a state that reaches it has already failed the
                    // five earlier comparisons.
                    return StringTable3.Get(93887);
                }
            }

            // Reached for a null state, for any state that equals none of the eight tested
            // strings, and for a key from CommonStates whose mapped value is not among them. The
            // result is then an empty string, not null, so callers get a string back from every
            // path.
            return string.Empty;
        }

        /// <summary>
        ///     Standardize at list the most ussual states.
        /// </summary>
        /// <param name="shortState">State string to standardize.</param>
        /// <returns>Returns the standardizedState.</returns>
        private static string GetUppercasedStateFromShortState(string shortState)
        {
            // This is a linear scan with lowercase comparison, so the first key that matches in a
            // case-insensitive way is the one returned.
            foreach (KeyValuePair<string, string> c in CommonStates)
            {
                // ToLower without a culture argument uses the current culture's casing rules, and
                // both sides are lowered on every pass, so the work grows with the number of
                // entries, eight here. Dictionary keys cannot be null, so c.Key.ToLower() always
                // yields a string. A null shortState yields null on the right, never matches, and
                // falls through to the return below. Two keys that differ only in case would be
                // distinct entries in this Dictionary, yet both would match the same input.
                if (c.Key.ToLower() == shortState?.ToLower())
                {
                    // The value returned here is what the Names in States and the strings in
                    // GetInsurerName are compared against. A value changed in CommonStates must
                    // also change in the matching group's Name, or that state stops finding its
                    // group.
                    return c.Value;
                }
            }

            // When nothing matches, the input is returned as given, not converted to upper case.
            return shortState;
        }

        /// <summary>
        ///     Verifies if a number is between specified bounds.
        /// </summary>
        /// <param name="value">The value thar is supposed to be in the bounds.</param>
        /// <param name="lowerBound">Min accepted value for the number.</param>
        /// <param name="upperBound">Max accepted value for the number.</param>
        /// <returns>True if the value is in the accepted bounds.</returns>
        private static bool ItsValue(int value, int lowerBound, int upperBound)
        {
            // Both bounds are inclusive: 2599 is inside 2000-2599.
            return value >= lowerBound && value <= upperBound;
        }

        /// <summary>
        /// Reading IncludedRanges and ExcludedRanges assumes each key is not greater than its
        /// value; a duplicate lower bound in one list throws when the type is first set up.
        /// </summary>
        private class CodeRangeGroup
        {
            /// <summary>
            /// MatchesCodeRange compares this with == against the standardized state, so it must
            /// match exactly, including case. If two groups had the same Name, only the earlier one
            /// could ever be chosen.
            /// </summary>
            public string Name;
            /// <summary>
            /// Each key is a lower bound and its value an inclusive upper bound, so {2000, 2599}
            /// covers 600 codes. SortedList keeps the entries ordered by lower bound, but the
            /// lookup uses Any and does not depend on that order. Two ranges in one list cannot
            /// share a lower bound, because keys must be unique.
            /// </summary>
            public SortedList<int, int> IncludedRanges;
            /// <summary>
            /// A match here never rejects a code. It can only add acceptance, and only outside the
            /// editor. For example, in the fourth group 9500 misses 4000-4999 and the exact codes
            /// but lies in 9000-9999. MatchesCodeRange therefore returns true for it when
            /// isForEditor is false and false when it is true.
            /// </summary>
            public SortedList<int, int> ExcludedRanges;
            /// <summary>
            /// These codes are tested for equality through Any, so their order and any duplicates
            /// do not change the result. An entry that already lies inside a range adds nothing,
            /// such as 2899 in the first group, whose range 2619-2899 contains it. Unlike the
            /// second range list, these codes count in the editor path as well.
            /// </summary>
            public IEnumerable<int> ExactCodes;
        }
    }
}
