// Replacement for the FreeImage .NET wrapper's metadata models (namespace FreeImageAPI.Metadata).
// Each model reads the tags of one FreeImage metadata model of a loaded bitmap through
// FreeImage_GetMetadata; only the properties PELVAVAN reads are here, and a tag the image lacks is null.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace FreeImageAPI.Metadata
{
    /// <summary>
    /// The tag properties of these models only read. The wrapper's models also have setters that
    /// write or remove the tag in the bitmap, and those setters are absent here.
    /// </summary>
    public abstract class MetadataModel
    {
        public enum ExifImageOrientation : ushort
        {
            TopLeft = 1, TopRight, BottomRight, BottomLeft, LeftTop, RightTop, RightBottom, LeftBottom
        }

        private readonly FIBITMAP dib_;
        private readonly int model_;

        /// <param name="model">FreeImage's FREE_IMAGE_MDMODEL value</param>
        protected MetadataModel(FIBITMAP dib, int model)
        {
            if (dib.IsNull)
            {
                throw new ArgumentNullException("dib");
            }

            dib_ = dib;
            model_ = model;
        }

        // FREE_IMAGE_MDTYPE values
        const ushort BYTE = 1, ASCII = 2, SHORT = 3, LONG = 4, RATIONAL = 5, SBYTE = 6, UNDEFINED = 7, SSHORT = 8,
                     SLONG = 9, SRATIONAL = 10, IFD = 13, LONG8 = 16, SLONG8 = 17, IFD8 = 18;

        /// <summary>
        /// Finds the tag; false when the image has none of that key.
        /// </summary>
        private bool GetTag(string key, out ushort type, out int count, out int length, out IntPtr value)
        {
            IntPtr tag;
            type = 0; count = 0; length = 0; value = IntPtr.Zero;

            if (!FreeImage_GetMetadata(model_, dib_.data, key, out tag) || IntPtr.Zero == tag)
            {
                return false;
            }

            type = FreeImage_GetTagType(tag);
            count = (int)FreeImage_GetTagCount(tag);
            length = (int)FreeImage_GetTagLength(tag);
            value = FreeImage_GetTagValue(tag);
            return IntPtr.Zero != value;
        }

        /// <summary>
        /// Integer values of the tag converted to T; null when missing or not of an integer type.
        /// </summary>
        protected T[] GetNumbers<T>(string key)
        {
            ushort type; int count, length; IntPtr value;
            if (!GetTag(key, out type, out count, out length, out value))
            {
                return null;
            }

            var numbers = new T[count];
            for (int i = 0; i < count; i++)
            {
                long number;
                switch (type)
                {
                    case BYTE: case UNDEFINED: number = Marshal.ReadByte(value, i); break;
                    case SBYTE: number = (sbyte)Marshal.ReadByte(value, i); break;
                    case SHORT: number = (ushort)Marshal.ReadInt16(value, 2 * i); break;
                    case SSHORT: number = Marshal.ReadInt16(value, 2 * i); break;
                    case LONG: case IFD: number = (uint)Marshal.ReadInt32(value, 4 * i); break;
                    case SLONG: number = Marshal.ReadInt32(value, 4 * i); break;
                    case LONG8: case SLONG8: case IFD8: number = Marshal.ReadInt64(value, 8 * i); break;
                    default: return null;
                }
                numbers[i] = (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
            }
            return numbers;
        }

        protected T? GetNumber<T>(string key) where T : struct
        {
            T[] numbers = GetNumbers<T>(key);
            return (null == numbers || 0 == numbers.Length) ? (T?)null : numbers[0];
        }

        protected FIURational[] GetURationals(string key)
        {
            ushort type; int count, length; IntPtr value;
            if (!GetTag(key, out type, out count, out length, out value) || (RATIONAL != type && SRATIONAL != type))
            {
                return null;
            }

            return Enumerable.Range(0, count)
                .Select(i => new FIURational((uint)Marshal.ReadInt32(value, 8 * i), (uint)Marshal.ReadInt32(value, 8 * i + 4)))
                .ToArray();
        }

        protected FIURational? GetURational(string key)
        {
            FIURational[] rationals = GetURationals(key);
            return (null == rationals || 0 == rationals.Length) ? (FIURational?)null : rationals[0];
        }

        protected FIRational? GetRational(string key)
        {
            ushort type; int count, length; IntPtr value;
            if (!GetTag(key, out type, out count, out length, out value) || (RATIONAL != type && SRATIONAL != type) || 0 == count)
            {
                return null;
            }

            return new FIRational(Marshal.ReadInt32(value), Marshal.ReadInt32(value, 4));
        }

        protected byte[] GetBytes(string key)
        {
            ushort type; int count, length; IntPtr value;
            if (!GetTag(key, out type, out count, out length, out value))
            {
                return null;
            }

            var bytes = new byte[length];
            Marshal.Copy(value, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Text of an ASCII tag up to its first NUL.
        /// </summary>
        protected string GetString(string key)
        {
            string[] parts = GetStrings(key);
            return null == parts ? null : parts[0];
        }

        /// <summary>
        /// The NUL-separated texts of an ASCII tag (EXIF's Copyright holds two).
        /// </summary>
        protected string[] GetStrings(string key)
        {
            byte[] bytes = GetBytes(key);
            return null == bytes ? null : System.Text.Encoding.ASCII.GetString(bytes).TrimEnd('\0').Split('\0');
        }

        /// <summary>
        /// EXIF date and time ("yyyy:MM:dd HH:mm:ss").
        /// </summary>
        protected DateTime? GetDateTime(string key)
        {
            string text = GetString(key);
            DateTime date;
            if (null != text && DateTime.TryParseExact(text.Trim(), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        [DllImport(FreeImage.Library)] static extern bool FreeImage_GetMetadata(int model, IntPtr dib, string key, out IntPtr tag);
        [DllImport(FreeImage.Library)] static extern ushort FreeImage_GetTagType(IntPtr tag);
        [DllImport(FreeImage.Library)] static extern uint FreeImage_GetTagCount(IntPtr tag);
        [DllImport(FreeImage.Library)] static extern uint FreeImage_GetTagLength(IntPtr tag);
        [DllImport(FreeImage.Library)] static extern IntPtr FreeImage_GetTagValue(IntPtr tag);
    }

    public class MDM_COMMENTS : MetadataModel
    {
        public MDM_COMMENTS(FIBITMAP dib) : base(dib, 0) { }

        public string Comment { get { return GetString("Comment"); } }
    }

    public class MDM_EXIF_MAIN : MetadataModel
    {
        public MDM_EXIF_MAIN(FIBITMAP dib) : base(dib, 1) { }

        public uint? ImageWidth { get { return GetNumber<uint>("ImageWidth"); } }
        public uint? ImageHeight { get { return GetNumber<uint>("ImageLength"); } }
        public ushort[] BitsPerSample { get { return GetNumbers<ushort>("BitsPerSample"); } }
        public ushort? Compression { get { return GetNumber<ushort>("Compression"); } }
        public ushort? PhotometricInterpretation { get { return GetNumber<ushort>("PhotometricInterpretation"); } }
        public ExifImageOrientation? Orientation { get { return (ExifImageOrientation?)GetNumber<ushort>("Orientation"); } }
        public ushort? SamplesPerPixel { get { return GetNumber<ushort>("SamplesPerPixel"); } }
        public ushort? PlanarConfiguration { get { return GetNumber<ushort>("PlanarConfiguration"); } }
        public ushort[] YCbCrSubSampling { get { return GetNumbers<ushort>("YCbCrSubSampling"); } }
        public ushort? YCbCrPositioning { get { return GetNumber<ushort>("YCbCrPositioning"); } }
        public FIURational? XResolution { get { return GetURational("XResolution"); } }
        public FIURational? YResolution { get { return GetURational("YResolution"); } }
        public ushort? ResolutionUnit { get { return GetNumber<ushort>("ResolutionUnit"); } }
        public uint[] StripOffsets { get { return GetNumbers<uint>("StripOffsets"); } }
        public uint? RowsPerStrip { get { return GetNumber<uint>("RowsPerStrip"); } }
        public uint[] StripByteCounts { get { return GetNumbers<uint>("StripByteCounts"); } }
        public uint? JPEGInterchangeFormat { get { return GetNumber<uint>("JPEGInterchangeFormat"); } }
        public uint? JPEGInterchangeFormatLength { get { return GetNumber<uint>("JPEGInterchangeFormatLength"); } }
        public FIURational[] WhitePoint { get { return GetURationals("WhitePoint"); } }
        public FIURational[] PrimaryChromaticities { get { return GetURationals("PrimaryChromaticities"); } }
        public FIURational[] YCbCrCoefficients { get { return GetURationals("YCbCrCoefficients"); } }
        public FIURational[] ReferenceBlackWhite { get { return GetURationals("ReferenceBlackWhite"); } }
        public DateTime? DateTime { get { return GetDateTime("DateTime"); } }
        public string ImageDescription { get { return GetString("ImageDescription"); } }
        public string Make { get { return GetString("Make"); } }
        public string EquipmentModel { get { return GetString("Model"); } }
        public string Software { get { return GetString("Software"); } }
        public string Artist { get { return GetString("Artist"); } }
        public string[] Copyright { get { return GetStrings("Copyright"); } }
    }

    public class MDM_EXIF_EXIF : MetadataModel
    {
        public MDM_EXIF_EXIF(FIBITMAP dib) : base(dib, 2) { }

        public byte[] ExifVersion { get { return GetBytes("ExifVersion"); } }
        public byte[] FlashpixVersion { get { return GetBytes("FlashPixVersion"); } }
        public ushort? ColorSpace { get { return GetNumber<ushort>("ColorSpace"); } }
        public uint? PixelXDimension { get { return GetNumber<uint>("PixelXDimension"); } }
        public uint? PixelYDimension { get { return GetNumber<uint>("PixelYDimension"); } }
        public byte[] ComponentsConfiguration { get { return GetBytes("ComponentsConfiguration"); } }
        public FIURational? CompressedBitsPerPixel { get { return GetURational("CompressedBitsPerPixel"); } }
        public byte[] UserComment { get { return GetBytes("UserComment"); } }
        public string RelatedSoundFile { get { return GetString("RelatedSoundFile"); } }
        public DateTime? DateTimeOriginal { get { return GetDateTime("DateTimeOriginal"); } }
        public DateTime? DateTimeDigitized { get { return GetDateTime("DateTimeDigitized"); } }
        public string SubsecTime { get { return GetString("SubSecTime"); } }
        public string SubsecTimeOriginal { get { return GetString("SubSecTimeOriginal"); } }
        public string SubsecTimeDigitized { get { return GetString("SubSecTimeDigitized"); } }
        public FIURational? ExposureTime { get { return GetURational("ExposureTime"); } }
        public FIURational? FNumber { get { return GetURational("FNumber"); } }
        public ushort? ExposureProgram { get { return GetNumber<ushort>("ExposureProgram"); } }
        public string SpectralSensitivity { get { return GetString("SpectralSensitivity"); } }
        public ushort[] ISOSpeedRatings { get { return GetNumbers<ushort>("ISOSpeedRatings"); } }
        public byte[] OECF { get { return GetBytes("OECF"); } }
        public FIRational? ShutterSpeedValue { get { return GetRational("ShutterSpeedValue"); } }
        public FIURational? ApertureValue { get { return GetURational("ApertureValue"); } }
        public FIRational? BrightnessValue { get { return GetRational("BrightnessValue"); } }
        public FIRational? ExposureBiasValue { get { return GetRational("ExposureBiasValue"); } }
        public FIURational? MaxApertureValue { get { return GetURational("MaxApertureValue"); } }
        public FIURational? SubjectDistance { get { return GetURational("SubjectDistance"); } }
        public ushort? MeteringMode { get { return GetNumber<ushort>("MeteringMode"); } }
        public ushort? LightSource { get { return GetNumber<ushort>("LightSource"); } }
        public ushort? Flash { get { return GetNumber<ushort>("Flash"); } }
        public ushort[] SubjectArea { get { return GetNumbers<ushort>("SubjectArea"); } }
        public FIURational? FocalLength { get { return GetURational("FocalLength"); } }
        public FIURational? FlashEnergy { get { return GetURational("FlashEnergy"); } }
        public byte[] SpatialFrequencyResponse { get { return GetBytes("SpatialFrequencyResponse"); } }
        public FIURational? FocalPlaneXResolution { get { return GetURational("FocalPlaneXResolution"); } }
        public FIURational? FocalPlaneYResolution { get { return GetURational("FocalPlaneYResolution"); } }
        public ushort? FocalPlaneResolutionUnit { get { return GetNumber<ushort>("FocalPlaneResolutionUnit"); } }
        public ushort[] SubjectLocation { get { return GetNumbers<ushort>("SubjectLocation"); } }
        public FIURational? ExposureIndex { get { return GetURational("ExposureIndex"); } }
        public ushort? SensingMethod { get { return GetNumber<ushort>("SensingMethod"); } }
        public byte? FileSource { get { return GetNumber<byte>("FileSource"); } }
        public byte? SceneType { get { return GetNumber<byte>("SceneType"); } }
        public byte[] CFAPattern { get { return GetBytes("CFAPattern"); } }
        public ushort? CustomRendered { get { return GetNumber<ushort>("CustomRendered"); } }
        public ushort? ExposureMode { get { return GetNumber<ushort>("ExposureMode"); } }
        public ushort? WhiteBalance { get { return GetNumber<ushort>("WhiteBalance"); } }
        public FIURational? DigitalZoomRatio { get { return GetURational("DigitalZoomRatio"); } }
        public ushort? FocalLengthIn35mmFilm { get { return GetNumber<ushort>("FocalLengthIn35mmFilm"); } }
        public ushort? SceneCaptureType { get { return GetNumber<ushort>("SceneCaptureType"); } }
        public ushort? GainControl { get { return GetNumber<ushort>("GainControl"); } }
        public ushort? Contrast { get { return GetNumber<ushort>("Contrast"); } }
        public ushort? Saturation { get { return GetNumber<ushort>("Saturation"); } }
        public ushort? Sharpness { get { return GetNumber<ushort>("Sharpness"); } }
        public byte[] DeviceSettingDescription { get { return GetBytes("DeviceSettingDescription"); } }
        public ushort? SubjectDistanceRange { get { return GetNumber<ushort>("SubjectDistanceRange"); } }
        public string ImageUniqueID { get { return GetString("ImageUniqueID"); } }
    }

    /// <summary>
    /// This stub declares no tag property. The wrapper's interoperability model exposes the
    /// interoperability index.
    /// </summary>
    public class MDM_INTEROP : MetadataModel
    {
        public MDM_INTEROP(FIBITMAP dib) : base(dib, 5) { }
    }
}
