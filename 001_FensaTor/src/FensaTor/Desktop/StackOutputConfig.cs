/*
 * Reads and writes four output path templates (bias, dark, flat and light) as JSON in the app data
 * directory. It fills any blank template with a default rooted in the user's Pictures folder. load
 * reads the file, or creates it with defaults when it does not exist, then passes the result
 * through coerce. save writes settings back with the same serializer options. Exceptions from file
 * access or JSON parsing are caught, and the defaults are used in place of a failed read.
 */
using System;
using System.IO;
using System.Text.Json;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static class StackOutputConfig
{
    internal const string ConfigFileName = "stack-outputs.json";

    /// <summary>
    /// Builds Pictures/FensaTor/Masters with forward slashes, so Windows backslashes never reach
    /// the templates; if the folder lookup throws, a relative path is returned instead.
    /// </summary>
    internal static string picturesBase()
    {
        try
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "FensaTor", "Masters")
                .Replace('\\', '/');
        }
        catch (Exception) { return "FensaTor/Masters"; }
    }

    internal static string integrationsBase()
    {
        try
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "FensaTor", "Integrations")
                .Replace('\\', '/');
        }
        catch (Exception) { return "FensaTor/Integrations"; }
    }

    /// <summary>
    /// Doubled braces emit literal placeholders such as {SessionDate} and {Gain}; only the base
    /// folder is filled in here, so the placeholders survive into the stored template.
    /// </summary>
    public static string defaultBiasTemplate()  => $"{picturesBase()}/Bias/{{SessionDate}}.MasterBias.Gain.{{Gain}}.Offset.{{Offset}}{{.ReadoutMode?}}.{{NCombine}}x{{ExposureTime}}s";
    public static string defaultDarkTemplate()  => $"{picturesBase()}/Dark/{{SessionDate}}.MasterDark.Gain.{{Gain}}.Offset.{{Offset}}{{.SetTemp?}}.{{NCombine}}x{{ExposureTime}}s";
    public static string defaultFlatTemplate()  => $"{picturesBase()}/Flat/{{SessionDate}}.MasterFlat{{.Filter?}}.Gain.{{Gain}}.Offset.{{Offset}}.{{NCombine}}x{{ExposureTime}}s{{.SkyBatch?}}";
    public static string defaultLightTemplate() => $"{integrationsBase()}/{{Object}}/{{Object}}_{{Filter}}_{{SessionDate}}";

    internal static JsonSerializerOptions jsonOptions => global::Alignment.Helpers.ArtifactComparers.StackOutputJsonOptions;
    internal static JsonSerializerOptions AlternateJsonOptions => global::Alignment.Helpers.ArtifactComparers.StackJsonDefaults;

    /// <summary>
    /// The fallback is invoked only when s is null, empty or whitespace, e.g. "   " yields the
    /// default while "  a/b  " yields "a/b".
    /// </summary>
    internal static string coerceTemplate(string? s, FSharpFunc<Unit, string> fallbackFn)
    {
        if (s == null) return fallbackFn.Invoke(null);
        if (string.IsNullOrWhiteSpace(s)) return fallbackFn.Invoke(null);
        return s.Trim();
    }

    /// <summary>
    /// Each of the four fields is coerced independently, in constructor order, against the bias,
    /// dark, flat and light defaults respectively.
    /// </summary>
    public static StackOutputSettings coerce(StackOutputSettings settings)
        => new StackOutputSettings(
            coerceTemplate(settings.cfn, FSharpFunc<Unit, string>.FromConverter(_ => defaultBiasTemplate())),
            coerceTemplate(settings.cfo, FSharpFunc<Unit, string>.FromConverter(_ => defaultDarkTemplate())),
            coerceTemplate(settings.cfp, FSharpFunc<Unit, string>.FromConverter(_ => defaultFlatTemplate())),
            coerceTemplate(settings.cfq, FSharpFunc<Unit, string>.FromConverter(_ => defaultLightTemplate()))
        );

    public static StackOutputSettings load()
    {
        var fallback = new StackOutputSettings(
            defaultBiasTemplate(),
            defaultDarkTemplate(),
            defaultFlatTemplate(),
            defaultLightTemplate()
        );
        var configPath = Path.Combine(CatalogConfig.appDataDir(), ConfigFileName);
        StackOutputSettings raw;
        if (File.Exists(configPath))
        {
            try   { raw = JsonSerializer.Deserialize<StackOutputSettings>(File.ReadAllText(configPath), jsonOptions)!; }
            catch (Exception) { raw = fallback; }
        }
        else
        {
            // With no config file present, the defaults are written out; a failed write is ignored
            // and the defaults are still returned.
            try   { File.WriteAllText(configPath, JsonSerializer.Serialize(fallback, jsonOptions)); }
            catch (Exception) { }
            raw = fallback;
        }
        // Coercion also runs on file contents, so blank templates stored in the file are replaced
        // by defaults.
        return coerce(raw);
    }

    public static void save(StackOutputSettings config)
    {
        // The settings are written as given, without coercion, and any write error is discarded,
        // so the caller gets no failure signal.
        try   { File.WriteAllText(Path.Combine(CatalogConfig.appDataDir(), ConfigFileName), JsonSerializer.Serialize(config, jsonOptions)); }
        catch (Exception) { }
    }
}
