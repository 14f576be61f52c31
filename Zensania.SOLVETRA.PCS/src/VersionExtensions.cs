/*
 * Checks a Version against a list of compatibility entries. An entry can be an exact version, a
 * prefix wildcard such as "8.*", a lower bound such as "8+", or an inclusive range such as
 * "8->11". IsIncludedIn first tries each entry as a plain version. Only if some entry fails to
 * parse does it run a second pass over the pattern forms, using EqualsPartialVersions for the
 * wildcard case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// Version extension class.
    /// </summary>
    public static class VersionExtensions {

        /// <summary>
        /// Check if the version is included in the list of versions.
        /// </summary>
        /// <param name="lstVersions">List of compatile versions.</param>
        /// <returns>True if the version is compatible, otherwise false.</returns>
        internal static bool IsIncludedIn(this Version version, List<string> lstVersions) {
            // No list, an empty list or no version means no restriction, so the result is true.
            if (lstVersions == null || lstVersions.Count == 0 || version == null)
                return true;

            bool isWildCardPresent = false;
            foreach (string cVer in lstVersions) {
                try {
                    if (new Version(cVer).Equals(version)) {
                        return true;
                    }
                } catch (Exception) {
                    // An entry that does not parse as a version is taken to be a pattern, which
                    // switches on the second pass below.
                    isWildCardPresent = true;
                }
            }

            if (isWildCardPresent) {
                foreach (string cVer in lstVersions) {
                    // Equal to "8.*" => 8.*     Equal to "5.5.0.*" => 5.5.0.*
                    if (cVer.Contains(".*")) {
                        string[] arrSplitVersions = cVer.Split('.');
                        // Only a two-part entry ending in "*", such as "8.*", counts as
                        // major-only; "5.5.0.*" does not.
                        bool isMajorVersionOnly = ((arrSplitVersions.Length == 2) && (arrSplitVersions[1] == "*"));

                        Version ver;
                        if (isMajorVersionOnly) {
                            // For "8.*" this builds "8." plus "0", giving 8.0, and the major-only
                            // flag then compares just the 8.
                            ver = new Version(cVer.Replace("*", string.Empty) + "0.*".Split(new string[] { ".*" }, StringSplitOptions.RemoveEmptyEntries)[0]);
                        } else {
                            // "5.5.0.*" is cut at ".*" to 5.5.0, whose three parts must all match.
                            ver = new Version(cVer.Split(new string[] { ".*" }, StringSplitOptions.RemoveEmptyEntries)[0]);
                        }
                        if (version.EqualsPartialVersions(ver, isMajorVersionOnly)) {
                            return true;
                        }
                    }

                    // Greater than or equal to "8+" => 8.0     Greater than or equal to "5.5.0+" => 5.5.0
                    if (cVer.Contains("+")) {
                        Version ver;
                        if (cVer.Split(new char[] { '.' }).Length == 1) {
                            // "8+" becomes "8.0", because Version needs at least two parts.
                            ver = new Version((cVer.Replace("+", string.Empty) + ".0+").Split(new char[] { '+' })[0]);
                        }
                        else {
                            ver = new Version(cVer.Split(new char[] { '+' })[0]);
                        }

                        // Matches when the checked version is at or above the bound, e.g. 9.1
                        // against "8+".
                        if (ver.CompareTo(version) <= 0) {
                            return true;
                        }
                    }

                    // From, to   "8->11"  "5.5.0->5.8.0"
                    if (cVer.Contains("->")) {
                        try {
                            string[] arrVersions = cVer.Split(new string[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
                            if (arrVersions.Length == 2) {
                                Version verFrom, verTo;
                                if (arrVersions[0].Split(new char[] { '.' }).Length == 1) {
                                    // A bare major number such as "8" gets ".0" added so that
                                    // Version can parse it.
                                    verFrom = new Version(arrVersions[0] + ".0");
                                }
                                else {
                                    verFrom = new Version(arrVersions[0]);
                                }

                                if (arrVersions[1].Split(new char[] { '.' }).Length == 1) {
                                    verTo = new Version(arrVersions[1] + ".0");
                                }
                                else {
                                    verTo = new Version(arrVersions[1]);
                                }

                                // Both ends are inclusive, and a reversed range never matches;
                                // with "8->11", 9.2 matches but 11.1 does not.
                                if (verFrom.CompareTo(verTo) <= 0 && verFrom.CompareTo(version) <= 0 && verTo.CompareTo(version) >= 0) {
                                    return true;
                                }
                            }
                        } catch (Exception) {
                        }
                    }
                } // for each
            }

            // Reached when no exact entry matched, or when no pattern entry matched in the second
            // pass.
            return false;
        }

        /// <summary>
        /// Check if the minor versions are included in the filter version.
        /// </summary>
        /// <param name="version">Version to check.</param>
        /// <param name="filterVersion">Filter version.</param>
        /// <param name="isMajorVersionOnly">True if the filter version is like x.*</param>
        /// <returns>True when all versions until the last are equals, otherwise false.</returns>
        internal static bool EqualsPartialVersions(this Version version, Version filterVersion, bool isMajorVersionOnly = false) {
            string[] arrVersion = version.ToString().Split(new char[] { '.' });
            string[] arrFilterVersion = filterVersion.ToString().Split(new char[] { '.' });
            // A version with fewer parts than the filter compares cannot match, and this check
            // also keeps the loop inside arrVersion.
            if (arrVersion.Length < (arrFilterVersion.Length - (isMajorVersionOnly ? 1 : 0))) {
                return false;
            }

            int intEqualVersions = 0;
            // With the major-only flag the trailing "0" of a filter like 8.0 is skipped, so only
            // the major part is compared.
            int intFilterVersionLenght = arrFilterVersion.Length - (isMajorVersionOnly ? 1 : 0);
            for (int intIndex = 0; intIndex < intFilterVersionLenght; intIndex++) {
                if (arrVersion[intIndex] == arrFilterVersion[intIndex]) {
                    intEqualVersions++;
                }
            }

            return intFilterVersionLenght == intEqualVersions;
        }
    }
}
