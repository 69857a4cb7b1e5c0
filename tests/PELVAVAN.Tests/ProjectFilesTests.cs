/*
 * Tests ProjectWriterReader and ProjectSettings. A ProjectSettings is saved to an XML project
 * file, its root element and version attribute are checked, and it is loaded back by expected
 * type. Loading well-formed XML that is not a project throws. Clone copies the nested
 * DestinationFolder instead of sharing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PELVAVAN.HelpClasses;
using PELVAVAN.MainObjects;
using PELVAVAN.Singletons;
using Xunit;

namespace PELVAVAN.Tests
{
    public class ProjectFilesTests
    {
        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            using (var folder = new TempFolder())
            {
                var settings = new ProjectSettings();
                settings.DestinationFolder.IsEnableDestinationCopyFolder = true;
                settings.DestinationFolder.FolderType = ProjectSettings.DestinationFolderType.SubFolder;
                settings.DestinationFolder.FolderPath = @"C:\out";
                string path = Path.Combine(folder.Path, "project.frmrnmr");

                // Saving takes an array of objects; loading takes the list of types it expects and
                // fills the caller's list through ref.
                ProjectWriterReader.saveProjectAtFile(path, new object[] { settings });
                XElement root = XElement.Load(path);
                Assert.Equal("PELVAVAN", root.Name.LocalName);
                // The version attribute is stamped from Utils.AppVersion.
                Assert.Equal(Utils.AppVersion, (string)root.Attribute("version"));

                var loaded = new List<object>();
                ProjectWriterReader.loadProjectFromFile(path, new[] { typeof(ProjectSettings) }, ref loaded);
                // Single checks that exactly one object was loaded, and IsType checks that it is a
                // ProjectSettings before its nested settings are compared.
                var back = Assert.IsType<ProjectSettings>(Assert.Single(loaded)).DestinationFolder;
                Assert.True(back.IsEnableDestinationCopyFolder);
                Assert.Equal(ProjectSettings.DestinationFolderType.SubFolder, back.FolderType);
                Assert.Equal(@"C:\out", back.FolderPath);
            }
        }

        [Fact]
        public void AFileThatIsNotAProjectFailsToLoad()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("notes.frmrnmr");
                // The file is valid XML with a different root, so the failure comes from its
                // content, not from parsing; ThrowsAny accepts any exception type.
                File.WriteAllText(path, "<notes><line>hello</line></notes>");
                var loaded = new List<object>();
                Assert.ThrowsAny<Exception>(() => ProjectWriterReader.loadProjectFromFile(path, new[] { typeof(ProjectSettings) }, ref loaded));
            }
        }

        [Fact]
        public void CloneIsADeepCopy()
        {
            var settings = new ProjectSettings();
            settings.DestinationFolder.FolderPath = "a";
            var clone = (ProjectSettings)settings.Clone();
            clone.DestinationFolder.FolderPath = "b";
            clone.DestinationFolder.IsEnableDestinationCopyFolder = true;
            // The clone's nested changes leave the original's values as they were, so
            // DestinationFolder was copied, not shared.
            Assert.Equal("a", settings.DestinationFolder.FolderPath);
            Assert.False(settings.DestinationFolder.IsEnableDestinationCopyFolder);
        }
    }
}
