/*
 * Declares a contract for reading an image file into string key-value pairs and listing its
 * supported variable names, plus delegates that compute a variable's text from file data and
 * arguments, a FreeImage bitmap, or metadata models.
 */
using System.Collections.Generic;
using FreeImageAPI;
using FreeImageAPI.Metadata;

namespace PELVAVAN.Variables
{
    internal interface IImageAccessor
    {
        System.Collections.Generic.Dictionary<string, string>
            ReadImageFile(string path);

        string[] GetSupportedVariables();
    }

    public delegate string calcVariableDelegate(FilesManager.FileInfoData fInfo, string[] arguments);
    internal delegate string calcImageInfoDelegate(ref FIBITMAP dib);
    internal delegate string calcMetadataImageInfoDelegate(List<MetadataModel> models);
}
