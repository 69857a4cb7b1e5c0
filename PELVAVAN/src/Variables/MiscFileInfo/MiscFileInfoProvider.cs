/*
 * Registers five file variables (Filesize, Extension, IsReadOnly, Filename and Date), each tied to
 * a function that turns a file's info and an argument array into replacement text. In every
 * calculator arguments[0] is the variable itself and later elements are its options, so the
 * switches branch on the array length. A calculator returns null when the options match no form it
 * knows. The help path helper only builds a relative path and is not called by the variable
 * functions.
 */
using System;
using System.IO; 

using PELVAVAN.HelpClasses;

namespace PELVAVAN.Variables.MiscFileInfo
{
	internal class MiscFileInfoProvider:BaseVariableProvider
	{
        /// <summary>
        /// The variables are created before DescriptionSmall is set; the base constructor has
        /// already run.
        /// </summary>
        internal MiscFileInfoProvider():base() {
			CreateVariables_();
            DescriptionSmall = "General file information";
        }

        string generateHelpFilePath(string fileName)
        {
            // Joins the given name onto a fixed relative folder with a forward slash, for example
            // "intro.xaml" gives "FlowDocuments/MiscFileInfoProvider/intro.xaml".
            return "FlowDocuments/MiscFileInfoProvider/" + fileName;
        }

        void CreateVariables_() {
			AddVariable(
				new Variable(
					"Filesize", 
					calcFileSize)
			);

			// Drops only a leading dot, so "photo.jpg" gives "jpg"; an empty extension stays
			// empty.
			AddVariable(
				new Variable(
					"Extension", 
					((fInfo,arguments) => ((String.IsNullOrEmpty(fInfo.Extension) || '.' != fInfo.Extension[0]) ? fInfo.Extension : fInfo.Extension.Substring(1)) )
				)
			);            

			// IsReadOnly and Date pass an extra string array to Variable ahead of their
			// calculator, unlike the other three.
			AddVariable(
				new Variable(
					"IsReadOnly", 
                    new[] { "bool" },
					calcReadOnly
				)
			);

			AddVariable(
				new Variable(
					"Filename",
					calcFilename
				)
			);

            AddVariable(
                new Variable(
                    "Date",
                    new[] { "creation" },
                    calcDate
                )
            );

        }

        /// <summary>
        /// Only "creation", "lastaccess" and "lastwriter" are matched, case-sensitively on the
        /// argument array; anything else returns null.
        /// </summary>
        private string calcDate(FilesManager.FileInfoData fInfo, string[] arguments)
        {
            string dateStr = null;
            // Length 2 is the date kind alone; length 3 adds a custom format string as the third
            // element.
            switch (arguments.Length)
            {
                case 2:
                    if (arguments[1].Equals("creation"))
                    {
                        // Plain ToString uses the current culture's default date and time text,
                        // which may hold "/" or ":".
                        dateStr = fInfo.SystemInfo.CreationTime.ToString();
                    }
                    else if (arguments[1].Equals("lastaccess"))
                    {
                        dateStr = fInfo.SystemInfo.LastAccessTime.ToString();
                    }
                    else if(arguments[1].Equals("lastwriter"))
                    {
                        dateStr = fInfo.SystemInfo.LastWriteTime.ToString();
                    }
                    break;
                case 3:
                    // The custom format text is spliced into a composite format, so it is checked
                    // by Utils.ValidateDateFormat first.
                    if (Utils.ValidateDateFormat(arguments[2]))
                    {
                        if (arguments[1].Equals("creation"))
                        {
                            // A format of "yyyyMMdd" becomes the composite "{0:yyyyMMdd}" applied
                            // to the chosen time.
                            dateStr = String.Format("{0:" + arguments[2] + "}", fInfo.SystemInfo.CreationTime);
                        }
                        else if (arguments[1].Equals("lastaccess"))
                        {
                            dateStr = String.Format("{0:" + arguments[2] + "}", fInfo.SystemInfo.LastAccessTime);
                        }
                        else if (arguments[1].Equals("lastwriter"))
                        {
                            dateStr = String.Format("{0:" + arguments[2] + "}", fInfo.SystemInfo.LastWriteTime);
                        }
                    }
                    break;
                default:
                    break;
            }
            // dateStr stays null for an unknown kind, a failed format check or any other argument
            // count.
            if (dateStr != null)
            {
                // Characters not allowed in file names, such as "/" or ":" from the date text,
                // become "-".
                return Utils.CreateRegexToFindInvalidCharactersInFileName().Replace(dateStr, "-");
            }
            return null;
        }

