/*
 * Decides per path, from an ordered list of operator-entered rules, whether the intake scan
 * excludes the path or tags it with a frame subtype hint. Rule lists pass through normalize, which
 * trims, lower-cases actions, fixes subtype spelling and drops unusable rules; migrate and
 * replaceExcludes build on it to seed or reset the exclude rules. compile turns each usable rule
 * into an anchored, case-insensitive regex paired with a Verdict. It returns a function that walks
 * those pairs in list order and yields the verdict of the first match, or None. compileExclusion
 * wraps that function into a yes/no test for Exclude, and the small nested function classes are
 * the per-element callbacks handed to the F# list functions.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// Pure rule engine for the intake exclude rules and subtype hints.
/// This module is data-in / data-out: no filesystem or config access,
/// so it is unit-testable in isolation. It only decides, per raw frame
/// path, whether the read-only intake scan reports it.
[CompilationMapping(SourceConstructFlags.Module)]
public static class IntakeRules
{
    /// <summary>action literals, lower-cased for operator-input normalisation.</summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string ActionExclude = "exclude";

    /// <summary>
    /// Lower-case spelling of the hint action. RuleCompiler compares against it with exact ordinal
    /// equality, so a rule spelled "Hint" that skipped normalize counts as exclude at compile time.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string ActionHint = "hint";

    /// A hint subtype normalizes to its exact (case-sensitive) spelling:
    /// the trimmed, upper-cased input maps onto Bias/Dark/Flat/Light,
    /// and any other value is deliberately dropped (None).
    public static FSharpOption<string> normalizeSubtype(FSharpOption<string> subtype)
    {
        // F# represents None as null, so a null option and a Some holding a null string both end
        // up as None.
        if (subtype is not null)
        {
            var s = subtype.Value;
            if (s != null)
            {
                // Trimming and invariant upper-casing make the match ignore case and surrounding
                // spaces; for example " flat " becomes "FLAT" and returns Some "Flat".
                var t = s.Trim().ToUpperInvariant();
                if (t == "BIAS")
                {
                    return FSharpOption<string>.Some("Bias");
                }
                if (t == "DARK")
                {
                    return FSharpOption<string>.Some("Dark");
                }
                if (t == "FLAT")
                {
                    return FSharpOption<string>.Some("Flat");
                }
                if (t == "LIGHT")
                {
                    return FSharpOption<string>.Some("Light");
                }
                // An unknown subtype such as "Dark2" gives None, which makes RuleNormalizer drop
                // the whole hint rule.
                return null;
            }

            return null;
        }
        return null;
    }

    /// Normalize operator-input action + subtype: a blank pattern yields no
    /// rule, the pattern is trimmed, the action lower-cases, an exclude rule
    /// drops its subtype (None), a hint keeps only its normalized subtype
    /// (dropped entirely if the normalized subtype is None), and any other
    /// action is dropped. normalize is a no-op on already-normalized rules.
    public static FSharpList<IntakeRule> normalize(FSharpList<IntakeRule> rules)
    {
        // A null list is treated as empty rather than passed to List.choose.
        if (rules is null)
        {
            return FSharpList<IntakeRule>.Empty;
        }
        // List.choose keeps rule order and drops each rule for which RuleNormalizer returns None;
        // for example [(" *.fit ", " Hint ", Some "dark"); ("", "exclude", None)] yields
        // [("*.fit", "hint", Some "Dark")].
        return ListModule.Choose<IntakeRule, IntakeRule>(RuleNormalizer.Instance, rules);
    }

    /// The exclude patterns of a (normalized) rule list, in order.
    public static FSharpList<string> excludePatterns(FSharpList<IntakeRule> rules)
    {
        // The match is exact and ordinal on "exclude", so rules that have not gone through
        // normalize (e.g. action "Exclude") are skipped; patterns are returned as stored.
        return ListModule.Choose<IntakeRule, string>(ExcludePatternSelector.Instance, rules);
    }

    /// One-shot migration: if the normalized Rules list is empty,
    /// synthesize exclude rules from the non-blank legacy flat exclude
    /// list. A non-empty normalized Rules always wins and legacyExcludes
    /// is ignored.
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpList<IntakeRule> migrate(FSharpList<IntakeRule> rules, FSharpList<string> legacyExcludes)
    {
        FSharpList<IntakeRule> normalized = normalize(rules);
        // An F# list is empty exactly when its tail is null, so this branch runs only when no
        // usable rule survives normalize.
        if (normalized.TailOrNull == null)
        {
            // A null legacy list counts as empty; blank entries are filtered out but the rest stay
            // untrimmed, so ["*.tmp"; "  "] becomes [exclude "*.tmp"].
            FSharpList<string> l = legacyExcludes ?? FSharpList<string>.Empty;
            return ListModule.Map<string, IntakeRule>(
                ExcludeRuleFactory.Instance,
                ListModule.Filter<string>(NonBlankPatternFilter.Instance, l));
        }
        return normalized;
    }

    /// Explicit clear-then-re-add for a reset: drop every exclude rule from
    /// the normalized current rules and put a fresh exclude rule per
    /// non-blank default ahead of the surviving (hint) rules. Empty
    /// current + defaults = [exclude A; exclude B].
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpList<IntakeRule> replaceExcludes(FSharpList<IntakeRule> rules, FSharpList<string> excludes)
    {
        // Blank defaults are dropped and the rest are kept as given, producing new exclude rules
        // in the same order as excludes.
        FSharpList<IntakeRule> synthesized = ListModule.Map<string, IntakeRule>(
            LegacyExcludeRuleFactory.Instance,
            ListModule.Filter<string>(NonBlankExcludeFilter.Instance, excludes));
        // After normalize only exclude and hint rules remain, so this keeps the hint rules in
        // their current order.
        FSharpList<IntakeRule> survivors = ListModule.Filter<IntakeRule>(
            NonExcludeRuleFilter.Instance, normalize(rules));
        // Example: current [exclude "X"; hint "Y" Dark] with defaults ["A"; " "] gives [exclude
        // "A"; hint "Y" Dark]. Because the excludes come first, they win over the hints under
        // first-match-wins.
        return Operators.op_Append<IntakeRule>(synthesized, survivors);
    }

    // -- glob compiler ------------------------------------------------

    /// Translate a wildcard glob over a whole path into an anchored,
    /// case-insensitive regex: '*' matches any run, '?' one character,
    /// everything else is literal. None if the regex does not compile.
    /// No path normalization.
    internal static FSharpOption<Regex> compileGlob(string pattern)
    {
        // Only the ends are trimmed; inner spaces stay literal characters of the glob.
        string p = pattern.Trim();
        // Each character maps to a regex fragment and the fragments are joined; for example
        // "*.fit" becomes ".*\.fit".
        string body = StringModule.Concat("", SeqModule.Map<char, string>(GlobCharTranslator.Instance, p));
        try
        {
            // The ^ and $ anchors force the glob to cover the whole path, so "*.fit" does not
            // match "a.fits"; IgnoreCase with CultureInvariant lets "*.FIT" match "x.fit".
            return FSharpOption<Regex>.Some(new Regex(
                "^" + body + "$",
                RegexOptions.CultureInvariant | RegexOptions.IgnoreCase));
        }
        catch (Exception)
        {
            // Any construction failure becomes None, and RuleCompiler then drops the rule.
            return null;
        }
    }

    // -- compile + decide (first-match-wins) ---------------------------

    /// Compile an ordered rule list; unusable rules (blank pattern, bad
    /// glob) are dropped, and any action other than hint excludes. FIRST
    /// match wins (rules are hand-ordered by the operator; there is no
    /// specificity logic); no rules or no match → None.
    public static FSharpFunc<string, FSharpOption<Verdict>> compile(FSharpList<IntakeRule> rules)
    {
        // Rules are compiled in order and unusable ones are dropped. The input is not normalized
        // here, so action trimming and the subtype check apply only if normalize ran first.
        FSharpList<Tuple<Regex, Verdict>> compiled =
            ListModule.Choose<IntakeRule, Tuple<Regex, Verdict>>(RuleCompiler.Instance, rules);
        if (compiled.TailOrNull == null)
        {
            // With no usable rule, the shared lookup returns None for every path without scanning
            // anything.
            return NoMatchVerdictLookup.Instance;
        }
        // Otherwise the lookup captures the compiled list once, so each path query reuses the
        // regexes instead of rebuilding them.
        return new CompiledVerdictLookup(compiled);
    }

    /// Boolean projection of compile: true when the first matching rule
    /// excludes the path.
    public static FSharpFunc<string, bool> compileExclusion(FSharpList<IntakeRule> rules)
    {
        // compile does the rule work once; the predicate only interprets each lookup result.
        FSharpFunc<string, FSharpOption<Verdict>> verdict = compile(rules);
        // True only for Some Exclude: a path whose first match is a hint, or that matches nothing,
        // is not excluded.
        return new ExclusionPredicate(verdict);
    }

    /// Verdict for a path under the rule stack: exclude it, or hint the
    /// subtype resolved at compile time.
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class Verdict : IEquatable<Verdict>, IStructuralEquatable, IComparable<Verdict>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Exclude carries no data, so the Exclude property hands out this one shared instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Verdict _unique_Exclude = new _Exclude();

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Verdict))]
        [DebuggerNonUserCode]
        internal Verdict()
        {
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Verdict Exclude
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Exclude;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsExclude
        {
            [DebuggerNonUserCode]
            get
            {
                // A type test rather than a reference comparison, so any _Exclude instance counts.
                return this is _Exclude;
            }
        }

        /// <summary>
        /// Stores the subtype as given; RuleCompiler passes "" when the rule had no subtype.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static Verdict NewHint(string _subtype)
        {
            return new Hint(_subtype);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsHint
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Hint;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Exclude is case 0 and Hint is case 1; CompareTo and Equals check this tag before
                // anything else.
                if (this is Hint)
                {
                    return 1;
                }
                return 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Renders the verdict with F# structured %A formatting for the DebuggerDisplay
            // attribute.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Verdict, string>>(
                new PrintfFormat<FSharpFunc<Verdict, string>, Unit, string, string, string>(
                    "%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Uses the same F# structured %A formatting mechanism as the debugger view.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Verdict, string>>(
                new PrintfFormat<FSharpFunc<Verdict, string>, Unit, string, string, Verdict>(
                    "%+A")).Invoke(this);
        }

        public int CompareTo(Verdict obj)
        {
            // Any verdict sorts after null.
            if (obj == null)
            {
                return 1;
            }
            int thisTag = Tag;
            int objTag = obj.Tag;
            if (thisTag != objTag)
            {
                // The tags differ by one, so Exclude (0) sorts before Hint (1): Exclude compared
                // with Hint gives -1.
                return thisTag - objTag;
            }
            if (this is Hint hint && obj is Hint other)
            {
                // Two hints are ordered by an ordinal comparison of their subtypes, so "Dark"
                // sorts before "Flat" and upper-case letters before lower-case ones.
                return string.CompareOrdinal(hint._subtype, other._subtype);
            }
            // Two Excludes compare as equal.
            return 0;
        }

        public int CompareTo(object obj)
        {
            // The object overloads cast and delegate to the typed one; the comparer argument is
            // not consulted.
            return CompareTo((Verdict)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareTo((Verdict)obj);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is Hint hint)
            {
                int hash = 1;
                string subtype = hint._subtype;
                int subtypeHash = subtype == null ? 0 : subtype.GetHashCode();
                // Hash starts at 1 and (1 << 6) + (1 >> 2) is 64, so a hint hashes to the fixed
                // constant plus 64 plus its subtype's string hash.
                hash = -1640531527 + (subtypeHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            // Every Exclude hashes to 0.
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Passes F#'s generic equality comparer, though that argument does not affect the
            // result.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Verdict obj, IEqualityComparer comp)
        {
            // The comparer is ignored and equality delegates to the typed overload.
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (obj is Verdict verdict)
            {
                return Equals(verdict, comp);
            }
            return false;
        }

        public bool Equals(Verdict obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Different cases are never equal, so no hint equals Exclude.
            if (Tag != obj.Tag)
            {
                return false;
            }
            if (this is Hint hint && obj is Hint other)
            {
                // string.Equals is ordinal and case-sensitive, so Hint "Dark" differs from Hint
                // "dark"; normalizeSubtype fixes the spelling for this reason.
                return string.Equals(hint._subtype, other._subtype);
            }
            // Both are Exclude, which carries no data.
            return true;
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is Verdict other)
            {
                return Equals(other);
            }
            return false;
        }

        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ExcludeDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _Exclude : Verdict
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Verdict))]
            [DebuggerNonUserCode]
            internal _Exclude()
            {
            }
        }

        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(HintDebugProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Hint : Verdict
        {
            /// <summary>
            /// The subtype string, exposed read-only through the subtype property.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _subtype;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Verdict))]
            [DebuggerNonUserCode]
            internal Hint(string _subtype)
            {
                this._subtype = _subtype;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string subtype
            {
                [DebuggerNonUserCode]
                get
                {
                    return _subtype;
                }
            }
        }

        /// <summary>
        /// Debugger proxies for each case: the Hint proxy shows the subtype, and the Exclude proxy
        /// shows nothing.
        /// </summary>
        [SpecialName]
        internal class ExcludeDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal _Exclude _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Verdict))]
            [DebuggerNonUserCode]
            public ExcludeDebugProxy(_Exclude obj)
            {
                _obj = obj;
            }
        }

        [SpecialName]
        internal class HintDebugProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Hint _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Verdict))]
            [DebuggerNonUserCode]
            public HintDebugProxy(Hint obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string subtype
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._subtype;
                }
            }
        }
    }

    [Serializable]
    internal sealed class RuleNormalizer : FSharpFunc<IntakeRule, FSharpOption<IntakeRule>>
    {
        /// <summary>
        /// Stateless singleton that normalize passes to List.choose.
        /// </summary>
        internal static readonly RuleNormalizer Instance = new RuleNormalizer();

        [DebuggerNonUserCode]
        internal RuleNormalizer()
        {
        }

        public override FSharpOption<IntakeRule> Invoke(IntakeRule r)
        {
            // A null or whitespace-only pattern yields no rule, checked before any trimming.
            if (string.IsNullOrWhiteSpace(r.pattern))
            {
                return null;
            }
            string text = r.pattern.Trim();
            string action;
            if (r.action != null)
            {
                // A null action becomes "", which falls through to the final drop.
                action = r.action.Trim().ToLowerInvariant();
            }
            else
            {
                action = "";
            }
            // Exclude rules are rebuilt with a None subtype, discarding any subtype the operator
            // typed.
            if (string.Equals(action, ActionExclude))
            {
                return FSharpOption<IntakeRule>.Some(
                    new IntakeRule(text, ActionExclude, FSharpOption<string>.None));
            }
            if (string.Equals(action, ActionHint))
            {
                // Example: action " Hint " with subtype Some " light " becomes hint with Some
                // "Light"; a subtype of None or "Dusk" drops the rule.
                FSharpOption<string> value = normalizeSubtype(r.subtype);
                if (value is not null)
                {
                    return FSharpOption<IntakeRule>.Some(
                        new IntakeRule(text, ActionHint, FSharpOption<string>.Some(value.Value)));
                }
                return null;
            }
            // Any other action, including a blank one, drops the rule.
            return null;
        }
    }

    [Serializable]
    internal sealed class ExcludePatternSelector : FSharpFunc<IntakeRule, FSharpOption<string>>
    {
        internal static readonly ExcludePatternSelector Instance = new ExcludePatternSelector();

        [DebuggerNonUserCode]
        internal ExcludePatternSelector()
        {
        }

        public override FSharpOption<string> Invoke(IntakeRule r)
        {
            // Ordinal exact match on the lower-case literal.
            if (string.Equals(r.action, ActionExclude))
            {
                return FSharpOption<string>.Some(r.pattern);
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class ExcludeRuleFactory : FSharpFunc<string, IntakeRule>
    {
        internal static readonly ExcludeRuleFactory Instance = new ExcludeRuleFactory();

        [DebuggerNonUserCode]
        internal ExcludeRuleFactory()
        {
        }

        public override IntakeRule Invoke(string pattern)
        {
            // The pattern is used as given; migrate has already removed blank entries but does not
            // trim.
            return new IntakeRule(pattern, ActionExclude, FSharpOption<string>.None);
        }
    }

    [Serializable]
    internal sealed class NonBlankPatternFilter : FSharpFunc<string, bool>
    {
        internal static readonly NonBlankPatternFilter Instance = new NonBlankPatternFilter();

        [DebuggerNonUserCode]
        internal NonBlankPatternFilter()
        {
        }

        public override bool Invoke(string x)
        {
            // Rejects null, empty and whitespace-only strings.
            return !string.IsNullOrWhiteSpace(x);
        }
    }

    [Serializable]
    internal sealed class LegacyExcludeRuleFactory : FSharpFunc<string, IntakeRule>
    {
        internal static readonly LegacyExcludeRuleFactory Instance = new LegacyExcludeRuleFactory();

        [DebuggerNonUserCode]
        internal LegacyExcludeRuleFactory()
        {
        }

        public override IntakeRule Invoke(string pattern)
        {
            // Same shape as ExcludeRuleFactory: exclude action, no subtype, pattern untrimmed.
            return new IntakeRule(pattern, ActionExclude, FSharpOption<string>.None);
        }
    }

    [Serializable]
    internal sealed class NonBlankExcludeFilter : FSharpFunc<string, bool>
    {
        internal static readonly NonBlankExcludeFilter Instance = new NonBlankExcludeFilter();

        [DebuggerNonUserCode]
        internal NonBlankExcludeFilter()
        {
        }

        public override bool Invoke(string x)
        {
            return !string.IsNullOrWhiteSpace(x);
        }
    }

    [Serializable]
    internal sealed class NonExcludeRuleFilter : FSharpFunc<IntakeRule, bool>
    {
        internal static readonly NonExcludeRuleFilter Instance = new NonExcludeRuleFilter();

        [DebuggerNonUserCode]
        internal NonExcludeRuleFilter()
        {
        }

        public override bool Invoke(IntakeRule r)
        {
            // Keeps every rule whose action is not exactly "exclude"; on normalized input that
            // means the hint rules.
            return !string.Equals(r.action, ActionExclude);
        }
    }

    [Serializable]
    internal sealed class GlobCharTranslator : FSharpFunc<char, string>
    {
        internal static readonly GlobCharTranslator Instance = new GlobCharTranslator();

        [DebuggerNonUserCode]
        internal GlobCharTranslator()
        {
        }

        public override string Invoke(char c)
        {
            // Only '*' and '?' are wildcards; the glob has no character classes and no escape
            // syntax.
            switch (c)
            {
                case '*':
                    return ".*";
                case '?':
                    return ".";
                default:
                    // Every other character, including regex metacharacters such as '.', '(' and
                    // '+', is escaped so it matches literally.
                    return Regex.Escape(c.ToString());
            }
        }
    }

    [Serializable]
    internal sealed class RuleCompiler : FSharpFunc<IntakeRule, FSharpOption<Tuple<Regex, Verdict>>>
    {
        internal static readonly RuleCompiler Instance = new RuleCompiler();

        [DebuggerNonUserCode]
        internal RuleCompiler()
        {
        }

        public override FSharpOption<Tuple<Regex, Verdict>> Invoke(IntakeRule r)
        {
            // Blank patterns are dropped here too, so compile also handles rules that skipped
            // normalize.
            if (string.IsNullOrWhiteSpace(r.pattern))
            {
                return null;
            }
            // compileGlob trims the pattern itself.
            FSharpOption<Regex> glob = compileGlob(r.pattern);
            if (glob is null)
            {
                return null;
            }
            Regex regex = glob.Value;
            Verdict verdict;
            // Only the exact action "hint" makes a hint; everything else, including unknown
            // actions, becomes Exclude.
            if (string.Equals(r.action, ActionHint))
            {
                FSharpOption<string> subtype = r.subtype;
                string hintSubtype;
                if (subtype is not null)
                {
                    hintSubtype = subtype.Value;
                }
                else
                {
                    // A hint without a subtype gets the empty string, which can happen only when
                    // the rule skipped normalize.
                    hintSubtype = "";
                }
                verdict = Verdict.NewHint(hintSubtype);
            }
            else
            {
                verdict = Verdict.Exclude;
            }
            return FSharpOption<Tuple<Regex, Verdict>>.Some(
                new Tuple<Regex, Verdict>(regex, verdict));
        }
    }

    [Serializable]
    internal sealed class NoMatchVerdictLookup : FSharpFunc<string, FSharpOption<Verdict>>
    {
        /// <summary>
        /// Shared lookup used when the compiled list is empty.
        /// </summary>
        internal static readonly NoMatchVerdictLookup Instance = new NoMatchVerdictLookup();

        [DebuggerNonUserCode]
        internal NoMatchVerdictLookup()
        {
        }

        public override FSharpOption<Verdict> Invoke(string path)
        {
            return null;
        }
    }

    [Serializable]
    internal sealed class PathMatchPredicate : FSharpFunc<Tuple<Regex, Verdict>, FSharpOption<Verdict>>
    {
        /// <summary>
        /// The path for one lookup; CompiledVerdictLookup creates a new predicate for each query.
        /// </summary>
        public string path;

        [DebuggerNonUserCode]
        internal PathMatchPredicate(string path)
        {
            this.path = path;
        }

        public override FSharpOption<Verdict> Invoke(Tuple<Regex, Verdict> entry)
        {
            Regex regex = entry.Item1;
            Verdict verdict = entry.Item2;
            // Each regex is anchored, so this is a whole-path match.
            if (regex.IsMatch(path))
            {
                return FSharpOption<Verdict>.Some(verdict);
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class CompiledVerdictLookup : FSharpFunc<string, FSharpOption<Verdict>>
    {
        public FSharpList<Tuple<Regex, Verdict>> compiled;

        [DebuggerNonUserCode]
        internal CompiledVerdictLookup(FSharpList<Tuple<Regex, Verdict>> compiled)
        {
            this.compiled = compiled;
        }

        public override FSharpOption<Verdict> Invoke(string path)
        {
            // List.tryPick stops at the first Some. With rules [exclude "*.tmp"; hint "*" Dark],
            // path "a.tmp" gets Exclude and "a.fit" gets Hint "Dark".
            return ListModule.TryPick<Tuple<Regex, Verdict>, Verdict>(
                new PathMatchPredicate(path), compiled);
        }
    }

    [Serializable]
    internal sealed class ExclusionPredicate : FSharpFunc<string, bool>
    {
        public FSharpFunc<string, FSharpOption<Verdict>> verdict;

        [DebuggerNonUserCode]
        internal ExclusionPredicate(FSharpFunc<string, FSharpOption<Verdict>> verdict)
        {
            this.verdict = verdict;
        }

        public override bool Invoke(string path)
        {
            FSharpOption<Verdict> v = verdict.Invoke(path);
            // F# generic equality compares the options structurally through Verdict.Equals, so
            // Some Exclude matches and any Hint does not.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<Verdict>>(v,
                FSharpOption<Verdict>.Some(Verdict.Exclude));
        }
    }
}
