/*
 * Writes a one-table config and opens it through s_path, then renames the first Specialty record
 * and saves. The file is then reopened by full path, saved as a copy, and the edited name must be
 * found in both files.
 */
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class StorageTests
    {
        [Fact]
        public void OpenSaveAndSaveAsKeepAnEditedRecord()
        {
            string dir = RuleModel.NewFolder();
            RuleModel.Write(dir + "Cfg.BRITETIX", RuleModel.Table("Specialty", new[] { "ID:0:2", "Name:2:0" }, "1,'Civil'"));
            BRITETIXStorage.s_path = dir;
            BRITETIXStorage storage = new BRITETIXStorage("Cfg.BRITETIX");
            storage.Open();
            storage.BRITETIXModel.GetDatabases(0).TableByName("Specialty")[0].SetAsString("Name", "Site");
            Assert.True(storage.Save());

            BRITETIXStorage reopened = new BRITETIXStorage("Cfg.BRITETIX");
            Assert.True(reopened.OpenOfPath(dir + "Cfg.BRITETIX"));
            Assert.Equal("Site", reopened.BRITETIXModel.GetDatabases(0).TableByName("Specialty")[0].GetAsString("Name"));

            bool savedAs = false;
            // SaveAs runs inside MetaConfigFormTests.AnsweringModals, which deals with any dialog
            // it opens so the call can return.
            MetaConfigFormTests.AnsweringModals(() => savedAs = reopened.SaveAs(dir + "Copy.BRITETIX"));
            Assert.True(savedAs);
            BRITETIXStorage copy = new BRITETIXStorage("Copy.BRITETIX");
            Assert.True(copy.OpenOfPath(dir + "Copy.BRITETIX"));
            Assert.Equal("Site", copy.BRITETIXModel.GetDatabases(0).TableByName("Specialty")[0].GetAsString("Name"));
        }
    }
}
