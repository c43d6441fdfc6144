using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CustomControls.MemoryControls;
using microsensys.DevTools;
using TextDemoControl;
using TextDemoControl.Logging;
using TextDemoControl.Settings;
using Xunit;
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of TEXTdemo (005) that its field list, dataset, logging and lock jobs rest on.</summary>
    public class TextDemoTests
    {
        [Fact]
        public void Settings_NoneUntilSavedThenTheFieldsAndDatasets()
        {
            string appName = "iIDDemo2013.Tests_" + Guid.NewGuid().ToString("N");
            Assert.False(Serializer.XML.SaveSettings.Load(appName, out TextDemoSettings settings));

            settings = new TextDemoSettings { AdvancedView = false, LastSelectedDataset = 2 };
            settings.ListOfControlInfo.Add(new RWControlInfo(RWOperations.WRITE_AND_LOCK, "Name", 8, 16, true, Formats.HEX, "41 42", true));
            settings.ListOfControlInfo.Add(new RWControlInfo());
            DataSet second = new DataSet(2);
            second.ContentList.AddRange(new[] { "Ann", "Bob" });
            settings.Datasets.Add(second);
            Assert.True(Serializer.XML.SaveSettings.Save(appName, settings));

            Assert.True(Serializer.XML.SaveSettings.Load(appName, out TextDemoSettings loaded));
            Assert.False(loaded.AdvancedView);
            Assert.Equal(2u, loaded.LastSelectedDataset);
            RWControlInfo field = loaded.ListOfControlInfo[0];
            Assert.Equal(new object[] { RWOperations.WRITE_AND_LOCK, "Name", 8, 16, true, Formats.HEX, "41 42", true },
                         new object[] { field.Operation, field.OperationTitle, field.RWFrom, field.RWLength, field.IsSelectedToExecute, field.Format, field.Contents, field.IsFixedField });
            Assert.Equal(RWOperations.WRITE, loaded.ListOfControlInfo[1].Operation);
            Assert.Equal(2u, loaded.Datasets.Single().DatasetNumber);
            Assert.Equal(new[] { "Ann", "Bob" }, loaded.Datasets.Single().ContentList);
        }

        [Fact]
        public void LogXml_LockedIsWrittenOnlyForLockedFields()
        {
            xmlLogging log = new xmlLogging { TransponderID = "E0 04 01 00", OperationType = "WRITE", ReaderID = 12345 };
            log.FieldList.Add(new FieldInfo { Description = "Name", From = 0, Length = 4, Content = "Ann ", BytesHex = "41 6E 6E 20" });
            log.FieldList.Add(new FieldInfo { Description = "Id", From = 4, Length = 2, Content = "07", BytesHex = "30 37", Locked = true });

            string path = Path.Combine(Path.GetTempPath(), "TextDemoTests_" + Guid.NewGuid() + ".xml");
            try
            {
                Assert.True(Serializer.XML.SaveToXML<xmlLogging>(path, log));
                XElement root = XDocument.Load(path).Root;
                Assert.Equal("E0 04 01 00", (string)root.Element("TransponderID"));
                Assert.Equal("WRITE", (string)root.Element("OperationType"));
                XElement[] fields = root.Element("FieldList").Elements("FieldInfo").ToArray();
                Assert.Equal("41 6E 6E 20", (string)fields[0].Element("BytesHex"));
                Assert.Null(fields[0].Element("Locked"));
                Assert.True((bool)fields[1].Element("Locked"));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void CommandTables_LockUsesTheOptionFlagOfTheReadAndWriteSequences()
        {
            // startLockOperation sends the read sequence, then the option flag and the block locks
            Assert.Equal(ReadCommandBytes.ISO15693_SetOptionFlag_CMD, LockCommandBytes.ISO15693_SetOptionFlag_CMD);
            Assert.Equal(WriteCommandBytes.ISO15693_SetOptionFlag_CMD, LockCommandBytes.ISO15693_SetOptionFlag_CMD);
            Assert.Equal(iIDv4.Reader_CMDs.GetSetOptionflag, LockCommandBytes.v4_ISO15693_SetOptionFlag_CMDs);
            Assert.Equal(ReadCommandBytes.v4_ISO15693_SetOptionFlag_CMDs, WriteCommandBytes.v4_ISO15693_SetOptionFlag_CMDs);
            Assert.Equal(iIDv4.HF_CMDs.LockBlock_ISO15693, LockCommandBytes.v4_ISO15693_LockBlock_CMDs);
            // the iID-G and PicoTAG searches are one command: the first of the two in the mask finds the tag
            Assert.Equal(ScanCommandBytes.getIIDG_CMD, ScanCommandBytes.getPicoTAG_CMD);
        }
    }
}
