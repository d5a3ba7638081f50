/*
 * Checks that the licence reader returns an empty string for each of seven tag pairs in two cases:
 * when its path names no file, and when the file holds text that is not an encrypted licence. Both
 * tests share one helper that reads each pair.
 */
using System.IO;

using BelraRix.StoreAssistant.LicenseManager.Reader;
using Xunit;
using Tags = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities;

namespace BelraRix.StoreAssistant.Tests.LicenseManager
{
    public class ReadingToolTests
    {
        /// <summary>
        /// Reads each tag pair through GetText in turn, and the first non-empty result fails the
        /// calling test.
        /// </summary>
        private static void AssertEveryTagEmpty(ReadingTool readingTool)
        {
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagId, Tags.EndTagId));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagKey, Tags.EndTagKey));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagName, Tags.EndTagName));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagPhone, Tags.EndTagPhone));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagAddress, Tags.EndTagAddress));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagUsers, Tags.EndTagUsers));
            Assert.Equal(string.Empty, readingTool.GetText(Tags.StartTagEmail, Tags.EndTagEmail));
        }

        [Fact]
        public void MissingFileGivesEmptyTextForEveryTag()
        {
            // The file is only named inside the temp folder and never created, so the test relies
            // on nothing by that name being there.
            AssertEveryTagEmpty(new ReadingTool(Path.Combine(Path.GetTempPath(), "no-such-licence.salf")));
        }

        [Theory]
        [InlineData("<Id>1</Id><Key>K</Key><Name>N</Name><Users>5</Users>")]
        [InlineData("QUJDREVGRw==")]
        public void FileThatDoesNotDecryptGivesEmptyTextForEveryTag(string fileText)
        {
            // Plain tagged text, and Base64 that is no whole number of cipher blocks: neither is
            // the encrypted form of a licence file.
            string path = Path.GetTempFileName();
            // GetTempFileName has already created an empty file, and the case's text replaces its
            // contents before the reader is built on that path.
            File.WriteAllText(path, fileText);
            AssertEveryTagEmpty(new ReadingTool(path));
        }
    }
}
