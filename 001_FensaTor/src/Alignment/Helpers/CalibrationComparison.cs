/*
 * Implements ordering, hashing and equality for SessionCalibrationKey and FrameCalibrationRecord
 * by walking their fields in a fixed order and stopping at the first field that differs. Each
 * ordering is split into a head method and a tail method: the head compares the leading fields and
 * hands ties to the tail, which finishes the remaining fields. Each type has a pair of orderings
 * that differ only in which IComparer decides a Gain or GAIN comparison involving NaN. Each type
 * also has a hash that folds fields into one int, and two equality checks: one uses == on doubles
 * and the other treats two NaNs as equal. Strings are ordered and matched ordinally, and null
 * strings are accepted in every string comparison and hash step.
 */
using FensaTor.Desktop;
using Microsoft.FSharp.Core;
using System;
using System.Collections;

namespace Alignment.Helpers
{
    /// <summary>
    /// The trailing Unit argument of every method is not read, and calls within this class pass
    /// null for it. Where a method takes an int n, a positive n is returned as is, and a zero or
    /// negative n is replaced by a fresh comparison.
    /// </summary>
    internal static class CalibrationComparison
    {
        /// <summary>
        /// Finishes a session-key ordering after Binning_X. It compares Pixel_Height, then
        /// Pixel_Width, then Bit_Depth, and returns the first nonzero result, or the ordinal
        /// ImageType comparison when all three match. CompareSessionKeys calls it with its
        /// Binning_X result, so an n of 1 comes straight back and an n of 0 starts the field walk.
        /// </summary>
        internal static int CompareSessionKeyTail(SessionCalibrationKey @this, SessionCalibrationKey obj, int n, Unit unitVar1)
        {
            if (n <= 0)
            {
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                int pixel_Height = @this.Pixel_Height;
                int pixel_Height2 = obj.Pixel_Height;
                // The two-flag subtraction yields exactly -1, 0 or 1 and cannot overflow the way a
                // plain difference can. For 100 against 200 it gives 0 - 1 = -1, and for
                // int.MinValue against 1 it still gives -1, where a wrapping subtraction would
                // turn positive.
                n = ((pixel_Height > pixel_Height2) ? 1 : 0) - ((pixel_Height < pixel_Height2) ? 1 : 0);
                // The paired n >= 0 and n <= 0 tests together mean n == 0, so any nonzero result
                // is returned at once and later fields only break ties. The same nested shape
                // repeats in every comparison method below.
                if (n >= 0)
                {
                    if (n <= 0)
                    {
                        genericComparer = LanguagePrimitives.GenericComparer;
                        pixel_Height2 = @this.Pixel_Width;
                        int pixel_Width = obj.Pixel_Width;
                        // Locals are reused across fields: pixel_Height now holds the width
                        // result, and pixel_Height2 below holds the Bit_Depth result, so the names
                        // do not describe their contents.
                        pixel_Height = ((pixel_Height2 > pixel_Width) ? 1 : 0) - ((pixel_Height2 < pixel_Width) ? 1 : 0);
                        if (pixel_Height >= 0)
                        {
                            if (pixel_Height <= 0)
                            {
                                genericComparer = LanguagePrimitives.GenericComparer;
                                pixel_Width = @this.Bit_Depth;
                                int bit_Depth = obj.Bit_Depth;
                                pixel_Height2 = ((pixel_Width > bit_Depth) ? 1 : 0) - ((pixel_Width < bit_Depth) ? 1 : 0);
                                if (pixel_Height2 >= 0)
                                {
                                    if (pixel_Height2 <= 0)
                                    {
                                        genericComparer = LanguagePrimitives.GenericComparer;
                                        // string.CompareOrdinal sorts by UTF-16 code units, with
                                        // null before any non-null string and two nulls equal. It
                                        // can return any negative or positive value, so callers
                                        // must test the sign rather than expect exactly -1 or 1.
                                        return string.CompareOrdinal(@this.ImageType, obj.ImageType);
                                    }

                                    return pixel_Height2;
                                }

                                return pixel_Height2;
                            }

                            return pixel_Height;
                        }

                        return pixel_Height;
                    }

                    return n;
                }

                return n;
            }

            return n;
        }

