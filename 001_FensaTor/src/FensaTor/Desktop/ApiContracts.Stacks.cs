using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// A calibration stack as the stacking code takes it: CreateStackApiRequest with the
    /// normalization and rejection flattened to their method names (fields gup..guw, the order of
    /// ApiContracts.SettingsComparers' comparers).
    /// </summary>
    public sealed partial class LocalStackRequest
    {
        public LocalStackRequest(string[] artifactIds, string biasSubtractionArtifactId, string skyBatch, string normalization,
            string rejection, string rejectionParams, string outputFormat, string subtype)
        {
            gup = artifactIds; guq = biasSubtractionArtifactId; gur = skyBatch; gus = normalization;
            gut = rejection; guu = rejectionParams; guv = outputFormat; guw = subtype;
        }

        public LocalStackRequest() { }

        /// <summary> Input artifact ids. </summary>
        public string[] gup { get; set; }
        /// <summary> Bias master (or frame) subtracted from every input, or null. </summary>
        public string guq { get; set; }
        /// <summary> Sky-flat batch label, or null. </summary>
        public string gur { get; set; }
        /// <summary> Normalization method (Integration.normalizeInPlace). </summary>
        public string gus { get; set; }
        /// <summary> Rejection method (Integration.combineChunkInto). </summary>
        public string gut { get; set; }
        /// <summary> Rejection parameters as JSON {low, high, maxIterations}, or null. </summary>
        public string guu { get; set; }
        /// <summary> Output format ("xisf"). </summary>
        public string guv { get; set; }
        /// <summary> Frame type of the inputs (Bias, Dark, Flat), from the group spec or the inputs. </summary>
        public string guw { get; set; }

        public string Normalization => gus;
        public string Rejection => gut;
    }

    /// <summary> Quality weighting asked for one integration; null members fall back to the stored layers. </summary>
    [CLIMutable]
    public sealed class IntegrationQualityBody
    {
        public IntegrationQualityBody(double? Fwhm, double? Hfr, double? Eccentricity, double? StarCount, double? Snr, double? Background,
            double? MinWeight, int? ItersMaybe, bool? ContributionValidation, bool? BestContiguous)
        {
            this.Fwhm = Fwhm; this.Hfr = Hfr; this.Eccentricity = Eccentricity; this.StarCount = StarCount; this.Snr = Snr;
            this.Background = Background; this.MinWeight = MinWeight; this.ItersMaybe = ItersMaybe;
            this.ContributionValidation = ContributionValidation; this.BestContiguous = BestContiguous;
        }

        public IntegrationQualityBody() { }

        public double? Fwhm { get; set; }
        public double? Hfr { get; set; }
        public double? Eccentricity { get; set; }
        public double? StarCount { get; set; }
        public double? Snr { get; set; }
        public double? Background { get; set; }
        public double? MinWeight { get; set; }
        public int? ItersMaybe { get; set; }
        public bool? ContributionValidation { get; set; }
        public bool? BestContiguous { get; set; }
    }

    /// <summary> One filter of a target to integrate, with the recipe it resolved to. </summary>
    [CLIMutable]
    public sealed class LocalIntegrateRequest
    {
        public LocalIntegrateRequest(string EquipmentGroupId, string ObjectName, string FilterName, string PixelsetMaybe, string GridStrategy,
            string RejectionMethod, string RejectionParams, string InterpolationMaybe, double? PixelrejectMinMaybe, IntegrationQualityBody Quality,
            bool? DisableAlignedStacking, bool? Denoise, bool? PixelRepair)
        {
            this.EquipmentGroupId = EquipmentGroupId; this.ObjectName = ObjectName; this.FilterName = FilterName;
            this.PixelsetMaybe = PixelsetMaybe; this.GridStrategy = GridStrategy; this.RejectionMethod = RejectionMethod;
            this.RejectionParams = RejectionParams; this.InterpolationMaybe = InterpolationMaybe; this.PixelrejectMinMaybe = PixelrejectMinMaybe;
            this.Quality = Quality; this.DisableAlignedStacking = DisableAlignedStacking; this.Denoise = Denoise; this.PixelRepair = PixelRepair;
        }

        public LocalIntegrateRequest() { }

        public string EquipmentGroupId { get; set; }
        public string ObjectName { get; set; }
        public string FilterName { get; set; }
        /// <summary> Ids of the lights to integrate (null: every usable light of the target and filter). </summary>
        public string PixelsetMaybe { get; set; }
        /// <summary> Normalization method. </summary>
        public string GridStrategy { get; set; }
        public string RejectionMethod { get; set; }
        public string RejectionParams { get; set; }
        public string InterpolationMaybe { get; set; }
        public double? PixelrejectMinMaybe { get; set; }
        public IntegrationQualityBody Quality { get; set; }
        public bool? DisableAlignedStacking { get; set; }
        public bool? Denoise { get; set; }
        public bool? PixelRepair { get; set; }
        /// <summary> Reference frame id; null: the target's reference. </summary>
        public string ReferenceId { get; set; }
    }

    /// <summary> The recipe the integration dialog starts from, and where it came from. </summary>
    public sealed class IntegrationRecipeResolveResponse
    {
        public IntegrationRecipeResolveResponse(IntegrationRecipeDto recipe, string source, string presetId)
        {
            Recipe = recipe; Source = source; PresetId = presetId;
        }

        public IntegrationRecipeDto Recipe { get; }
        /// <summary> lastUsed | preset | shipped. </summary>
        public string Source { get; }
        public string PresetId { get; }
    }

    /// <summary> One row of GET /stacks. </summary>
    public sealed class StackListItemDto
    {
        public StackListItemDto(string id, string status, string submittedAt, string equipmentGroupId, string sessionDate, string filter,
            int inputCount, string outputArtifactId, string outputPath, string previewArtifactId, string previewName, string referenceName, string error)
        {
            Id = id; Status = status; SubmittedAt = submittedAt; EquipmentGroupId = equipmentGroupId; SessionDate = sessionDate;
            Filter = filter; InputCount = inputCount; OutputArtifactId = outputArtifactId; OutputPath = outputPath;
            PreviewArtifactId = previewArtifactId; PreviewName = previewName; ReferenceName = referenceName; Error = error;
        }

        public string Id { get; }
        public string Status { get; }
        public string SubmittedAt { get; }
        public string EquipmentGroupId { get; }
        public string SessionDate { get; }
        public string Filter { get; }
        public int InputCount { get; }
        public string OutputArtifactId { get; }
        public string OutputPath { get; }
        public string PreviewArtifactId { get; }
        public string PreviewName { get; }
        public string ReferenceName { get; }
        public string Error { get; }
    }

    public sealed class StackListResponse
    {
        public StackListResponse(StackListItemDto[] items, string nextCursor) { Items = items; NextCursor = nextCursor; }

        public StackListItemDto[] Items { get; }
        public string NextCursor { get; }
    }

    /// <summary> A job as GET /stacks lists it: the job id is its submission time ("O"), as the activity list names it. </summary>
    public static StackListItemDto toStackListItem(StackTypes.StackJob job, FSharpOption<ArtifactRecord> output, FSharpOption<ArtifactRecord> preview, string referenceName)
    {
        string submitted = job.hew.ToString("O", System.Globalization.CultureInfo.InvariantCulture);
        return new StackListItemDto(submitted, StackTypes.StackJobStatusModule.wireTag(job.hec), submitted, job.hen,
            job.hem.HasValue ? job.hem.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : null,
            job.het, job.heu.Length, output?.Value.bux, job.OutputPath, preview?.Value.bux,
            preview == null ? null : System.IO.Path.GetFileName(preview.Value.buy), referenceName, job.Error);
    }
}

