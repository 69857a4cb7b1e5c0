// Replacement for the FreeImage .NET wrapper (assembly FreeImageAPI), which no registry here serves.
// It holds only the members PELVAVAN calls; the native FreeImage library (Debian's libfreeimage3,
// mapped by FreeImageAPI.dll.config under Mono) does the work.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1, FIF_BMP = 0, FIF_ICO = 1, FIF_JPEG = 2, FIF_JNG = 3, FIF_KOALA = 4, FIF_LBM = 5,
        FIF_IFF = FIF_LBM, FIF_MNG = 6, FIF_PBM = 7, FIF_PBMRAW = 8, FIF_PCD = 9, FIF_PCX = 10, FIF_PGM = 11,
        FIF_PGMRAW = 12, FIF_PNG = 13, FIF_PPM = 14, FIF_PPMRAW = 15, FIF_RAS = 16, FIF_TARGA = 17, FIF_TIFF = 18,
        FIF_WBMP = 19, FIF_PSD = 20, FIF_CUT = 21, FIF_XBM = 22, FIF_XPM = 23, FIF_DDS = 24, FIF_GIF = 25,
        FIF_HDR = 26, FIF_FAXG3 = 27, FIF_SGI = 28, FIF_EXR = 29, FIF_J2K = 30, FIF_JP2 = 31, FIF_PFM = 32,
        FIF_PICT = 33, FIF_RAW = 34, FIF_WEBP = 35, FIF_JXR = 36
    }

    public enum FREE_IMAGE_TYPE
    {
        FIT_UNKNOWN = 0, FIT_BITMAP = 1, FIT_UINT16 = 2, FIT_INT16 = 3, FIT_UINT32 = 4, FIT_INT32 = 5, FIT_FLOAT = 6,
        FIT_DOUBLE = 7, FIT_COMPLEX = 8, FIT_RGB16 = 9, FIT_RGBA16 = 10, FIT_RGBF = 11, FIT_RGBAF = 12
    }

    /// <summary>
    /// Only DEFAULT and LOAD_NOPIXELS are defined here. The wrapper's enum also names the
    /// per-format load flags, which this stub does not offer.
    /// </summary>
    [Flags]
    public enum FREE_IMAGE_LOAD_FLAGS
    {
        DEFAULT = 0,
        LOAD_NOPIXELS = 0x8000
    }

    /// <summary>
    /// Handle of a bitmap loaded by the native library.
    /// </summary>
    public struct FIBITMAP
    {
        internal IntPtr data;

        internal FIBITMAP(IntPtr handle)
        {
            data = handle;
        }

        public bool IsNull
        {
            get { return IntPtr.Zero == data; }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RGBQUAD
    {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;

        public Color Color
        {
            get { return Color.FromArgb(rgbReserved, rgbRed, rgbGreen, rgbBlue); }
        }
    }

    /// <summary>
    /// Unsigned EXIF fraction. ToString gives the value as a decimal ("2.8", "72"), which holds no
    /// character a file name can't take.
    /// </summary>
    public struct FIURational
    {
        public FIURational(uint numerator, uint denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public uint Numerator { get; }

        public uint Denominator { get; }

        public override string ToString()
        {
            return FIRational.Format(Numerator, Denominator);
        }
    }

    /// <summary>
    /// Signed EXIF fraction, formatted like FIURational ("-0.3333").
    /// </summary>
    public struct FIRational
    {
        public FIRational(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Numerator { get; }

        public int Denominator { get; }

        public override string ToString()
        {
            return Format(Numerator, Denominator);
        }

        internal static string Format(double numerator, double denominator)
        {
            return 0 == denominator ? "0" : (numerator / denominator).ToString("0.####", CultureInfo.InvariantCulture);
        }
    }

    public static class FreeImage
    {
        internal const string Library = "FreeImage";

        public static FREE_IMAGE_FORMAT GetFileType(string filename, int size)
        {
            return FreeImage_GetFileType(filename, size);
        }

        public static FREE_IMAGE_FORMAT GetFIFFromFilename(string filename)
        {
            return FreeImage_GetFIFFromFilename(filename);
        }

        /// <summary>
        /// Loads the file in the given format, or, for FIF_UNKNOWN, in the one found from its content
        /// or else its name; format receives the format used. Throws when the file is missing or
        /// can't be loaded as an image.
        /// </summary>
        public static FIBITMAP LoadEx(string filename, FREE_IMAGE_LOAD_FLAGS flags, ref FREE_IMAGE_FORMAT format)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("File not found.", filename);
            }

            if (FREE_IMAGE_FORMAT.FIF_UNKNOWN == format)
            {
                format = GetFileType(filename, 0);
            }

            if (FREE_IMAGE_FORMAT.FIF_UNKNOWN == format)
            {
                format = GetFIFFromFilename(filename);
            }

            FIBITMAP dib = new FIBITMAP(FREE_IMAGE_FORMAT.FIF_UNKNOWN == format ? IntPtr.Zero : FreeImage_Load(format, filename, flags));

            // The FreeImage .NET wrapper's LoadEx gives back a null bitmap when loading fails, for
            // the caller to test with IsNull. This stub throws BadImageFormatException instead, so
            // a caller gets an exception where the wrapper would give IsNull.
            if (dib.IsNull)
            {
                throw new BadImageFormatException("The file is not an image FreeImage can load.", filename);
            }

            return dib;
        }

        public static void UnloadEx(ref FIBITMAP dib)
        {
            if (!dib.IsNull)
            {
                FreeImage_Unload(dib.data);
                dib = new FIBITMAP();
            }
        }

        public static string GetFormatFromFIF(FREE_IMAGE_FORMAT fif)
        {
            return Marshal.PtrToStringAnsi(FreeImage_GetFormatFromFIF(fif));
        }

        public static FREE_IMAGE_TYPE GetImageType(FIBITMAP dib) { return FreeImage_GetImageType(dib.data); }
        public static uint GetColorsUsed(FIBITMAP dib) { return FreeImage_GetColorsUsed(dib.data); }
        public static uint GetBPP(FIBITMAP dib) { return FreeImage_GetBPP(dib.data); }
        public static uint GetWidth(FIBITMAP dib) { return FreeImage_GetWidth(dib.data); }
        public static uint GetHeight(FIBITMAP dib) { return FreeImage_GetHeight(dib.data); }
        public static uint GetLine(FIBITMAP dib) { return FreeImage_GetLine(dib.data); }
        public static uint GetDIBSize(FIBITMAP dib) { return FreeImage_GetDIBSize(dib.data); }
        public static uint GetDotsPerMeterX(FIBITMAP dib) { return FreeImage_GetDotsPerMeterX(dib.data); }
        public static uint GetDotsPerMeterY(FIBITMAP dib) { return FreeImage_GetDotsPerMeterY(dib.data); }
        public static uint GetRedMask(FIBITMAP dib) { return FreeImage_GetRedMask(dib.data); }
        public static uint GetGreenMask(FIBITMAP dib) { return FreeImage_GetGreenMask(dib.data); }
        public static uint GetBlueMask(FIBITMAP dib) { return FreeImage_GetBlueMask(dib.data); }
        public static bool HasBackgroundColor(FIBITMAP dib) { return FreeImage_HasBackgroundColor(dib.data); }

        /// <summary>
        /// Dots per inch, rounded, from the dots per meter the bitmap stores.
        /// </summary>
        public static uint GetResolutionX(FIBITMAP dib)
        {
            return (uint)(0.5 + 0.0254 * GetDotsPerMeterX(dib));
        }

        public static uint GetResolutionY(FIBITMAP dib)
        {
            return (uint)(0.5 + 0.0254 * GetDotsPerMeterY(dib));
        }

        public static bool GetBackgroundColor(FIBITMAP dib, ref RGBQUAD bkcolor)
        {
            return FreeImage_GetBackgroundColor(dib.data, ref bkcolor);
        }

        [DllImport(Library)] static extern FREE_IMAGE_FORMAT FreeImage_GetFileType(string filename, int size);
        [DllImport(Library)] static extern FREE_IMAGE_FORMAT FreeImage_GetFIFFromFilename(string filename);
        [DllImport(Library)] static extern IntPtr FreeImage_Load(FREE_IMAGE_FORMAT fif, string filename, FREE_IMAGE_LOAD_FLAGS flags);
        [DllImport(Library)] static extern void FreeImage_Unload(IntPtr dib);
        [DllImport(Library)] static extern IntPtr FreeImage_GetFormatFromFIF(FREE_IMAGE_FORMAT fif);
        [DllImport(Library)] static extern FREE_IMAGE_TYPE FreeImage_GetImageType(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetColorsUsed(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetBPP(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetWidth(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetHeight(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetLine(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetDIBSize(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetDotsPerMeterX(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetDotsPerMeterY(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetRedMask(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetGreenMask(IntPtr dib);
        [DllImport(Library)] static extern uint FreeImage_GetBlueMask(IntPtr dib);
        [DllImport(Library)] static extern bool FreeImage_HasBackgroundColor(IntPtr dib);
        [DllImport(Library)] static extern bool FreeImage_GetBackgroundColor(IntPtr dib, ref RGBQUAD bkcolor);
    }
}