        /// <summary>
        /// Orders two session keys by Gain, then CCD_Temperature, then Binning_X, then the fields
        /// handled by CompareSessionKeyTail. Exposure, Filter and Instrument are not read by this
        /// ordering. A NaN Gain is settled by the library's LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareSessionKeys(SessionCalibrationKey @this, SessionCalibrationKey obj, int n, Unit unitVar1)
        {
            if (n <= 0)
            {
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                double gain = @this.Gain;
                double gain2 = obj.Gain;
                // The three direct tests settle every pair of ordinary doubles. When either Gain
                // is NaN all three are false, and only then is the result left to
                // GenericComparisonWithComparerIntrinsic.
                int i = gain < gain2 ? -1 : (gain > gain2 ? 1 : ((gain == gain2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, gain, gain2)));
                n = i;
                if (n >= 0)
                {
                    if (n <= 0)
                    {
                        genericComparer = LanguagePrimitives.GenericComparer;
                        // CCD_Temperature is a string and is compared as text, not as a number:
                        // "5" sorts after "10" because '5' is above '1', so this order can differ
                        // from numeric temperature order.
                        int num = string.CompareOrdinal(@this.CCD_Temperature, obj.CCD_Temperature);
                        int num2;
                        if (num >= 0)
                        {
                            if (num <= 0)
                            {
                                genericComparer = LanguagePrimitives.GenericComparer;
                                int binning_X = @this.Binning_X;
                                int binning_X2 = obj.Binning_X;
                                num2 = ((binning_X > binning_X2) ? 1 : 0) - ((binning_X < binning_X2) ? 1 : 0);
                                // num2 is zero or positive here, and both cases go to the tail.
                                // Its own n <= 0 guard returns a positive num2 unchanged and
                                // starts the Pixel_Height comparison for zero.
                                if (num2 >= 0)
                                {
                                    return CompareSessionKeyTail(@this, obj, num2, null);
                                }

                                return num2;
                            }

                            return num;
                        }

                        return num;
                    }

                    return n;
                }

                return n;
            }

            return n;
        }

        /// <summary>
        /// Uses the same field order and arithmetic as CompareSessionKeyTail (Pixel_Height,
        /// Pixel_Width, Bit_Depth, then ImageType), kept in one reused n instead of several locals.
        /// For the same inputs both methods return the same value. Only
        /// CompareSessionKeysWithComparer calls it.
        /// </summary>
        internal static int CompareSessionKeyRest(SessionCalibrationKey @this, SessionCalibrationKey objTemp, int n, Unit unitVar1)
        {
            if (n <= 0)
            {
                int num = @this.Pixel_Height;
                int num2 = objTemp.Pixel_Height;
                n = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                if (n >= 0)
                {
                    if (n <= 0)
                    {
                        num = @this.Pixel_Width;
                        num2 = objTemp.Pixel_Width;
                        n = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                        if (n >= 0)
                        {
                            if (n <= 0)
                            {
                                num = @this.Bit_Depth;
                                num2 = objTemp.Bit_Depth;
                                n = ((num > num2) ? 1 : 0) - ((num < num2) ? 1 : 0);
                                if (n >= 0)
                                {
                                    if (n <= 0)
                                    {
                                        return string.CompareOrdinal(@this.ImageType, objTemp.ImageType);
                                    }

                                    return n;
                                }

                                return n;
                            }

                            return n;
                        }

                        return n;
                    }

                    return n;
                }

                return n;
            }

            return n;
        }

