/*
 * Reads an image file's properties into a case-insensitive name-to-text dictionary. ReadImageFile
 * loads the bitmap once, runs every getter in the static table on it, adds the file format under
 * "FileFormat", and then frees the bitmap. GetSupportedVariables lists the table's keys, which are
 * the names that ReadImageFile fills from the getters.
 */
using FreeImageAPI;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System;

namespace PELVAVAN.Variables
{
    class BitmapAccessor : IImageAccessor
    {
        public Dictionary<string, string> ReadImageFile(string path)
        {
            FIBITMAP dib = ImageLoader.LoadFile(path,out FREE_IMAGE_FORMAT imageFormat) ;
            try
            {
                // Lookups by variable name ignore case, so "width" and "Width" find the same
                // entry.
                Dictionary<string, string> variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                foreach (KeyValuePair<string, calcImageInfoDelegate> n_f in imageInfo_Name_Function)
                {
                    // Add throws on a duplicate key, but the table's own keys are unique under the
                    // same comparer, so this loop cannot collide.
                    variables.Add(n_f.Key, n_f.Value(ref dib));
                }

                // "FileFormat" is not in the getter table, so it is never in
                // GetSupportedVariables' result.
                variables.Add("FileFormat",FreeImage.GetFormatFromFIF(imageFormat).ToString());

                return variables;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether the getters succeed or throw, so the loaded bitmap is always
                // released before leaving.
                FreeImage.UnloadEx(ref dib);
            }
        }

        public string[] GetSupportedVariables()
        {
            return imageInfo_Name_Function.Keys.ToArray();
        }

        #region FreeImage GetterFunction
        /// <summary>
        /// Maps each exposed variable name to the getter that computes its text from the loaded
        /// bitmap; the order here is the order in which the getters run.
        /// </summary>
        static Dictionary<string, calcImageInfoDelegate> imageInfo_Name_Function = new Dictionary<string, calcImageInfoDelegate>(StringComparer.OrdinalIgnoreCase)
        {
            #region
            {"ImageType",calcImageType}
            ,{"PalleteSize",calcColorUsed}
            ,{"ColorDepth",calcColorDepth}
            ,{"Width",calcWidth}
            ,{"Height",calcHeight}
            ,{"WidthInBytes",calcPitch}
            ,{"DIBSize",calcDIBSize}
            ,{"DPM_X",calcXPixelsPerMeter}
            ,{"DPM_Y",calcYPixelsPerMeter}
            ,{"DPI_X",calcDotsPerInchX}
            ,{"DPI_Y",calcDotsPerInchY}
            ,{"RedMask",calcRedMask}
            ,{"GreenMask",calcGreenMask}
            ,{"BlueMask",calcBlueMask}
            ,{"IsBackgroundColor",calcHasBackgroundColor}
            ,{"BackgroundColor",calcBackgroundColor}
            #endregion
        };
        #endregion
        #region 関数
        static private string calcImageType(ref FIBITMAP dib)
        {
            // FREE_IMAGE_TYPE names start with "FIT_", so cutting the first four characters turns
            // FIT_BITMAP into "BITMAP".
            return FreeImage.GetImageType(dib).ToString().Substring(4);
        }
        static private string calcColorUsed(ref FIBITMAP dib)
        {
            return FreeImage.GetColorsUsed(dib).ToString();
        }
        static private string calcColorDepth(ref FIBITMAP dib)
        {
            return FreeImage.GetBPP(dib).ToString();
        }
        static private string calcWidth(ref FIBITMAP dib)
        {
            return FreeImage.GetWidth(dib).ToString();
        }
        static private string calcHeight(ref FIBITMAP dib)
        {
            return FreeImage.GetHeight(dib).ToString();
        }
        static private string calcPitch(ref FIBITMAP dib)
        {
            return FreeImage.GetLine(dib).ToString();
        }
        static private string calcDIBSize(ref FIBITMAP dib)
        {
            return FreeImage.GetDIBSize(dib).ToString();
        }
        static private string calcXPixelsPerMeter(ref FIBITMAP dib)
        {
            return FreeImage.GetDotsPerMeterX(dib).ToString();
        }
        static private string calcYPixelsPerMeter(ref FIBITMAP dib)
        {
            return FreeImage.GetDotsPerMeterY(dib).ToString();
        }
        static private string calcDotsPerInchX(ref FIBITMAP dib)
        {
            return FreeImage.GetResolutionX(dib).ToString();
        }
        static private string calcDotsPerInchY(ref FIBITMAP dib)
        {
            return FreeImage.GetResolutionY(dib).ToString();
        }
        static private string calcRedMask(ref FIBITMAP dib)
        {
            // X8 gives eight uppercase hex digits with leading zeros, so a mask of 0xFF0000
            // becomes "00FF0000".
            return string.Format("{0:X8}", FreeImage.GetRedMask(dib));
        }
        static private string calcGreenMask(ref FIBITMAP dib)
        {
            return string.Format("{0:X8}", FreeImage.GetGreenMask(dib));
        }
        static private string calcBlueMask(ref FIBITMAP dib)
        {
            return string.Format("{0:X8}", FreeImage.GetBlueMask(dib));
        }
        static private string calcHasBackgroundColor(ref FIBITMAP dib)
        {
            return FreeImage.HasBackgroundColor(dib).ToString();
        }
        static private string calcBackgroundColor(ref FIBITMAP dib)
        {
            RGBQUAD backColor = new RGBQUAD();
            // GetBackgroundColor fills backColor only when the bitmap has a background color and
            // reports whether it did.
            if (FreeImage.GetBackgroundColor(dib, ref backColor))
            {
                // The channels are written in A, R, G, B order, two hex digits each, so A=0,
                // R=255, G=128, B=0 gives "00FF8000".
                return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", backColor.Color.A, backColor.Color.R, backColor.Color.G, backColor.Color.B);
            }
            else
            {
                // With no background color the value is an empty string rather than a missing key,
                // so every name in the table is always present in the result.
                return "";
            }
        }
        #endregion
    }
}
