/*
 * Runs ProcessManager.Instance.preview over FileInfoData built from empty files in a temporary
 * folder and reads back each NewName. The tests cover every rule type: add, remove and replace
 * text, case change and counter. The expected names show that rules work on the name part and
 * leave the extension alone unless an option includes it. Rules run in list order, and disabled
 * rules are skipped. A file whose rule throws, or every file when the data is flagged invalid,
 * gets the InvalidCharacters resource text as its name.
 */
using System.Collections.Generic;
using System.Linq;
using PELVAVAN.Items.AddText;
using PELVAVAN.Items.Counter;
using PELVAVAN.Items.Misc;
using PELVAVAN.Items.RemoveText;
using PELVAVAN.Items.ReplaceText;
using PELVAVAN.Singletons;
using Xunit;

namespace PELVAVAN.Tests
{
    /// <summary>
    /// ProcessManager.preview, as MainWindow calls it, with each rule type.
    /// </summary>
    public class PreviewTests
    {
        /// <summary>
        /// The resource text preview writes as NewName for a failed or invalid file, so the
        /// expected values follow the resource.
        /// </summary>
        static string Invalid
        {
            get { return Properties.Resources.InvalidCharacters; }
        }

        /// <summary>
        /// New names of files with the given names after previewing the rules.
        /// </summary>
        static string[] Preview(IEnumerable<string> names, bool isValidData, params BaseRenameItem[] rules)
        {
            using (var folder = new TempFolder())
            {
                // CurrentPositionInList is set to the list index because the counter numbers files
                // from that field.
                var files = names.Select((name, index) => new FilesManager.FileInfoData(folder.File(name)) { CurrentPositionInList = index }).ToList();
                ProcessManager.Instance.preview(rules.ToList(), files, isValidData);
                // The folder is deleted when the using ends, but NewName has already been
                // computed, so only the strings are returned.
                return files.Select(file => file.NewName).ToArray();
            }
        }

        /// <summary>
        /// Single file with valid data, for tests that need one name.
        /// </summary>
        static string Preview(string name, params BaseRenameItem[] rules)
        {
            return Preview(new[] { name }, true, rules)[0];
        }

        [Fact]
        public void AddText_PrefixSuffixAndCustomPosition()
        {
            // Prefix and suffix go around the name part, and ".jpg" stays at the end.
            Assert.Equal("pre_holiday_suf.jpg", Preview("holiday.jpg", new AddTextItem { Prefix = "pre_", Suffix = "_suf" }));

            var inside = new AddTextItem { Prefix = "p" };
            // The expected "phoXliday" places X at index 3 of "pholiday", so the custom insert
            // counts positions after the prefix is added.
            inside.CustomPosition = new InsertTextCustomPosition { IsEnable = true, Position = "3", Text = "X" };
            Assert.Equal("phoXliday.jpg", Preview("holiday.jpg", inside));

            var pastEnd = new AddTextItem();
            // "holiday" has 7 characters, so position 8 is past the end and nothing is inserted
            // until IsAddTextToEnd is set.
            pastEnd.CustomPosition = new InsertTextCustomPosition { IsEnable = true, Position = "8", Text = "X" };
            Assert.Equal("holiday.jpg", Preview("holiday.jpg", pastEnd));

            pastEnd.CustomPosition.IsAddTextToEnd = true;
            Assert.Equal("holidayX.jpg", Preview("holiday.jpg", pastEnd));
        }

        [Fact]
        public void RemoveText_CountsPositionStringCharsAndRegex()
        {
            // BeginCount 2 drops "ho" and EndCount 3 drops "day"; counts of 10 exceed the 7
            // characters and empty the name, but the extension stays.
            Assert.Equal("liday.jpg", Preview("holiday.jpg", new RemoveTextItem { BeginCount = 2 }));
            Assert.Equal("holi.jpg", Preview("holiday.jpg", new RemoveTextItem { EndCount = 3 }));
            Assert.Equal(".jpg", Preview("holiday.jpg", new RemoveTextItem { BeginCount = 10 }));
            Assert.Equal(".jpg", Preview("holiday.jpg", new RemoveTextItem { EndCount = 10 }));

            var position = new RemoveTextItem();
            // Position is zero-based: index 1 with count 2 removes "ol"; at index 5 a count of 10
            // runs past the end and removes only "ay".
            position.CustomPosition.Position = 1;
            position.CustomPosition.Count = 2;
            Assert.Equal("hiday.jpg", Preview("holiday.jpg", position));
            position.CustomPosition.Position = 5;
            position.CustomPosition.Count = 10;
            Assert.Equal("holid.jpg", Preview("holiday.jpg", position));

            // Matching ignores case by default, so "OLI" removes "oli"; with
            // RemoveString_MatchCase nothing matches.
            Assert.Equal("hday.jpg", Preview("holiday.jpg", new RemoveTextItem { RemoveString = "OLI" }));
            Assert.Equal("holiday.jpg", Preview("holiday.jpg", new RemoveTextItem { RemoveString = "OLI", RemoveString_MatchCase = true }));
            // RemoveChars is a set of single characters, and every occurrence is removed; "b" also
            // takes "B" unless RemoveChars_MatchCase is set, and an empty set changes nothing.
            Assert.Equal("aBc.txt", Preview("a--B_c.txt", new RemoveTextItem { RemoveChars = "-_" }));
            Assert.Equal("ac.txt", Preview("a--B_c.txt", new RemoveTextItem { RemoveChars = "-_b" }));
            Assert.Equal("aBc.txt", Preview("a--B_c.txt", new RemoveTextItem { RemoveChars = "-_b", RemoveChars_MatchCase = true }));
            Assert.Equal("a--B_c.txt", Preview("a--B_c.txt", new RemoveTextItem { RemoveChars = "" }));
            // Every regex match is removed, here the run "123".
            Assert.Equal("img.png", Preview("img123.png", new RemoveTextItem { RemoveRegex = "[0-9]+" }));
        }