/// <summary> The integration-quality settings of a target (and filter), with the layer they came from. </summary>
public sealed class IntegrationQualityConfigDto
{
    public IntegrationQualityConfigDto(string equipmentGroupId, string objectName, string filter, IntegrationQualitySettingsDto settings,
        string source, bool hasFilterOverride, bool hasTargetOverride)
    {
        EquipmentGroupId = equipmentGroupId; ObjectName = objectName; Filter = filter; Settings = settings; Source = source;
        HasFilterOverride = hasFilterOverride; HasTargetOverride = hasTargetOverride;
    }

    public string EquipmentGroupId { get; }
    public string ObjectName { get; }
    public string Filter { get; }
    public IntegrationQualitySettingsDto Settings { get; }
    /// <summary> filter | target | rig | default. </summary>
    public string Source { get; }
    public bool HasFilterOverride { get; }
    public bool HasTargetOverride { get; }
}

/// <summary> Values of one finished integration, handed to the stack-values sink (telemetry). </summary>
public sealed class StackValues
{
    public StackValues(string objectName, string filter, int frames, int width, int height, string outputPath, long elapsedMs)
    {
        ObjectName = objectName; Filter = filter; Frames = frames; Width = width; Height = height; OutputPath = outputPath; ElapsedMs = elapsedMs;
    }

    public string ObjectName { get; }
    public string Filter { get; }
    public int Frames { get; }
    public int Width { get; }
    public int Height { get; }
    public string OutputPath { get; }
    public long ElapsedMs { get; }
}
