/*
 * Checks how variables in a rule's text become part of a new file name. Each test registers a
 * rule's text property with VariablesManager and then runs ProcessManager.preview on one file.
 * Prefixed recovers just the added prefix from the resulting NewName. Files come from TempFolder,
 * either zero-filled or copied from its Data folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PELVAVAN.Items.AddText;
using PELVAVAN.Singletons;
using Xunit;

namespace PELVAVAN.Tests
{
    /// <summary>
    /// Variables in a rule's text, joined as MainWindow joins them: the text changes, the variable is
    /// located for the rule's property, and the preview computes it per file.
    /// </summary>
    public class VariablesTests
    {
        /// <summary>
        /// Replaces each of \ / : * ? " &lt; &gt; | with a hyphen, so expected dates and fractions
        /// take the same form that the names produced here take.
        /// </summary>
        static string FileName(string path)
        {
            return Regex.Replace(path, "[\\\\/:*?\"<>|]", "-");
        }

        /// <summary>
        /// The file's new name after a rule that prefixes it with text.
        /// </summary>
        static string Prefixed(string path, string text)
        {
            var rule = new AddTextItem { Prefix = text };
            VariablesManager.Instance.LocateVariable(rule, rule, typeof(AddTextItem).GetProperty("Prefix"));

            var file = new FilesManager.FileInfoData(path);
            ProcessManager.Instance.preview(new List<BaseRenameItem> { rule }, new List<FilesManager.FileInfoData> { file }, true);
            // NewName ends with the unchanged original name, so cutting Name.Length characters off
            // the end leaves the prefix: "holiday_jpg_holiday.jpg" minus "holiday.jpg" gives
            // "holiday_jpg_".
            return file.NewName.Substring(0, file.NewName.Length - file.Name.Length);
        }

        [Fact]
        public void FileVariables()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("holiday.jpg", 3000);
                var info = new FileInfo(path);

                Assert.Equal("holiday_jpg_", Prefixed(path, "{Filename}_{Extension}_"));
                // On "holiday", {Filename:2} skips two characters to give "liday", and
                // {Filename:1:3} takes three characters from index 1 to give "oli". A span of five
                // from index 5 overruns the seven characters and gives empty text.
                Assert.Equal("liday|oli||", Prefixed(path, "{Filename:2}|{Filename:1:3}|{Filename:5:5}|"));
                // 3000 bytes divided by 1024 is about 2.93, shown as 2Kb. The fresh file is
                // writable, so the bool form gives 0.
                Assert.Equal("3000 2Kb 2Kb 0 ", Prefixed(path, "{Filesize} {Filesize:kb} {Filesize:auto} {IsReadOnly:bool} "));
                Assert.Equal(FileName(info.CreationTime.ToString()) + "_" + info.CreationTime.ToString("yyyy") + "_", Prefixed(path, "{Date:creation}_{Date:creation:yyyy}_"));
                // An unknown format argument empties the variable, while an unknown variable name
                // stays as literal text.
                Assert.Equal("[]{Nothing}", Prefixed(path, "[{Filename:x}]{Nothing}"));
            }
        }

        [Fact]
        public void ClearingTheTextDropsTheMapping()
        {
            var rule = new AddTextItem { Prefix = "{Filename}" };
            var prefix = typeof(AddTextItem).GetProperty("Prefix");
            VariablesManager.Instance.LocateVariable(rule, rule, prefix);
            Assert.True(VariablesManager.Instance.GetVariablesManagerForItem(rule).propertyDict.ContainsKey(prefix));

            rule.Prefix = "plain";
            VariablesManager.Instance.LocateVariable(rule, rule, prefix);
            // Once the text holds no variable, locating again removes the rule's whole entry, not
            // just the property.
            Assert.Null(VariablesManager.Instance.GetVariablesManagerForItem(rule));
        }

        [Fact]
        public void VariablesOfALoadedRuleAreFoundInItsCustomPosition()
        {
            var rule = new AddTextItem();
            rule.CustomPosition = new InsertTextCustomPosition { IsEnable = true, Position = "1", Text = "{Extension}_" };
            // As MainWindow does for the rules of a loaded project or of a clone.
            foreach (var found in Variables.RuntimeVariableSearcher.FindVariables(new BaseRenameItem[] { rule }))
            {
                // Each pair links the object holding a text property to that property, so
                // registration targets the custom position rather than the rule itself.
                foreach (var property in found.Value.owner_propertyInfo_List)
                {
                    VariablesManager.Instance.LocateVariable(found.Key, property.Key, property.Value);
                }
            }

            using (var folder = new TempFolder())
            {
                var file = new FilesManager.FileInfoData(folder.File("holiday.jpg"));
                ProcessManager.Instance.preview(new List<BaseRenameItem> { rule }, new List<FilesManager.FileInfoData> { file }, true);
                // Position "1" places the text before the first character of the name.
                Assert.Equal("jpg_holiday.jpg", file.NewName);
            }
        }

        [Fact]
        public void ImageAndExifVariables()
        {
            using (var folder = new TempFolder())
            {
                string photo = folder.Copy("exif.jpg", "photo.jpg");
                Assert.Equal("6x4x24_", Prefixed(photo, "{IMG_Width}x{IMG_Height}x{IMG_ColorDepth}_"));
                // The exposure time of 1/100 appears with its slash turned into a hyphen.
                Assert.Equal("TestCam_T100_" + FileName(new DateTime(2021, 3, 3, 14, 5, 9).ToString()) + "_2.8_1-100_-0.3333_",
                    Prefixed(photo, "{EXIF_Make}_{EXIF_EquipmentModel}_{EXIF_DateTimeOriginal}_{EXIF_FNumber}_{EXIF_ExposureTime}_{EXIF_ExposureBiasValue}_"));

                string plain = folder.Copy("noexif.jpg", "plain.jpg");
                // Missing EXIF tags give empty text while the image width is still read.
                Assert.Equal("6_[]", Prefixed(plain, "{IMG_Width}_[{EXIF_Make}{EXIF_DateTimeOriginal}]"));

                string text = folder.File("notimage.jpg");
                File.WriteAllText(text, "not an image");
                // Text content under a .jpg name gives empty image and EXIF values rather than an
                // error.
                Assert.Equal("[]", Prefixed(text, "[{IMG_Width}{EXIF_Make}]"));
            }
        }
    }
}
