/*
 * Lists the keys by which file entries can be sorted.
 */
namespace PELVAVAN.HelpClasses
{
    internal enum ColumnSortTypeInfo
    {
        OldName,
        Size,
        FileCreationDate,
        Location
    }
}
