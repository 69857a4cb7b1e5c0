/*
 * Loads an image with FreeImage and reports the format it used. The format is detected first from
 * the file contents and then from the file name. A known format is loaded with full pixel data,
 * while an unknown one is passed to LoadEx with the no-pixels flag.
 */
using System.Drawing.Imaging;
using PELVAVAN;
using PELVAVAN.HelpClasses;
using FreeImageAPI;



namespace PELVAVAN.Variables
{
	internal class ImageLoader
	{
		static internal FIBITMAP LoadFile(string filePath_, out FREE_IMAGE_FORMAT format_ )
		{
            FREE_IMAGE_FORMAT format = FreeImageAPI.FreeImage.GetFileType(filePath_, 0);
            FREE_IMAGE_LOAD_FLAGS freeImageLoadFlagsMetaData = FREE_IMAGE_LOAD_FLAGS.LOAD_NOPIXELS;

            // Content detection wins, and the file extension is used only when the content cannot
            // be recognised.
            if (FREE_IMAGE_FORMAT.FIF_UNKNOWN == format)
            {
                format = FreeImageAPI.FreeImage.GetFIFFromFilename(filePath_);
            }

            FIBITMAP dib;
            if (FREE_IMAGE_FORMAT.FIF_UNKNOWN != format)
            {
                dib = FreeImageAPI.FreeImage.LoadEx(filePath_, FREE_IMAGE_LOAD_FLAGS.DEFAULT, ref format);
            }
            else
            {
                dib = FreeImageAPI.FreeImage.LoadEx(filePath_, freeImageLoadFlagsMetaData, ref format);
            }
            // LoadEx takes the format by ref, so the caller receives the value as it stands after
            // loading.
            format_ = format;

			return dib;
		}
	}


}