        private string calcFilename(FilesManager.FileInfoData fInfo, string[] arguments)
        {
            // Only the last extension is dropped, so "archive.tar.gz" yields "archive.tar" as the
            // base text.
            var filename = Path.GetFileNameWithoutExtension(fInfo.Name);
            switch (arguments.Length)
            {
                case 1:                
                // {Filename}
                    return filename;
                case 2:
                // {Filename:5}
                    int start;
                    // A non-number start yields null, while a negative start or one past the end
                    // yields an empty string.
                    if (!int.TryParse(arguments[1], out start))
                    {
                        return null;
                    }
                    // A start equal to the length passes the check and Substring returns an empty
                    // string.
                    if (start >= 0 && filename.Length >= start)
                    {
                        // Start is zero-based: "holiday" with {Filename:2} gives "liday".
                        return filename.Substring(start);
                    }
                    return "";
                case 3:
                // {Filename:1:5}
                    try
                    {
                        // int.Parse throws on non-numeric text; the catch below swallows it and
                        // the method falls through to return null.
                        var start2 = int.Parse(arguments[1]);
                        var count = int.Parse(arguments[2]);
                        // A negative start or zero count gives empty text instead of throwing from
                        // Substring.
                        if (count == 0 || start2 < 0)
                        {
                            return "";
                        }
                        // The whole range must fit, else empty: "holiday" with {Filename:1:3}
                        // gives "oli", with {Filename:5:5} gives "".
                        if (filename.Length >= start2 + count)
                        {
                            // A negative count passes the earlier checks but makes Substring
                            // throw, which is caught and also ends in null.
                            return filename.Substring(start2, count);
                        }
                        return "";
                    }
                    catch (Exception)
                    { }
                    break;
                default:
                    return null;

            }
            // Reached after a caught exception in the three-argument form, such as {Filename:a:3}.
            return null;
        }

        /// <summary>
        /// Only {IsReadOnly:bool} ("0"/"1") and {IsReadOnly:string} ("false"/"true") give a value;
        /// other forms return null.
        /// </summary>
        private string calcReadOnly(FilesManager.FileInfoData fInfo, string[] arguments)
        {
            // A bare {IsReadOnly} has one element, so it falls through to null.
            var numberOfArguments = arguments.Length;
            if (numberOfArguments == 2)
            {
                // The match is case-sensitive, so "Bool" gives null.
                if (arguments[1].Equals("bool"))
                {
                    if (fInfo.SystemInfo.IsReadOnly == false)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                if (arguments[1].Equals("string"))
                {
                    if (fInfo.SystemInfo.IsReadOnly == false)
                    {
                        return "false";
                    }
                    else
                    {
                        return "true";
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sizes use whole-number division on the byte length, truncating rather than rounding.
        /// </summary>
        private string calcFileSize(FilesManager.FileInfoData fInfo, string[] arguments)
        {
            switch (arguments.Length)
            {
                case 1:
                    // {Filesize}
                    return String.Format("{0}", fInfo.SystemInfo.Length);
                case 2:
                    if (arguments[1].Equals("kb"))
                    {
                        // {Filesize:kb}
                        return String.Format("{0}Kb", fInfo.SystemInfo.Length / 1024);
                    }
                    else if (arguments[1].Equals("mb"))
                    {
                        // {Filesize:mb}
                        return String.Format("{0}Mb", fInfo.SystemInfo.Length / 1048576);
                    }
                    else if (arguments[1].Equals("auto"))
                    {
                        // {Filesize:auto}
                        if (fInfo.SystemInfo.Length >= 1048576)
                        {
                            // 5,000,000 bytes reaches the top band and gives "4Mb".
                            return String.Format("{0}Mb", fInfo.SystemInfo.Length / 1048576);
                        }
                        else if (fInfo.SystemInfo.Length < 1048576 && fInfo.SystemInfo.Length >= 1024)
                        {
                            // 1,048,575 bytes stays in the Kb band and gives "1023Kb".
                            return String.Format("{0}Kb", fInfo.SystemInfo.Length / 1024);
                        }
                        // Under 1024 bytes the count is shown without a unit, so 500 bytes gives
                        // "500".
                        return String.Format("{0}", fInfo.SystemInfo.Length);
                    }
                    // An unknown unit such as "gb" reaches here and the method returns null.
                    break;
                default:
                    break;
            }
            return null;
        }
	}
}