        /// <summary>
        /// Same ordering as CompareSessionKeys, except that a NaN Gain is settled by the caller's
        /// comp rather than GenericComparer, and the tail step is CompareSessionKeyRest. Passing a
        /// different comp can change a result only when a Gain is NaN.
        /// </summary>
        internal static int CompareSessionKeysWithComparer(IComparer comp, SessionCalibrationKey @this, SessionCalibrationKey objTemp, int n, Unit unitVar1)
        {
            if (n <= 0)
            {
                double gain = @this.Gain;
                double gain2 = objTemp.Gain;
                // comp is consulted only here, when at least one Gain is NaN; ordinary values
                // never reach it.
                int i = gain < gain2 ? (-1) : (gain > gain2 ? 1 : ((gain == gain2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, gain, gain2)));
                n = i;
                if (n >= 0)
                {
                    if (n <= 0)
                    {
                        int num = string.CompareOrdinal(@this.CCD_Temperature, objTemp.CCD_Temperature);
                        int num2;
                        if (num >= 0)
                        {
                            if (num <= 0)
                            {
                                int binning_X = @this.Binning_X;
                                int binning_X2 = objTemp.Binning_X;
                                num2 = ((binning_X > binning_X2) ? 1 : 0) - ((binning_X < binning_X2) ? 1 : 0);
                                if (num2 >= 0)
                                {
                                    // A positive num2 passes through CompareSessionKeyRest
                                    // unchanged, and a zero num2 makes it compare the remaining
                                    // fields.
                                    return CompareSessionKeyRest(@this, objTemp, num2, null);
                                }

                                return num2;
                            }

                            return num;
                        }

                        return num;
                    }

                    return n;
                }

                return n;
            }

            return n;
        }

