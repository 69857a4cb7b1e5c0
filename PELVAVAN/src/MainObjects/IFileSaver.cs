using System;
using System.IO;
using static PELVAVAN.FilesManager;

namespace PELVAVAN.MainObjects
{
    /// <summary>
    /// File Saver Interface
    /// </summary>
    public interface IFileSaver
    {

        /// <summary>
        /// Actions to initialize any atributes during runtime
        /// e.g. XML Document atributes
        /// 
        /// <br>
        /// This method will be called before any action regarting saving/moving
        /// </br>
        /// </summary>
        void InitFileSaver(Object data);


        /// <summary>
        /// Actions regarding save a file during movement of files
        /// </summary>
        /// <param name="file">Information about files manager</param>
        void SaveFile(FileInfoData file);


        /// <summary>
        /// This method will return a string location of the <paramref name="file"/>.
        /// </summary>
        string GetNewFileLocation(FileInfoData file);


        /// <summary>
        /// <br>
        /// This method will be called at the end of any action regarting saving/moving
        /// </br>
        /// </summary>
        void DoneFileSaver(Object data);
    }
}