        [Fact]
        public void ReplaceText_PlainRegexAndMatchCase()
        {
            Assert.Equal("holinight.jpg", Preview("holiday.jpg", new ReplaceTextItem { FindString = "DAY", ReplaceString = "night" }));
            Assert.Equal("holiday.jpg", Preview("holiday.jpg", new ReplaceTextItem { FindString = "DAY", ReplaceString = "night", IsMatchCase = true }));
            Assert.Equal("hld-d.jpg", Preview("holiday-day.jpg", new ReplaceTextItem { FindString = "[aeiouy]", IsRegex = true }));
            Assert.Equal("H_L_D_Y.jpg", Preview("HOLIDAY.jpg", new ReplaceTextItem { FindString = "[aeiou]", ReplaceString = "_", IsRegex = true }));
            Assert.Equal("HOLIDAY.jpg", Preview("HOLIDAY.jpg", new ReplaceTextItem { FindString = "[aeiou]", ReplaceString = "_", IsRegex = true, IsMatchCase = true }));
            // An empty FindString leaves the name unchanged, whatever ReplaceString is.
            Assert.Equal("holiday.jpg", Preview("holiday.jpg", new ReplaceTextItem { ReplaceString = "x" }));
        }

        [Fact]
        public void Misc_ChangesCaseOfNameAndOptionallyExtension()
        {
            var upper = new MiscItem();
            upper.CaseModification.IsEnable = true;
            // Once enabled, the default Mode is upper case; the extension changes only with
            // IsProcessExtension.
            Assert.Equal("HOLIDAY.jpg", Preview("Holiday.jpg", upper));
            upper.CaseModification.IsProcessExtension = true;
            Assert.Equal("HOLIDAY.JPG", Preview("Holiday.jpg", upper));

            var lower = new MiscItem();
            lower.CaseModification.IsEnable = true;
            lower.CaseModification.Mode = MiscItem.CaseMode.Lower;
            Assert.Equal("holiday.JPG", Preview("Holiday.JPG", lower));
            lower.CaseModification.IsProcessExtension = true;
            Assert.Equal("holiday.jpg", Preview("Holiday.JPG", lower));

            // A MiscItem left at its defaults is not enabled and changes nothing.
            Assert.Equal("Holiday.jpg", Preview("Holiday.jpg", new MiscItem()));
        }

        [Fact]
        public void Counter_NumbersFromTheFirstPreviewedRow()
        {
            var names = new[] { "a.txt", "bcd.txt", "e.txt" };
            // Defaults give two digits at the start, and numbers 1, 2, 3 for positions 0 to 2;
            // BeginNumber 10 with StepNumber 5 gives 10 + 5 × position, so 010, 015, 020.
            Assert.Equal(new[] { "01a.txt", "02bcd.txt", "03e.txt" }, Preview(names, true, new CounterItem()));
            Assert.Equal(new[] { "a010.txt", "bcd015.txt", "e020.txt" },
                Preview(names, true, new CounterItem { PositionToInsert = CounterItem.TextPosition.AtEnd, BeginNumber = 10, StepNumber = 5, DigitCount = 3 }));
            // AtCustom with position 1 inserts after the first character, so "bcd" becomes "b2cd".
            Assert.Equal(new[] { "a1.txt", "b2cd.txt", "e3.txt" },
                Preview(names, true, new CounterItem { PositionToInsert = CounterItem.TextPosition.AtCustom, CustomPosition = 1, DigitCount = 1 }));

            using (var folder = new TempFolder())
            {
                var files = new List<FilesManager.FileInfoData>
                {
                    new FilesManager.FileInfoData(folder.File("x.txt")) { CurrentPositionInList = 5 },
                    new FilesManager.FileInfoData(folder.File("y.txt")) { CurrentPositionInList = 6 },
                };
                // Positions 5 and 6 give 06 and 07, so the number comes from
                // CurrentPositionInList, not from the file's place in the passed list.
                ProcessManager.Instance.preview(new List<BaseRenameItem> { new CounterItem() }, files, true);
                Assert.Equal(new[] { "06x.txt", "07y.txt" }, files.Select(file => file.NewName));
            }
        }

        [Fact]
        public void RulesRunInOrderAndDisabledOnesAreSkipped()
        {
            var disabled = new AddTextItem { Prefix = "off_", IsEnable = false };
            // The prefix "a_" is applied first, so the replace rule finds it and turns it into
            // "b_"; the disabled "off_" prefix leaves no trace.
            Assert.Equal("b_holiday.jpg", Preview("holiday.jpg", new AddTextItem { Prefix = "a_" }, disabled, new ReplaceTextItem { FindString = "a_", ReplaceString = "b_" }));
        }

        [Fact]
        public void FailingRuleMarksOnlyItsFileAndInvalidDataMarksAll()
        {
            // Count -1 makes Remove throw for a name longer than the position; "ab" is left alone.
            var failing = new RemoveTextItem();
            failing.CustomPosition.Position = 2;
            failing.CustomPosition.Count = -1;
            // The results stay in input order, and only the file whose rule threw gets the invalid
            // text.
            Assert.Equal(new[] { "ab.txt", Invalid }, Preview(new[] { "ab.txt", "abcd.txt" }, true, failing));

            // With isValidData false, every file is marked invalid even though the prefix rule
            // itself would succeed.
            Assert.Equal(new[] { Invalid, Invalid }, Preview(new[] { "ab.txt", "abcd.txt" }, false, new AddTextItem { Prefix = "x" }));
        }
    }
}
