namespace PELVAVAN.MainObjects
{
    /// <summary>
    /// Strategy for where renamed files end up; it is initialized before saving and finished after.
    /// </summary>
    interface IFileSaver
    {
        string GetNewFileLocation(FilesManager.FileInfoData file);
        void   SaveFile(FilesManager.FileInfoData file);
        void   InitFileSaver(object data);
        void   DoneFileSaver(object data);
    }
}
