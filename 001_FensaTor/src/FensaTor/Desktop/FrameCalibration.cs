using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Operations on a <see cref="FrameCalibration"/> record, pure and side-effect
/// free: a functional slot transition.
/// </summary>
public static class FrameCalibrationModule
{
    /// <summary>
    /// Sets the binding of one per-kind <paramref name="slot"/>, returning a
    /// copy of the record with every other field unchanged.
    /// </summary>
    /// <summary>
    /// A light with no binding yet: every slot unset, no pedestal, never saved.
    /// </summary>
    public static FrameCalibration unset(string lightId) =>
        new FrameCalibration(lightId, SlotBinding.SlotUnset, SlotBinding.SlotUnset, SlotBinding.SlotUnset, 0.0, null);

    public static FrameCalibration withSlot(SlotKind slot, SlotBinding binding, FrameCalibration fc)
    {
        // The record is immutable, so each case builds a new one and keeps both timestamps,
        // leaving them for the caller to update.
        switch (slot.Tag)
        {
            case SlotKind.Tags.Dark:
                return new FrameCalibration(fc.LightId, fc.Bias, binding, fc.Flat, fc.Pedestal, fc.UpdatedAt);
            case SlotKind.Tags.Flat:
                return new FrameCalibration(fc.LightId, fc.Bias, fc.Dark, binding, fc.Pedestal, fc.UpdatedAt);
            // Any kind other than dark or flat goes to the master slot, so a new slot kind added
            // later would overwrite the master binding without warning.
            default:
                return new FrameCalibration(fc.LightId, binding, fc.Dark, fc.Flat, fc.Pedestal, fc.UpdatedAt);
        }
    }
}

/// <summary>
/// Operations on a <see cref="SlotBinding"/> value, pure and side-effect free.
/// </summary>
public static class SlotBindingModule
{
    /// <summary>
    /// The referenced master's artifact id, or <c>None</c> for a slot with no
    /// master behind it (unset / explicit none).
    /// </summary>
    public static FSharpOption<string> masterId(SlotBinding binding)
    {
        // Both an unset slot and an explicit none give None, so callers cannot tell the two apart
        // from this result alone.
        if (binding is SlotBinding.SlotMaster master)
        {
            return FSharpOption<string>.Some(master.artifactId);
        }

        return FSharpOption<string>.None;
    }

    /// <summary>
    /// The binding's wire tag — <c>"unset"</c> / <c>"none"</c> /
    /// <c>"master"</c>.
    /// </summary>
    public static string wire(SlotBinding binding)
    {
        // None is checked first; any binding that is neither none nor master is reported as
        // "unset".
        if (binding.IsSlotNone)
        {
            return "none";
        }

        if (binding is SlotBinding.SlotMaster)
        {
            return "master";
        }

        return "unset";
    }
}
