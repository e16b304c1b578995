/*
 * Provides StackService's function objects for formatting text, reading optional fields from
 * source metadata and artifact records, writing per-source keywords, substituting template
 * variables and listing tile cache paths. The formatter wrappers take a curried function one
 * argument at a time, wrapping each partial result in the next wrapper until a double produces the
 * string. The selector singletons each read one optional field, so a caller can pass them as plain
 * functions. TileCachePathSequence is a resumable lazy sequence whose StateIndex carries progress
 * between GenerateNext calls, and WarmTilesStateMachine2 holds the fields an async tile-warming
 * task keeps across awaits.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Globalization;
namespace FensaTor.Desktop
{
  public static partial class StackService
  {
    /// <summary>
    /// Applies the int argument to the wrapped function and hands the remaining double stage to
    /// StackService.DoubleToStringRelay; no value is changed on the way.
    /// </summary>
    [Serializable]
    internal sealed class IntArgFormatter : FSharpFunc<int, FSharpFunc<double, string>>
    {
      /// <summary>
      /// The curried function being wrapped; it must be set before Invoke, which calls it without a
      /// null check.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<double, string>> Inner;
      [DebuggerNonUserCode]
      internal IntArgFormatter(FSharpFunc<int, FSharpFunc<double, string>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Takes the int argument and returns a function that still expects the double.
      /// </summary>
      public override FSharpFunc<double, string> Invoke(int arg20)
      {
        FSharpFunc<double, string> arg21 = this.Inner.Invoke(arg20);
        return new StackService.DoubleToStringRelay(arg21);
      }
    }
    /// <summary>
    /// First stage of a two-int formatter chain: each Invoke consumes one int and wraps what is
    /// left in IntArgFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntPairArgFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> Inner;
      [DebuggerNonUserCode]
      internal IntPairArgFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// After this call one int and the double are still unapplied; IntArgFormatter takes the next
      /// int.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<double, string>> Invoke(int arg10)
      {
        FSharpFunc<int, FSharpFunc<double, string>> arg21 = this.Inner.Invoke(arg10);
        return new StackService.IntArgFormatter(arg21);
      }
    }
    /// <summary>
    /// Last stage of the string/int/int/double chain; Invoke applies the double and returns the
    /// finished text.
    /// </summary>
    [Serializable]
    internal sealed class DoubleArgFormatter : FSharpFunc<double, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, string> Inner;
      [DebuggerNonUserCode]
      internal DoubleArgFormatter(FSharpFunc<double, string> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Passes the double straight through, so the string returned is exactly what the wrapped
      /// function produces.
      /// </summary>
      public override string Invoke(double arg40)
      {
        return this.Inner.Invoke(arg40);
      }
    }
    /// <summary>
    /// Consumes the second int of the DecFormatter chain and wraps the double stage in
    /// DoubleArgFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntDoubleArgFormatter : FSharpFunc<int, FSharpFunc<double, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<double, string>> Inner;
      [DebuggerNonUserCode]
      internal IntDoubleArgFormatter(FSharpFunc<int, FSharpFunc<double, string>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Partial application only; no formatting happens until the double arrives.
      /// </summary>
      public override FSharpFunc<double, string> Invoke(int arg30)
      {
        FSharpFunc<double, string> arg21 = this.Inner.Invoke(arg30);
        return new StackService.DoubleArgFormatter(arg21);
      }
    }
    /// <summary>
    /// Consumes the first int of the DecFormatter chain and passes the rest to
    /// IntDoubleArgFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntPairDoubleFormatter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> Inner;
      [DebuggerNonUserCode]
      internal IntPairDoubleFormatter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<int, FSharpFunc<double, string>> Invoke(int arg20)
      {
        FSharpFunc<int, FSharpFunc<double, string>> arg21 = this.Inner.Invoke(arg20);
        return new StackService.IntDoubleArgFormatter(arg21);
      }
    }
    /// <summary>
    /// Entry point of a four-argument chain (string, int, int, double). A call such as
    /// f.Invoke(s).Invoke(a).Invoke(b).Invoke(x) goes through DecFormatter, IntPairDoubleFormatter,
    /// IntDoubleArgFormatter and DoubleArgFormatter in turn before the wrapped function yields the
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class DecFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>> Inner;
      [DebuggerNonUserCode]
      internal DecFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the string argument; the two ints and the double are still pending.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>> arg21 = this.Inner.Invoke(arg10);
        return new StackService.IntPairDoubleFormatter(arg21);
      }
    }
    /// <summary>
    /// Returns the source's DateObs unchanged, with None when it is absent; one shared Instance
    /// serves every caller because the object holds no state.
    /// </summary>
    [Serializable]
    internal sealed class EndTimeSelector : FSharpFunc<StackService.SourceMetaLike, FSharpOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal EndTimeSelector()
      {
      }
      public override FSharpOption<DateTime> Invoke(StackService.SourceMetaLike s)
      {
        return s.DateObs;
      }
      internal static readonly StackService.EndTimeSelector Instance = new StackService.EndTimeSelector();
    }
    /// <summary>
    /// Computes DateObs plus ExposureTime, treating a missing exposure as zero seconds.
    /// </summary>
    [Serializable]
    internal sealed class EndTimeOffsetSelector : FSharpFunc<StackService.SourceMetaLike, FSharpOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal EndTimeOffsetSelector()
      {
      }
      /// <summary>
      /// Example: DateObs 22:00:00 with ExposureTime 300 gives 22:05:00; with no exposure it gives
      /// 22:00:00.
      /// </summary>
      public override FSharpOption<DateTime> Invoke(StackService.SourceMetaLike s)
      {
        FSharpOption<DateTime> fsOption = s.DateObs;
        // Without a start time there is nothing to offset, so the result is None whether or not an
        // exposure is known.
        if (fsOption == null)
          return null;
        FSharpOption<DateTime> fsOption1 = fsOption;
        DateTime utc = fsOption1.Value;
        FSharpOption<double> fsOption2 = s.ExposureTime;
        DateTime dateTime;
        if (fsOption2 == null)
        {
          dateTime = utc;
        }
        else
        {
          FSharpOption<double> fsOption3 = fsOption2;
          // AddSeconds takes fractional values, so an exposure of 0.5 adds half a second; a
          // negative exposure moves the time earlier.
          dateTime = utc.AddSeconds(fsOption3.Value);
        }
        return FSharpOption<DateTime>.Some(dateTime);
      }
      internal static readonly StackService.EndTimeOffsetSelector Instance = new StackService.EndTimeOffsetSelector();
    }
    /// <summary>
    /// Returns the source's ExposureTime as is; None passes through.
    /// </summary>
    [Serializable]
    internal sealed class OffsetSecondsSelector : FSharpFunc<StackService.SourceMetaLike, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal OffsetSecondsSelector()
      {
      }
      public override FSharpOption<double> Invoke(StackService.SourceMetaLike s)
      {
        return s.ExposureTime;
      }
      internal static readonly StackService.OffsetSecondsSelector Instance = new StackService.OffsetSecondsSelector();
    }
    /// <summary>
    /// Returns SessionDate, which is a separate field from the DateObs used by the two selectors
    /// above.
    /// </summary>
    [Serializable]
    internal sealed class EpochTimeSelector : FSharpFunc<StackService.SourceMetaLike, FSharpOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal EpochTimeSelector()
      {
      }
      public override FSharpOption<DateTime> Invoke(StackService.SourceMetaLike s)
      {
        return s.SessionDate;
      }
      internal static readonly StackService.EpochTimeSelector Instance = new StackService.EpochTimeSelector();
    }
    /// <summary>
    /// Adds the keyword group for one source frame to a shared keyword list; Invoke takes the
    /// source's index and its metadata together.
    /// </summary>
    [Serializable]
    internal sealed class SourceKeywordWriter : OptimizedClosures.FSharpFunc<int, StackService.SourceMetaLike, Unit>
    {
      /// <summary>
      /// Read by source index; an index past the end of this array just means no weight keyword for
      /// that source.
      /// </summary>
      public double[] sourceWeights;
      /// <summary>
      /// Read by source index in the same way as sourceWeights, for the completeness keyword.
      /// </summary>
      public string[] sourceCompleteness;
      /// <summary>
      /// Shared output list that every Invoke appends to, so the keywords appear in the order the
      /// sources are visited.
      /// </summary>
      public List<XisfLib.Core.XisfCoreElement> keywords;
      [DebuggerNonUserCode]
      internal SourceKeywordWriter(double[] sourceWeights, string[] sourceCompleteness, List<XisfLib.Core.XisfCoreElement> keywords)
      {
        this.sourceWeights = sourceWeights;
        this.sourceCompleteness = sourceCompleteness;
        this.keywords = keywords;
      }
      /// <summary>
      /// i selects the entries in sourceWeights and sourceCompleteness, s supplies the file name
      /// and artifact id.
      /// </summary>
      public override Unit Invoke(int i, StackService.SourceMetaLike s)
      {
        List<XisfLib.Core.XisfCoreElement> keywords = this.keywords;
        string first = "EFSRC";
        string second = "EFSRCID";
        string description = "source frame";
        // Only the file name goes into the keyword: a path such as "D:\\raw\\light_001.fits"
        // becomes "light_001.fits", and a missing name stays None.
        FSharpOption<string> fsOption = s.OriginalFileName;
        FSharpOption<string> fsOption1;
        if (fsOption == null)
        {
          fsOption1 = null;
        }
        else
        {
          FSharpOption<string> fsOption2 = fsOption;
          string v = fsOption2.Value;
          fsOption1 = FSharpOption<string>.Some(Path.GetFileName(v));
        }
        // Always written for each source, before the optional weight and completeness keywords.
        StackService.AddMasterKeywords(keywords, first, second, description, fsOption1, s.ArtifactId);
        // The bounds check lets the weight array be shorter than the source list without throwing;
        // a missing index leaves the keyword out, not set to zero.
        if (i < this.sourceWeights.Length)
          StackService.AddNumericKeyword(this.keywords, "EFSRCW", this.sourceWeights[i], "source quality weight");
        // Same bounds rule: with three sources and two completeness entries, the third source gets
        // no EFSRCC keyword.
        if (i < this.sourceCompleteness.Length)
          StackService.AddStringKeyword(this.keywords, "EFSRCC", this.sourceCompleteness[i], "source calibration completeness");
        // A null return serves as F#'s unit value.
        return null;
      }
    }
    /// <summary>
    /// Checks whether a completeness value is exactly "full".
    /// </summary>
    [Serializable]
    internal sealed class FullCompletenessPredicate : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal FullCompletenessPredicate()
      {
      }
      /// <summary>
      /// Ordinal and case-sensitive: "Full" and null both give false.
      /// </summary>
      public override bool Invoke(string c)
      {
        return string.Equals(c, "full");
      }
      internal static readonly StackService.FullCompletenessPredicate Instance = new StackService.FullCompletenessPredicate();
    }
    /// <summary>
    /// Match evaluator for a regex replacement: group 1 is text kept in front of the value and
    /// group 2 is the variable name looked up in vars.
    /// </summary>
    [Serializable]
    internal sealed class VariableReplacer
    {
      public FSharpMap<string, string> vars;
      public VariableReplacer(FSharpMap<string, string> vars)
      {
        this.vars = vars;
      }
      /// <summary>
      /// Example: with vars {"FILTER" -&gt; "Ha"}, a match whose groups are "_" and "FILTER"
      /// becomes "_" followed by sanitizeValue("Ha").
      /// </summary>
      internal string Invoke(System.Text.RegularExpressions.Match m)
      {
        string str1 = m.Groups[1].Value;
        string str2 = m.Groups[2].Value;
        // TryFind gives None for a name not in the map, so unknown variables fall through to the
        // empty result.
        FSharpOption<string> fsOption = this.vars.TryFind(str2);
        if (fsOption != null)
        {
          FSharpOption<string> fsOption1 = fsOption;
          // An empty value counts as absent, so its prefix is not left behind on its own.
          if (!string.Equals(fsOption1.Value, ""))
          {
            string v = fsOption1.Value;
            return $"{str1}{StackService.sanitizeValue(v)}";
          }
        }
        // The whole match, prefix included, is removed when the variable is missing or empty.
        return "";
      }
    }
    /// <summary>
    /// Returns the record's bwq field as is; None passes through.
    /// </summary>
    [Serializable]
    internal sealed class RecordTimeSelector : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal RecordTimeSelector()
      {
      }
      public override FSharpOption<DateTime> Invoke(ArtifactRecord r)
      {
        return r.bwq;
      }
      internal static readonly StackService.RecordTimeSelector Instance = new StackService.RecordTimeSelector();
    }
    /// <summary>
    /// Reads the same bwq field as RecordTimeSelector.
    /// </summary>
    [Serializable]
    internal sealed class RecordTimestampSelector : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
      [DebuggerNonUserCode]
      internal RecordTimestampSelector()
      {
      }
      public override FSharpOption<DateTime> Invoke(ArtifactRecord r)
      {
        return r.bwq;
      }
      internal static readonly StackService.RecordTimestampSelector Instance = new StackService.RecordTimestampSelector();
    }
    /// <summary>
    /// This selector and the other ArtifactRecord selectors below each return one optional field,
    /// leaving None untouched, through a shared stateless Instance.
    /// </summary>
    [Serializable]
    internal sealed class ExposureSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal ExposureSelector()
      {
      }
      public override FSharpOption<double> Invoke(ArtifactRecord r)
      {
        return r.bvz;
      }
      internal static readonly StackService.ExposureSelector Instance = new StackService.ExposureSelector();
    }
    [Serializable]
    internal sealed class GainSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal GainSelector()
      {
      }
      public override FSharpOption<double> Invoke(ArtifactRecord r)
      {
        return r.bwg;
      }
      internal static readonly StackService.GainSelector Instance = new StackService.GainSelector();
    }
    [Serializable]
    internal sealed class OffsetSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal OffsetSelector()
      {
      }
      public override FSharpOption<double> Invoke(ArtifactRecord r)
      {
        return r.bvl;
      }
      internal static readonly StackService.OffsetSelector Instance = new StackService.OffsetSelector();
    }
    /// <summary>
    /// Returns bvd wrapped in Some.
    /// </summary>
    [Serializable]
    internal sealed class NameSelector : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal NameSelector()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        // The value is wrapped without a check, so the result is Some even when bvd is null.
        return FSharpOption<string>.Some(r.bvd);
      }
      internal static readonly StackService.NameSelector Instance = new StackService.NameSelector();
    }
    [Serializable]
    internal sealed class StringSelectorU : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal StringSelectorU()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        return r.bvu;
      }
      internal static readonly StackService.StringSelectorU Instance = new StackService.StringSelectorU();
    }
    [Serializable]
    internal sealed class DoubleSelectorW : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal DoubleSelectorW()
      {
      }
      public override FSharpOption<double> Invoke(ArtifactRecord r)
      {
        return r.bvw;
      }
      internal static readonly StackService.DoubleSelectorW Instance = new StackService.DoubleSelectorW();
    }
    [Serializable]
    internal sealed class DoubleSelectorX : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
      [DebuggerNonUserCode]
      internal DoubleSelectorX()
      {
      }
      public override FSharpOption<double> Invoke(ArtifactRecord r)
      {
        return r.bvx;
      }
      internal static readonly StackService.DoubleSelectorX Instance = new StackService.DoubleSelectorX();
    }
    [Serializable]
    internal sealed class StringSelectorY : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal StringSelectorY()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        return r.bvy;
      }
      internal static readonly StackService.StringSelectorY Instance = new StackService.StringSelectorY();
    }
    /// <summary>
    /// Turns the optional int bwa into optional text; None stays None.
    /// </summary>
    [Serializable]
    internal sealed class IntSelectorA : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal IntSelectorA()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        FSharpOption<int> fsOption = r.bwa;
        if (fsOption == null)
          return null;
        FSharpOption<int> fsOption1 = fsOption;
        int v = fsOption1.Value;
        // Invariant culture makes the text independent of the current culture; for example, -5
        // always prints with a plain hyphen-minus.
        return FSharpOption<string>.Some(v.ToString(null, CultureInfo.InvariantCulture));
      }
      internal static readonly StackService.IntSelectorA Instance = new StackService.IntSelectorA();
    }
    /// <summary>
    /// Same conversion as IntSelectorA, applied to bwb.
    /// </summary>
    [Serializable]
    internal sealed class IntSelectorB : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal IntSelectorB()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        FSharpOption<int> fsOption = r.bwb;
        if (fsOption == null)
          return null;
        FSharpOption<int> fsOption1 = fsOption;
        int v = fsOption1.Value;
        return FSharpOption<string>.Some(v.ToString(null, CultureInfo.InvariantCulture));
      }
      internal static readonly StackService.IntSelectorB Instance = new StackService.IntSelectorB();
    }
    [Serializable]
    internal sealed class StringSelectorO : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal StringSelectorO()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        return r.bvo;
      }
      internal static readonly StackService.StringSelectorO Instance = new StackService.StringSelectorO();
    }
    [Serializable]
    internal sealed class StringSelectorN : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal StringSelectorN()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        return r.bvn;
      }
      internal static readonly StackService.StringSelectorN Instance = new StackService.StringSelectorN();
    }
    /// <summary>
    /// Same conversion as IntSelectorA, applied to bwi.
    /// </summary>
    [Serializable]
    internal sealed class IntSelectorI : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal IntSelectorI()
      {
      }
      public override FSharpOption<string> Invoke(ArtifactRecord r)
      {
        FSharpOption<int> fsOption = r.bwi;
        if (fsOption == null)
          return null;
        FSharpOption<int> fsOption1 = fsOption;
        int v = fsOption1.Value;
        return FSharpOption<string>.Some(v.ToString(null, CultureInfo.InvariantCulture));
      }
      internal static readonly StackService.IntSelectorI Instance = new StackService.IntSelectorI();
    }
    /// <summary>
    /// Wraps File.Exists so it can be passed as a function.
    /// </summary>
    [Serializable]
    internal sealed class FileExistsPredicate2 : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal FileExistsPredicate2()
      {
      }
      /// <summary>
      /// File.Exists returns false, without throwing, for a null, empty or invalid path and for a
      /// file it cannot access.
      /// </summary>
      public override bool Invoke(string path)
      {
        return System.IO.File.Exists(path);
      }
      internal static readonly StackService.FileExistsPredicate2 Instance = new StackService.FileExistsPredicate2();
    }
    /// <summary>
    /// Lazily yields one tile cache path per (column, row) pair, going through every row of column
    /// 0, then column 1, and so on. Example: ColumnCount 2 and RowCount 3 yield six paths in the
    /// order (0,0), (0,1), (0,2), (1,0), (1,1), (1,2). A count of zero or less gives an empty
    /// range, so no paths are produced.
    /// </summary>
    [Serializable]
    internal sealed class TileCachePathSequence : GeneratedSequenceBase<string>
    {
      public string cacheDir;
      public string artifactId;
      /// <summary>
      /// Upper bound of the column range 0..ColumnCount-1, captured when the sequence is built.
      /// </summary>
      public int ColumnCount;
      public int RowCount;
      /// <summary>
      /// Column currently being walked; it is reset to 0 when its rows run out.
      /// </summary>
      public int column;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<int> columnEnumerator;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<int> rowEnumerator;
      /// <summary>
      /// Progress marker: 0 not started, 1 walking columns, 2 row range just opened, 3 a path has
      /// been yielded, 4 finished.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int StateIndex;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string current;
      public TileCachePathSequence(string cacheDir, string artifactId, int columnCount, int rowCount, int column, IEnumerator<int> columnEnumerator, IEnumerator<int> rowEnumerator, int stateIndex, string current)
      {
        this.cacheDir = cacheDir;
        this.artifactId = artifactId;
        this.ColumnCount = columnCount;
        this.RowCount = rowCount;
        this.column = column;
        this.columnEnumerator = columnEnumerator;
        this.rowEnumerator = rowEnumerator;
        this.StateIndex = stateIndex;
        this.current = current;
      }
      /// <summary>
      /// Returns 1 after storing a new path in current, and 0 when the sequence is exhausted; each
      /// call resumes from StateIndex.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<string> next)
      {
        // Both flags are taken from the state on entry, before this call changes StateIndex.
        bool skipRowMove = this.StateIndex == 2;
        bool columnsDone = this.StateIndex == 1;
        switch (this.StateIndex)
        {
          // First call: opens the column range; the loop below then opens the first column's rows.
          case 0:
            this.columnEnumerator = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.ColumnCount - 1).GetEnumerator();
            this.StateIndex = 1;
            break;
          // Already finished: every call after the end keeps returning 0 with no current value.
          case 4:
            this.current = null;
            return 0;
        }
        while (true)
        {
          // States 2 and 3 mean a row enumerator is open for this.column.
          if (this.StateIndex == 2 || this.StateIndex == 3)
          {
            // The third argument to tileCachePath is the constant 4 for every path.
            if (!skipRowMove && this.rowEnumerator.MoveNext())
            {
              int row = this.rowEnumerator.Current;
              this.StateIndex = 3;
              this.current = StackService.tileCachePath(this.cacheDir, this.artifactId, 4, this.column, row);
              return 1;
            }
            // Rows for this column are done: the row enumerator is disposed and cleared so Close
            // will not dispose it again, and control returns to the column step.
            skipRowMove = false;
            this.StateIndex = 1;
            LanguagePrimitives.IntrinsicFunctions.Dispose(this.rowEnumerator);
            this.rowEnumerator = null;
            this.column = 0;
          }
          // Running out of columns ends the sequence.
          if (columnsDone || !this.columnEnumerator.MoveNext())
            break;
          this.column = this.columnEnumerator.Current;
          // A new row range is opened for every column, so each column yields RowCount paths.
          this.rowEnumerator = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.RowCount - 1).GetEnumerator();
          this.StateIndex = 2;
        }
        // Final state: the column enumerator is released and later calls return 0 at once.
        this.StateIndex = 4;
        LanguagePrimitives.IntrinsicFunctions.Dispose(this.columnEnumerator);
        this.columnEnumerator = null;
        this.current = null;
        return 0;
      }
      /// <summary>
      /// Releases whatever enumerators the current state has open, inner rows before outer columns,
      /// until the state reaches 4.
      /// </summary>
      public override void Close()
      {
        Exception exception = null;
        // The loop repeats after a failed disposal; the state has already been moved on, so the
        // next pass reaches the next resource or finishes.
        while (this.StateIndex != 4)
        {
          try
          {
            if (this.StateIndex == 2 || this.StateIndex == 3)
            {
              this.StateIndex = 1;
              LanguagePrimitives.IntrinsicFunctions.Dispose(this.rowEnumerator);
            }
            if (this.StateIndex == 1)
            {
              this.StateIndex = 4;
              LanguagePrimitives.IntrinsicFunctions.Dispose(this.columnEnumerator);
            }
            this.StateIndex = 4;
            this.current = null;
          }
          catch (Exception ex)
          {
            // Only the most recent failure is kept; it is rethrown once every resource has been
            // handled.
            exception = ex;
          }
        }
        if (exception != null)
          throw exception;
      }
      /// <summary>
      /// Tells the sequence runtime whether Close has work to do: true only in states 1 to 3, where
      /// an enumerator may be open.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          switch (this.StateIndex)
          {
            case 0:
              return false;
            case 1:
              return true;
            case 2:
              return true;
            case 3:
              return true;
            case 4:
              return false;
            default:
              return true;
          }
        }
      }
      [DebuggerNonUserCode]
      public override string LastGenerated
      {
        get
        {
          return this.current;
        }
      }
      /// <summary>
      /// Starts a new walk from state 0 with the same cache directory, artifact id and sizes, so
      /// enumerating again never shares progress with an earlier run.
      /// </summary>
      [DebuggerNonUserCode]
      public override IEnumerator<string> GetFreshEnumerator()
      {
        return new StackService.TileCachePathSequence(this.cacheDir, this.artifactId, this.ColumnCount, this.RowCount, 0, null, null, 0, null);
      }
    }
    internal partial struct WarmTilesStateMachine2 : IAsyncStateMachine, IResumableStateMachine<TaskStateMachineData<Unit>>
    {
      /// <summary>
      /// Result and builder data for the running task, exposed through the IResumableStateMachine
      /// Data property.
      /// </summary>
      public TaskStateMachineData<Unit> Data;
      /// <summary>
      /// Records where execution resumes after an await completes.
      /// </summary>
      public int ResumptionPoint;
      public TileService tiles;
      public StackTypes.StackJob job;
      public CancellationToken ct;
      /// <summary>
      /// A shared mutable cell, so increments made here are seen by any other code holding the same
      /// reference.
      /// </summary>
      public FSharpRef<int> warmedCount;
      public string artifactId;
      /// <summary>
      /// Kept in a field so an await that cannot finish at once can be resumed later.
      /// </summary>
      public TaskAwaiter<Unit> awaiter;
      /// <summary>
      /// Explicit interface members expose the fields to the resumable-code machinery without
      /// making them part of the struct's own surface.
      /// </summary>
      int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint
      {
        get
        {
          return this.ResumptionPoint;
        }
      }
      TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
      {
        get
        {
          return this.Data;
        }
        set
        {
          this.Data = value;
        }
      }
    }
  }
}