        /// <summary>
        /// Folds ten session-key fields into one int in this order: ImageType, Bit_Depth,
        /// Pixel_Width, Pixel_Height, Binning_X, CCD_Temperature, Gain, Exposure, Filter,
        /// Instrument. Each step takes the running value shifted left by 6 plus the value
        /// arithmetically shifted right by 2, adds the field's hash and the constant -1640531527.
        /// The result therefore depends on field order as well as on field values. Strings use
        /// their own GetHashCode, with null counted as 0.
        /// </summary>
        internal static int GetSessionKeyHashCode(IEqualityComparer comp, SessionCalibrationKey @this, Unit unitVar1)
        {
            int num = 0;
            int key = -1640531527;
            string text = @this.ImageType;
            int num2;
            if (text == null)
            {
                num2 = 0;
            }
            else
            {
                num2 = ((object)text).GetHashCode();
            }
            // Traced first step: num starts at 0, so both shifts give 0 and num becomes
            // -1640531527 plus the ImageType hash. For a null ImageType that is exactly
            // -1640531527.
            num = key + (num2 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Bit_Depth + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Pixel_Width + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Pixel_Height + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.Binning_X + ((num << 6) + (num >> 2)));
            int key2 = -1640531527;
            text = @this.CCD_Temperature;
            int num3;
            if (text == null)
            {
                num3 = 0;
            }
            else
            {
                num3 = ((object)text).GetHashCode();
            }
            num = key2 + (num3 + ((num << 6) + (num >> 2)));
            // Gain and Exposure are hashed through comp, so the comparer passed in decides how
            // each double, including NaN, contributes.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.Gain) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.Exposure) + ((num << 6) + (num >> 2)));
            int key3 = -1640531527;
            text = @this.Filter;
            int num4;
            if (text == null)
            {
                num4 = 0;
            }
            else
            {
                num4 = ((object)text).GetHashCode();
            }
            num = key3 + (num4 + ((num << 6) + (num >> 2)));
            // Instrument is an FSharpOption<string> and is hashed through comp as a whole value,
            // not by the null check used for the string fields above.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Instrument) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Checks field-by-field equality over Filter, Exposure, Gain, CCD_Temperature, Binning_X,
        /// Pixel_Height, Pixel_Width, Bit_Depth and ImageType, stopping at the first mismatch.
        /// Instrument is not read. Strings match ordinally, and two null strings count as equal.
        /// </summary>
        internal static bool SessionKeyEquals(SessionCalibrationKey @this, SessionCalibrationKey obj, Unit unitVar1)
        {
            if (string.Equals(@this.Filter, obj.Filter))
            {
                // Plain == on doubles means a NaN Exposure or Gain never equals anything, itself
                // included. A key holding NaN is therefore unequal to itself under this method,
                // unlike under SessionKeyEqualsNaNAware.
                if (@this.Exposure == obj.Exposure)
                {
                    if (@this.Gain == obj.Gain)
                    {
                        if (string.Equals(@this.CCD_Temperature, obj.CCD_Temperature))
                        {
                            if (@this.Binning_X == obj.Binning_X)
                            {
                                if (@this.Pixel_Height == obj.Pixel_Height)
                                {
                                    if (@this.Pixel_Width == obj.Pixel_Width)
                                    {
                                        if (@this.Bit_Depth == obj.Bit_Depth)
                                        {
                                            return string.Equals(@this.ImageType, obj.ImageType);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Treats two NaN values as equal for Exposure and Gain, then checks CCD_Temperature,
        /// Binning_X, Pixel_Height, Pixel_Width, Bit_Depth and ImageType. Filter and Instrument are
        /// not read, so keys that differ only in Filter match here but not under SessionKeyEquals.
        /// </summary>
        internal static bool SessionKeyEqualsNaNAware(SessionCalibrationKey @this, SessionCalibrationKey obj, Unit unitVar1)
        {
            double num = @this.Exposure;
            double num2 = obj.Exposure;
            bool flag;
            if (num == num2)
            {
                flag = true;
            }
            else
            {
                // num != num holds only for NaN. Traces: NaN against NaN gives flag = !(false) =
                // true, and NaN against 1.0 gives !(true) = false. For 1.0 against NaN the == test
                // fails and 1.0 != 1.0 is false, so flag is false.
                if (num != num)
                {
                    flag = !(num2 == num2);
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                num = @this.Gain;
                num2 = obj.Gain;
                bool flag2;
                if (num == num2)
                {
                    flag2 = true;
                }
                else
                {
                    // Applies the same NaN rule as for Exposure, this time to Gain.
                    if (num != num)
                    {
                        flag2 = !(num2 == num2);
                    }
                    else
                    {
                        flag2 = false;
                    }
                }

                if (flag2)
                {
                    // Past the two doubles, the remaining fields use exact matches, with ordinal,
                    // null-accepting string equality.
                    if (string.Equals(@this.CCD_Temperature, obj.CCD_Temperature))
                    {
                        if (@this.Binning_X == obj.Binning_X)
                        {
                            if (@this.Pixel_Height == obj.Pixel_Height)
                            {
                                if (@this.Pixel_Width == obj.Pixel_Width)
                                {
                                    if (@this.Bit_Depth == obj.Bit_Depth)
                                    {
                                        return string.Equals(@this.ImageType, obj.ImageType);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Finishes a frame-record ordering with Is_Calibration_Frame, then Image_Type ordinally,
        /// then GAIN, then DATE_OBS, returning the first nonzero result. Unlike the session-key
        /// tails it takes no running result and always compares, so it must only be reached once
        /// the earlier fields tied.
        /// </summary>
        internal static int CompareFrameRecordTail(FrameCalibrationRecord @this, FrameCalibrationRecord obj, Unit unitVar1)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            bool is_Calibration_Frame = @this.Is_Calibration_Frame;
            bool is_Calibration_Frame2 = obj.Is_Calibration_Frame;
            // Booleans map to 1 and 0, so false sorts before true, and the difference is always
            // -1, 0 or 1.
            int num = (is_Calibration_Frame ? 1 : 0) - (is_Calibration_Frame2 ? 1 : 0);
            if (num >= 0)
            {
                if (num <= 0)
                {
                    genericComparer = LanguagePrimitives.GenericComparer;
                    num = string.CompareOrdinal(@this.Image_Type, obj.Image_Type);
                    if (num >= 0)
                    {
                        if (num <= 0)
                        {
                            genericComparer = LanguagePrimitives.GenericComparer;
                            double gain = @this.GAIN;
                            double gain2 = obj.GAIN;
                            // As with session keys, only a NaN GAIN reaches the generic comparer.
                            int i = gain < gain2 ? -1 : (gain > gain2 ? 1 : ((gain == gain2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, gain, gain2)));
                            num = i;
                            if (num >= 0)
                            {
                                if (num <= 0)
                                {
                                    genericComparer = LanguagePrimitives.GenericComparer;
                                    // DateTime.Compare orders by tick count only and ignores each
                                    // DATE_OBS's Kind, so a UTC time and a local time with equal
                                    // ticks compare as 0.
                                    return DateTime.Compare(@this.DATE_OBS, obj.DATE_OBS);
                                }

                                return num;
                            }

                            return num;
                        }

                        return num;
                    }

                    return num;
                }

                return num;
            }

            return num;
        }

        /// <summary>
        /// Orders two frame records by Has_Master_Dark, Master_Dark, Has_Master_Flat and
        /// Master_Flat, then hands ties to CompareFrameRecordTail. It takes no running result and
        /// always starts from the first field. Astrometric_Solution and META are not part of this
        /// order.
        /// </summary>
        internal static int CompareFrameRecords(FrameCalibrationRecord @this, FrameCalibrationRecord obj, Unit unitVar1)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            bool left = @this.Has_Master_Dark;
            bool right = obj.Has_Master_Dark;
            int num = (left ? 1 : 0) - (right ? 1 : 0);
            if (num >= 0)
            {
                if (num <= 0)
                {
                    genericComparer = LanguagePrimitives.GenericComparer;
                    // For Master_Dark, null sorts before any path string, and any nonzero ordinal
                    // difference is returned as is.
                    num = string.CompareOrdinal(@this.Master_Dark, obj.Master_Dark);
                    if (num >= 0)
                    {
                        if (num <= 0)
                        {
                            genericComparer = LanguagePrimitives.GenericComparer;
                            left = @this.Has_Master_Flat;
                            right = obj.Has_Master_Flat;
                            num = (left ? 1 : 0) - (right ? 1 : 0);
                            if (num >= 0)
                            {
                                if (num <= 0)
                                {
                                    genericComparer = LanguagePrimitives.GenericComparer;
                                    // A separate num2 holds the Master_Flat result: a tie goes to
                                    // the tail, and any other value is returned.
                                    int num2 = string.CompareOrdinal(@this.Master_Flat, obj.Master_Flat);
                                    if (num2 >= 0)
                                    {
                                        if (num2 <= 0)
                                        {
                                            return CompareFrameRecordTail(@this, obj, null);
                                        }

                                        return num2;
                                    }

                                    return num2;
                                }

                                return num;
                            }

                            return num;
                        }

                        return num;
                    }

                    return num;
                }

                return num;
            }

            return num;
        }

        /// <summary>
        /// Uses the same fields and order as CompareFrameRecordTail. The only difference is that a
        /// NaN GAIN is settled by the caller's comp.
        /// </summary>
        internal static int CompareFrameRecordTailWithComparer(IComparer comp, FrameCalibrationRecord @this, FrameCalibrationRecord objTemp, Unit unitVar1)
        {
            bool is_Calibration_Frame = @this.Is_Calibration_Frame;
            bool is_Calibration_Frame2 = objTemp.Is_Calibration_Frame;
            int num = (is_Calibration_Frame ? 1 : 0) - (is_Calibration_Frame2 ? 1 : 0);
            if (num >= 0)
            {
                if (num <= 0)
                {
                    num = string.CompareOrdinal(@this.Image_Type, objTemp.Image_Type);
                    if (num >= 0)
                    {
                        if (num <= 0)
                        {
                            double gain = @this.GAIN;
                            double gain2 = objTemp.GAIN;
                            int i = gain < gain2 ? (-1) : (gain > gain2 ? 1 : ((gain == gain2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, gain, gain2)));
                            num = i;
                            if (num >= 0)
                            {
                                if (num <= 0)
                                {
                                    return DateTime.Compare(@this.DATE_OBS, objTemp.DATE_OBS);
                                }

                                return num;
                            }

                            return num;
                        }

                        return num;
                    }

                    return num;
                }

                return num;
            }

            return num;
        }

        /// <summary>
        /// Comparer-aware frame ordering with the same fields and order as CompareFrameRecords,
        /// plus the running-result parameter. A positive n comes back unchanged, and a zero or
        /// negative n runs the full comparison, ending in CompareFrameRecordTailWithComparer.
        /// </summary>
        internal static int CompareFrameRecordsWithComparer(IComparer comp, FrameCalibrationRecord @this, FrameCalibrationRecord objTemp, int n, Unit unitVar1)
        {
            if (n <= 0)
            {
                bool left = @this.Has_Master_Dark;
                bool right = objTemp.Has_Master_Dark;
                n = ((left ? 1 : 0) - (right ? 1 : 0));
                if (n >= 0)
                {
                    if (n <= 0)
                    {
                        // Each step overwrites n, so the value returned is the result of the first
                        // field that differs.
                        n = string.CompareOrdinal(@this.Master_Dark, objTemp.Master_Dark);
                        if (n >= 0)
                        {
                            if (n <= 0)
                            {
                                left = @this.Has_Master_Flat;
                                right = objTemp.Has_Master_Flat;
                                n = ((left ? 1 : 0) - (right ? 1 : 0));
                                if (n >= 0)
                                {
                                    if (n <= 0)
                                    {
                                        n = string.CompareOrdinal(@this.Master_Flat, objTemp.Master_Flat);
                                        if (n >= 0)
                                        {
                                            if (n <= 0)
                                            {
                                                return CompareFrameRecordTailWithComparer(comp, @this, objTemp, null);
                                            }

                                            return n;
                                        }

                                        return n;
                                    }

                                    return n;
                                }

                                return n;
                            }

                            return n;
                        }

                        return n;
                    }

                    return n;
                }

                return n;
            }

            return n;
        }

        /// <summary>
        /// Folds ten frame-record fields into one int with the same shift-and-add step as
        /// GetSessionKeyHashCode. The order is DATE_OBS, GAIN, Image_Type, Is_Calibration_Frame,
        /// Master_Flat, Has_Master_Flat, Master_Dark, Has_Master_Dark, Astrometric_Solution, META.
        /// Null strings add 0, booleans add 1 or 0, and DATE_OBS and GAIN are hashed through comp.
        /// </summary>
        internal static int GetFrameRecordHashCode(IEqualityComparer comp, FrameCalibrationRecord @this, Unit unitVar1)
        {
            int num = 0;
            // Starting from num = 0 the shifts contribute nothing, so num becomes -1640531527 plus
            // the DATE_OBS hash from comp.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, @this.DATE_OBS) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.GAIN) + ((num << 6) + (num >> 2)));
            int key = -1640531527;
            string image_Type = @this.Image_Type;
            int num2;
            if (image_Type == null)
            {
                num2 = 0;
            }
            else
            {
                num2 = ((object)image_Type).GetHashCode();
            }
            num = key + (num2 + ((num << 6) + (num >> 2)));
            // Is_Calibration_Frame adds 1 when true and 0 when false before the constant is
            // applied.
            num = -1640531527 + ((@this.Is_Calibration_Frame ? 1 : 0) + ((num << 6) + (num >> 2)));
            int key2 = -1640531527;
            image_Type = @this.Master_Flat;
            int num3;
            if (image_Type == null)
            {
                num3 = 0;
            }
            else
            {
                num3 = ((object)image_Type).GetHashCode();
            }
            num = key2 + (num3 + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.Has_Master_Flat ? 1 : 0) + ((num << 6) + (num >> 2)));
            int key3 = -1640531527;
            image_Type = @this.Master_Dark;
            int num4;
            if (image_Type == null)
            {
                num4 = 0;
            }
            else
            {
                num4 = ((object)image_Type).GetHashCode();
            }
            num = key3 + (num4 + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.Has_Master_Dark ? 1 : 0) + ((num << 6) + (num >> 2)));
            int key4 = -1640531527;
            // The image_Type local is reused for each remaining string field, here
            // Astrometric_Solution and then META.
            image_Type = @this.Astrometric_Solution;
            int num5;
            if (image_Type == null)
            {
                num5 = 0;
            }
            else
            {
                num5 = ((object)image_Type).GetHashCode();
            }
            num = key4 + (num5 + ((num << 6) + (num >> 2)));
            int key5 = -1640531527;
            image_Type = @this.META;
            int num6;
            if (image_Type == null)
            {
                num6 = 0;
            }
            else
            {
                num6 = ((object)image_Type).GetHashCode();
            }
            num = key5 + (num6 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Checks equality over Astrometric_Solution, Has_Master_Dark, Master_Dark,
        /// Has_Master_Flat, Master_Flat, Is_Calibration_Frame, Image_Type, GAIN and DATE_OBS, in
        /// that order, stopping at the first mismatch. META is not read.
        /// </summary>
        internal static bool FrameRecordEquals(FrameCalibrationRecord @this, FrameCalibrationRecord obj, Unit unitVar1)
        {
            if (string.Equals(@this.Astrometric_Solution, obj.Astrometric_Solution))
            {
                if (@this.Has_Master_Dark == obj.Has_Master_Dark)
                {
                    if (string.Equals(@this.Master_Dark, obj.Master_Dark))
                    {
                        if (@this.Has_Master_Flat == obj.Has_Master_Flat)
                        {
                            if (string.Equals(@this.Master_Flat, obj.Master_Flat))
                            {
                                if (@this.Is_Calibration_Frame == obj.Is_Calibration_Frame)
                                {
                                    if (string.Equals(@this.Image_Type, obj.Image_Type))
                                    {
                                        // GAIN uses plain ==, so a NaN GAIN makes the records
                                        // unequal. DateTime.Equals then compares tick counts only.
                                        if (@this.GAIN == obj.GAIN)
                                        {
                                            return DateTime.Equals(@this.DATE_OBS, obj.DATE_OBS);
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Treats two NaN GAIN values as equal and checks Has_Master_Dark, Master_Dark,
        /// Has_Master_Flat, Master_Flat, Is_Calibration_Frame, Image_Type, GAIN and DATE_OBS.
        /// Astrometric_Solution and META are not read, so records that differ only there match
        /// here.
        /// </summary>
        internal static bool FrameRecordEqualsNaNAware(FrameCalibrationRecord @this, FrameCalibrationRecord obj, Unit unitVar1)
        {
            if (@this.Has_Master_Dark == obj.Has_Master_Dark)
            {
                if (string.Equals(@this.Master_Dark, obj.Master_Dark))
                {
                    if (@this.Has_Master_Flat == obj.Has_Master_Flat)
                    {
                        if (string.Equals(@this.Master_Flat, obj.Master_Flat))
                        {
                            if (@this.Is_Calibration_Frame == obj.Is_Calibration_Frame)
                            {
                                if (string.Equals(@this.Image_Type, obj.Image_Type))
                                {
                                    double gain = @this.GAIN;
                                    double gain2 = obj.GAIN;
                                    bool flag;
                                    if (gain == gain2)
                                    {
                                        flag = true;
                                    }
                                    else
                                    {
                                        // gain != gain is true only for NaN, and the flag is then
                                        // true only when gain2 is NaN as well. A NaN on the right
                                        // alone falls to the else branch and gives false.
                                        if (gain != gain)
                                        {
                                            flag = !(gain2 == gain2);
                                        }
                                        else
                                        {
                                            flag = false;
                                        }
                                    }

                                    if (flag)
                                    {
                                        // DATE_OBS is checked last, by ticks, once every other
                                        // field has matched.
                                        return DateTime.Equals(@this.DATE_OBS, obj.DATE_OBS);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }
    }
}
