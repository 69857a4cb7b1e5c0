/*
 * Reads an image file with FreeImage and turns its comment and EXIF tags into a dictionary of
 * named text values. ReadImageFile loads the bitmap, and createMetadata wraps it in one metadata
 * model per entry of supportedTypes. Each lambda in imageMetadataInfo_Name_Function then reads one
 * tag from that shared model list and formats it, with "" standing for a missing tag. The lambdas
 * find their model by position, so the order of supportedTypes and MODEL_INDEX must stay the same.
 * The bitmap is released in a finally block once every value has been read, and
 * GetSupportedVariables exposes the same names that ReadImageFile returns as keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FreeImageAPI;
using FreeImageAPI.Metadata;
using PELVAVAN.HelpClasses;
using System.Text;

namespace PELVAVAN.Variables
{
    /// <summary>
    /// Keeps no instance state: the lookup table, the helpers and the settings are all static, so
    /// one instance behaves like any other.
    /// </summary>
    class EXIFAccessor : IImageAccessor
    {
        /// <summary>
        /// The position of each type here is the index the lambdas read with MODEL_INDEX, so
        /// reordering, inserting or removing a type requires the same change in the enum. Each type
        /// must have a constructor taking a FIBITMAP, because createMetadata builds them with
        /// Activator.CreateInstance(type, dib).
        /// </summary>
        static private List<Type> supportedTypes = new List<Type> { typeof(MDM_COMMENTS), typeof(MDM_EXIF_EXIF), typeof(MDM_INTEROP), typeof(MDM_EXIF_MAIN) };
        /// <summary>
        /// String.Trim with these characters strips NUL, newline and space from both ends only, so
        /// inner spaces remain; for example "Canon\0\0" becomes "Canon".
        /// </summary>
        static char[] trimmingChars = { '\0', '\n', ' ' };
        /// <summary>
        /// Joins the parts of multi-part values, giving results such as "top_left" for Orientation
        /// and "8_8_8" for a three-entry BitsPerSample.
        /// </summary>
        static string separator = "_";

        /// <summary>
        /// Every entry receives the whole model list from createMetadata and picks its own model by
        /// index; it returns "" when the tag is absent.
        /// </summary>
        delegate string calcMetadataImageInfoDelegate(List<MetadataModel> models);

        /// <summary>
        /// The ordinal of each member is the list index of the model of the same name, so the
        /// members must stay in the order of supportedTypes.
        /// </summary>
        private enum MODEL_INDEX
        {
            /// <summary>
            /// Index 0 holds the comment model, which only the Comment entry reads.
            /// </summary>
            MDM_COMMENTS,
            /// <summary>
            /// Index 1 holds the model that most of the camera and exposure entries read.
            /// </summary>
            MDM_EXIF_EXIF,
            MDM_INTEROP,
            /// <summary>
            /// Index 3 holds the model behind the image layout, resolution, date and author entries
            /// near the end of the table.
            /// </summary>
            MDM_EXIF_MAIN,
        }

        /// <summary>
        /// Maps each variable name, matched without regard to case, to a lambda that reads and
        /// formats one tag; every entry yields "" for a null tag. Coded tags become words, and
        /// unknown codes fall back to the number, while dates pass through a filter that turns
        /// file-name-invalid characters into "-". For example, ColorSpace 1 gives "sRGB" and any
        /// other code gives "uncalibrated"; ExposureTime 1/250 gives "1-250"; Flash 25 gives
        /// "00011001"; and ISOSpeedRatings {100, 200} gives "100200".
        /// </summary>
        private static Dictionary<string, calcMetadataImageInfoDelegate> imageMetadataInfo_Name_Function = new Dictionary<string, calcMetadataImageInfoDelegate>(StringComparer.OrdinalIgnoreCase)
        {
            { "Comment", (models) => { string str = (models[(int)MODEL_INDEX.MDM_COMMENTS] as MDM_COMMENTS).Comment; return str == null ? "" : str.Trim(trimmingChars); } },
            { "ExifVersion", (models) => { byte[] data = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExifVersion; if (data == null) return ""; char[] ch = Encoding.ASCII.GetChars(data); return String.Join("", ch); } },
            { "FlashpixVersion", (models) => { byte[] data = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FlashpixVersion; if (data == null) return ""; char[] ch = Encoding.ASCII.GetChars(data); return String.Join("", ch); } },
            { "ColorSpace", (models) => { ushort? colorSpace = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ColorSpace; if (colorSpace == null) return ""; return (ushort)colorSpace == 1 ? "sRGB" : "uncalibrated"; } },
            { "PixelXDimension", (models) => { uint? width = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).PixelXDimension; return width == null ? "" : width.ToString(); } },
            { "PixelYDimension", (models) => { uint? height = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).PixelYDimension; return height == null ? "" : height.ToString(); } },
            { "ComponentsConfiguration", (models) => {
                // Each byte of this tag names the channel stored in one component position.
                byte[] data = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ComponentsConfiguration;
                // Arrays of any length other than four produce "" rather than a partial result.
                if (data == null || data.Length != 4)
                    return "";
                // Channel names are appended in byte order, so the output keeps the component
                // order of the file.
                string str = "";
                // Exactly four positions are read; the length check above guarantees they exist.
                for (int i = 0; i < 4; i++)
                {
                    // Codes 1 to 6 map to Y, Cb, Cr, R, G and B; for example {1, 2, 3, 0} yields
                    // "YCbCr".
                    switch (data[i])
                    {
                        // A zero byte marks an unused position and adds nothing, so {4, 5, 6, 0}
                        // gives "RGB".
                        case 0: break;
                        case 1: str += "Y"; break;
                        case 2: str += "Cb"; break;
                        case 3: str += "Cr"; break;
                        case 4: str += "R"; break;
                        case 5: str += "G"; break;
                        case 6: str += "B"; break;
                        // Codes above 6 are skipped silently instead of failing the whole value.
                        default: break;
                    }
                }
                // The result can be "" when all four bytes are 0 or unknown.
                return str;
            } },
            { "CompressedBitsPerPixel", (models) => { FIURational? rat = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).CompressedBitsPerPixel; return rat == null ? "" : rat.ToString(); } },
            //FIR_USERCOMMENT, convert from bytes to string
            { "UserComment", (models) => { byte[] data = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).UserComment; if (data == null) return ""; char[] ch = Encoding.ASCII.GetChars(data); if (ch.Length > 0)
                        return new string(ch).Trim(trimmingChars);
                     // Reached only when the byte array is empty; a non-empty array that trims
                     // down to nothing also ends as "", via the Trim above.
                     return ""; } },
            { "RelatedSoundFile", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).RelatedSoundFile; return str == null ? "" : str.Trim(trimmingChars); } },
            { "DateTimeOriginal", (models) => { DateTime? dt = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).DateTimeOriginal; if (dt == null) return ""; return Utils.CreateRegexToFindInvalidCharactersInFileName().Replace(dt.ToString(), "-"); } },
            { "DateTimeDigitized", (models) => { DateTime? dt = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).DateTimeDigitized; if (dt == null) return ""; return Utils.CreateRegexToFindInvalidCharactersInFileName().Replace(dt.ToString(), "-"); } },
            { "SubsecTime", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubsecTime; return str == null ? "" : str.Trim(trimmingChars); } },
            { "SubsecTimeOriginal", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubsecTimeOriginal; return str == null ? "" : str.Trim(trimmingChars); } },
            { "SubsecTimeDigitized", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubsecTimeDigitized; return str == null ? "" : str.Trim(trimmingChars); } },
            { "ExposureTime", (models) => { FIURational? rat = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExposureTime; if (rat == null) return ""; return $"{rat.Value.Numerator}-{rat.Value.Denominator}"; } },
            { "FNumber", (models) => { FIURational? rat = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FNumber; return rat == null ? "" : rat.ToString(); } },
            { "ExposureProgram", (models) => { ushort? program = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExposureProgram; if (program == null) return ""; switch ((ushort)program) { case 0: return "not defined"; case 1: return "manual"; case 2: return "normal program"; case 3: return "aperture priority"; case 4: return "shutter priority"; case 5: return "create program"; case 6: return "action program"; case 7: return "portrait mode"; case 8: return "landscape mode"; default: return program.ToString(); } } },
            { "SpectralSensitivity", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SpectralSensitivity; return str == null ? "" : str.Trim(trimmingChars); } },
            { "ISOSpeedRatings", (models) => { ushort[] data = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ISOSpeedRatings; if (data == null) return ""; return String.Join("",data.Select(item => item.ToString()).ToArray()); } },

            //Type: byte[]
            { "OECF", (models) => ObjectArrayToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).OECF) },
            //Type: System.Nullable<FreeImageAPI.FIRational>
            { "ShutterSpeedValue", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ShutterSpeedValue) },
            { "ApertureValue", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ApertureValue) },
            { "BrightnessValue", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).BrightnessValue) },
            { "ExposureBiasValue", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExposureBiasValue) },
            { "MaxApertureValue", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).MaxApertureValue) },
            { "SubjectDistance", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubjectDistance) },
            //Type: System.Nullable<ushort>
            { "MeteringMode", (models) => { ushort? mode = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).MeteringMode; if (mode == null) return ""; switch ((ushort)mode) { case 0: return "unknown"; case 1: return "average"; case 2: return "center-weighted-average"; case 3: return "spot"; case 4: return "multi-spot"; case 5: return "pattern"; case 6: return "partial"; default: return mode.ToString(); } } },
            { "LightSource", (models) => { ushort? light = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).LightSource; if (light == null) return ""; switch ((ushort)light) { case 0: return "unknown"; case 1: return "daylight"; case 2: return "fluorescent"; case 3: return "tungsten"; case 4: return "flash"; case 9: return "fine weather"; case 10: return "cloudy weather"; case 11: return "shade"; case 12: return "daylight fluorecent (D 5700 - 7100K)"; case 13: return "day white fluorescent (N 4600 - 5400K)"; case 14: return "cool white fluorescent (W 3900 - 4500K)"; case 15: return "white fluorescent (WW 3200 - 3700K)"; case 17: return "standard light A"; case 18: return "standard light B"; case 19: return "standard light C"; case 20: return "D55"; case 21: return "D65"; case 22: return "D75"; case 23: return "D50"; case 24: return "ISO studio tungsten"; case 255: return "other light source"; default: return light.ToString(); } } },
            { "Flash", (models) => { ushort? flash = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).Flash; if (flash == null) return ""; return (Convert.ToString((int)flash.Value, 2).PadLeft(8, '0')); } },
            //Type: ushort[]
            { "SubjectArea", (models) => ObjectArrayToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubjectArea) },
            { "FocalLength", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FocalLength) },
            { "FlashEnergy", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FlashEnergy) },
            //Type: byte[]
            { "SpatialFrequencyResponse", (models) => ObjectArrayToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SpatialFrequencyResponse) },
            { "FocalPlaneXResolution", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FocalPlaneXResolution) },
            { "FocalPlaneYResolution", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FocalPlaneYResolution) },
            //Type: System.Nullable<ushort>
            { "FocalPlaneResolutionUnit", (models) => { ushort? unit = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FocalPlaneResolutionUnit; if (unit == null) return ""; switch ((ushort)unit) { case 2: return "inch"; case 3: return "centimeter"; default: return unit.ToString(); } } },
            { "SubjectLocation", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubjectLocation) },
            { "ExposureIndex", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExposureIndex) },
            { "SensingMethod", (models) => { ushort? method = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SensingMethod; if (method == null) return ""; switch ((ushort)method) { case 1: return "not defined"; case 2: return "one-chip color area sensor"; case 3: return "two-chip color area sensor"; case 4: return "three-chip color area sensor"; case 5: return "color sequential area sensor"; case 7: return "trilinear sensor"; case 8: return "color sequential linear sensor"; default: return method.ToString(); } } },
            { "FileSource", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FileSource) },
            { "SceneType", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SceneType) },
            //Type: byte[]
            { "CFAPattern", (models) => ObjectArrayToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).CFAPattern) },
            //Type: System.Nullable<ushort>
            { "CustomRendered", (models) => { ushort? rendered = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).CustomRendered; if (rendered == null) return ""; switch ((ushort)rendered) { case 0: return "normal process"; case 1: return "custom process"; default: return rendered.ToString(); } } },
            { "ExposureMode", (models) => { ushort? mode = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ExposureMode; if (mode == null) return ""; switch ((ushort)mode) { case 0: return "auto exposure"; case 1: return "manual exposure"; case 2: return "auto bracket"; default: return mode.ToString(); } } },
            { "WhiteBalance", (models) => { ushort? balance = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).WhiteBalance; if (balance == null) return ""; switch ((ushort)balance) { case 0: return "auto white balance"; case 1: return "manual white balance"; default: return balance.ToString(); } } },
            { "DigitalZoomRatio", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).DigitalZoomRatio) },
            { "FocalLengthIn35mmFilm", (models) => ObjectToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).FocalLengthIn35mmFilm) },
            { "SceneCaptureType", (models) => { ushort? type = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SceneCaptureType; if (type == null) return ""; switch ((ushort)type) { case 0: return "standard"; case 1: return "landscape"; case 2: return "portrait"; case 3: return "night scene"; default: return type.ToString(); } } },
            { "GainControl", (models) => { ushort? gain = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).GainControl; if (gain == null) return ""; switch ((ushort)gain) { case 0: return "none"; case 1: return "low gain up"; case 2: return "high gain up"; case 3: return "low gain down"; case 4: return "high gain down"; default: return gain.ToString(); } } },
            { "Contrast", (models) => { ushort? contrast = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).Contrast; if (contrast == null) return ""; switch ((ushort)contrast) { case 0: return "normal"; case 1: return "soft"; case 2: return "hard"; default: return contrast.ToString(); } } },
            { "Saturation", (models) => { ushort? saturation = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).Saturation; if (saturation == null) return ""; switch ((ushort)saturation) { case 0: return "normal"; case 1: return "low saturation"; case 2: return "high saturation"; default: return saturation.ToString(); } } },
            { "Sharpness", (models) => { ushort? sharpness = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).Sharpness; if (sharpness == null) return ""; switch ((ushort)sharpness) { case 0: return "normal"; case 1: return "soft"; case 2: return "hard"; default: return sharpness.ToString(); } } },
            //Type: byte[]
            { "DeviceSettingDescription", (models) => ObjectArrayToString((models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).DeviceSettingDescription) },
            { "SubjectDistanceRange", (models) => { ushort? range = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).SubjectDistanceRange; if (range == null) return ""; switch ((ushort)range) { case 0: return "unknown"; case 1: return "macro"; case 2: return "close view"; case 3: return "distant view"; default: return range.ToString(); } } },
            //Type: string
            { "ImageUniqueID", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_EXIF] as MDM_EXIF_EXIF).ImageUniqueID; return str == null ? "" : str.Trim(trimmingChars); } },

            { "ImageWidth", (models) => { uint? width = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).ImageWidth; if (width == null) return ""; return width.ToString(); } },
            { "ImageHeight", (models) => { uint? height = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).ImageHeight; if (height == null) return ""; return height.ToString(); } },
            { "BitsPerSample", (models) => { ushort[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).BitsPerSample; if (data == null || data.Length != 3) return ""; return $"{data[0]}{separator}{data[1]}{separator}{data[2]}"; } },
            { "Compression", (models) => { ushort? width = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Compression; if (width == null) return ""; return width.ToString(); } },
            //Photometric Interpretation 0 = WhiteIsZero, 1 = BlackIsZero, 2 = RGB, 3 = RGB Palette, 4 = Transparency Mask, 5 = CMYK, 6 = YCbCr, 8 = CIELab
            { "PhotometricInterpretation", (models) => { ushort? interpretation = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).PhotometricInterpretation; if (interpretation == null) return ""; switch ((ushort)interpretation) { case 2: return "RGB"; case 6: return "YCbCr"; default: return interpretation.ToString(); } } },
            //Orientation 1 = top - left, 2 = top - right, 3 = bottom - right, 4 = bottom - left, 5 = left - top, 6 = right - top, 7 = right - bottom, 8 = left - bottom
            { "Orientation", (models) => { MetadataModel.ExifImageOrientation? orentation = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Orientation; if (orentation == null) return ""; switch ((MetadataModel.ExifImageOrientation)orentation) { case MetadataModel.ExifImageOrientation.TopLeft: return $"top{separator}left"; case MetadataModel.ExifImageOrientation.TopRight: return $"top{separator}right"; case MetadataModel.ExifImageOrientation.BottomRight: return $"bottom{separator}right"; case MetadataModel.ExifImageOrientation.BottomLeft: return $"bottom{separator}left"; case MetadataModel.ExifImageOrientation.LeftTop: return $"left{separator}top"; case MetadataModel.ExifImageOrientation.RightTop: return $"right{separator}top"; case MetadataModel.ExifImageOrientation.RightBottom: return $"right{separator}bottom"; case MetadataModel.ExifImageOrientation.LeftBottom: return $"left{separator}bottom"; default: return ""; } } },
            { "SamplesPerPixel", (models) => { ushort? samples = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).SamplesPerPixel; if (samples == null) return ""; return samples.ToString(); } },
            { "PlanarConfiguration", (models) => { ushort? config = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).PlanarConfiguration; if (config == null) return ""; switch ((ushort)config) { case 1: return "chunky"; case 2: return "planar"; default: return config.ToString(); } } },
            //Type: ushort[]
            //valid CCIR 601-1 options, coArray[0] = Y subsampling[2,1] (one of the v2.0), [2,2] = (006), coArray[1] = Cr-and Cb subsampling[1,1] or [2,0]
            { "YCbCrSubSampling", (models) => {
                // The values come from the main EXIF model, like the other entries in this part of
                // the table.
                ushort[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).YCbCrSubSampling;
                // A missing tag gives "", matching the other entries.
                if (data == null) return "";
                // Only a two-value array is checked against the named subsampling schemes; other
                // lengths go straight to the generic join.
                if (2 == data.Length)
                {
                    // The pair [2, 1] is reported as "YCbCr_4_2_2".
                    if (2 == data[0] && 1 == data[1]) return $"YCbCr{separator}4{separator}2{separator}2";
                    // The pair [2, 2] is reported as "YCbCr_4_2_0".
                    if (2 == data[0] && 2 == data[1]) return $"YCbCr{separator}4{separator}2{separator}0";
                }
                // Any other content is listed with the separator, so [1, 1] gives "1_1" and an
                // empty array gives "".
                return String.Join(separator, data.Select(item => item.ToString()).ToArray());
                } },
            //YCbCrPositioning: 1 = centered, 2 = co - sited
            { "YCbCrPositioning", (models) => { ushort? position = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).YCbCrPositioning; if (position == null) return ""; switch ((ushort)position) { case 1: return "centered"; case 2: return "co-sited"; default: return position.ToString(); } } },
            { "XResolution", (models) => { FIURational? rat = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).XResolution; if (rat == null) return ""; return rat.ToString(); } },
            { "YResolution", (models) => { FIURational? rat = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).YResolution; if (rat == null) return ""; return rat.ToString(); } },
            { "ResolutionUnit", (models) => { ushort? unit = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).ResolutionUnit; if (unit == null) return ""; switch ((ushort)unit) { case 2: return "inches"; case 3: return "centimeters"; default: return unit.ToString(); } } },
            //Type: uint[]
            { "StripOffsets", (models) => { uint[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).StripOffsets; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            { "RowsPerStrip", (models) => { uint? rows = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).RowsPerStrip; if (rows == null) return ""; return rows.ToString(); } },
            //Type: uint[]
            { "StripByteCounts", (models) => { uint[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).StripByteCounts; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            //Type: uint?
            { "JPEGInterchangeFormat", (models) => { uint? interchange = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).JPEGInterchangeFormat; if (interchange == null) return ""; return interchange.ToString(); } },
            { "JPEGInterchangeFormatLength", (models) => { uint? length = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).JPEGInterchangeFormatLength; if (length == null) return ""; return length.ToString(); } },
            //Type: FreeImageAPI.FIURational[]
            { "WhitePoint", (models) => { FIURational[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).WhitePoint; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            { "PrimaryChromaticities", (models) => { FIURational[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).PrimaryChromaticities; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            { "YCbCrCoefficients", (models) => { FIURational[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).YCbCrCoefficients; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            { "ReferenceBlackWhite", (models) => { FIURational[] data = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).ReferenceBlackWhite; if (data == null) return ""; return String.Join(separator, data.Select(item => item.ToString()).ToArray()); } },
            { "DateTime", (models) => { DateTime? dt = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).DateTime; if (dt == null) return ""; return Utils.CreateRegexToFindInvalidCharactersInFileName().Replace(dt.ToString(), "-"); } },
            { "ImageDescription", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).ImageDescription; return str == null ? "" : str.Trim(trimmingChars); } },
            { "Make", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Make; return str == null ? "" : str.Trim(trimmingChars); } },
            //"Model" is already a keyword for the MetadataModelObject
            { "EquipmentModel", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).EquipmentModel; return str == null ? "" : str.Trim(trimmingChars); } },
            { "Software", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Software; return str == null ? "" : str.Trim(trimmingChars); } },
            { "Artist", (models) => { string str = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Artist; return str == null ? "" : str.Trim(trimmingChars); } },
            { "Copyright", (models) => { string[] strArr = (models[(int)MODEL_INDEX.MDM_EXIF_MAIN] as MDM_EXIF_MAIN).Copyright; if (strArr == null) return ""; var data3 = strArr.ToList().Select(str => str.Trim(trimmingChars)).ToArray<string>(); return string.Join(" ", data3); } },
        };

        /// <summary>
        /// Builds the model list every lambda indexes into: one model per entry of supportedTypes,
        /// in the same order, so the list always has as many items as MODEL_INDEX has members.
        /// </summary>
        private static List<MetadataModel> createMetadata(FIBITMAP dib)
        {
            List<MetadataModel> supportedMetadataObjects = new List<MetadataModel>();
            // Each model is constructed from the loaded bitmap, so dib must still be loaded at
            // this point.
            supportedTypes.ForEach(type => supportedMetadataObjects.Add((MetadataModel)Activator.CreateInstance(type, dib)));

            // The caller owns the returned list; ReadImageFile builds it once per file and shares
            // it across all lambdas.
            return supportedMetadataObjects;
        }

        /// <summary>
        /// For string arguments, C# overload resolution picks this non-generic version over the
        /// generic one, so strings are returned as they are, without Trim.
        /// </summary>
        private static string ObjectToString(String obj)
        {
            return obj == null ? "" : obj;
        }

        /// <summary>
        /// A null reference or a Nullable without a value gives ""; otherwise the value's own
        /// ToString is used, so a nullable rational prints as its underlying value does.
        /// </summary>
        private static string ObjectToString<T>(T obj)
        {
            return obj == null ? "" : obj.ToString();
        }

        /// <summary>
        /// The parameter separator hides the static field of the same name, and it defaults to "",
        /// so elements are joined with no gap: {1, 2, 3} becomes "123". The calls in the table pass
        /// only the array.
        /// </summary>
        private static string ObjectArrayToString<T> (T[] objArray, string separator = "")
        {
            // A null array gives "", and an empty array also gives "" because String.Join returns
            // "" for no items.
            return objArray == null ? "" : String.Join(separator, objArray.Select(item => item.ToString()).ToArray());
        }

        /// <summary>
        /// Loads the file, evaluates every table entry against its models, and returns one entry
        /// per supported variable name, with "" for missing tags.
        /// </summary>
        public Dictionary<string, string> ReadImageFile(string path)
        {
            FREE_IMAGE_FORMAT freeImageFormat;
            // The bitmap returned here is freed in the finally block below, so no early return may
            // skip that block.
            FIBITMAP dib = ImageLoader.LoadFile(path, out freeImageFormat);

            try
            {                
                // The models are built once per file and reused by every lambda, rather than being
                // rebuilt for each tag.
                List <MetadataModel> allMetaObjects = createMetadata(dib);

                // The dictionary is created with the default comparer, so lookups in the result
                // are case-sensitive, unlike the lookup table it is filled from.
                Dictionary<string, string> returnValue = new Dictionary<string, string>();

                // Every entry is evaluated, so one throwing lambda aborts the whole read rather
                // than leaving out that single value.
                foreach (KeyValuePair<string, calcMetadataImageInfoDelegate> meta in imageMetadataInfo_Name_Function)
                {
                    // Add cannot hit a duplicate key here because the source dictionary's keys are
                    // already unique.
                    returnValue.Add(meta.Key, meta.Value(allMetaObjects));
                }

                return returnValue;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged with its stack trace; the finally block
                // still runs first.
                throw;
            }
            finally
            {
                // The native bitmap is released on both success and failure, and only after all
                // lambdas have read the models built from it.
                FreeImage.UnloadEx(ref dib);
            }
        }

        public string[] GetSupportedVariables()
        {
            // Returns the same names that ReadImageFile uses as keys, copied into a new array so
            // callers cannot change the table.
            return imageMetadataInfo_Name_Function.Keys.ToArray<string>();
        }
    }
}
