/*
 * FileMeger.Together joins a text file and a three-byte binary file into one bundle, and Cut
 * splits the bundle into two new files. Both contents must come back unchanged.
 */
using System.IO;
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class FileMegerTests
    {
        [Fact]
        public void FileMegerJoinsTwoFilesAndCutsThemBack()
        {
            string dir = RuleModel.NewFolder();
            File.WriteAllText(dir + "a", "first file");
            File.WriteAllBytes(dir + "b", new byte[] { 1, 2, 3 });
            FileMeger.Together(dir + "bundle", dir + "a", dir + "b");
            FileMeger.Cut(dir + "bundle", dir + "a2", dir + "b2");
            Assert.Equal("first file", File.ReadAllText(dir + "a2"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(dir + "b2"));
        }
    }
}
