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

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of TEXTdemo (005) that its field list, dataset and logging jobs rest on.</summary>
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
            Directory.Delete(Path.GetDirectoryName(Serializer.XML.SaveSettings.GetPath<TextDemoSettings>(appName)), true);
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

    }
}
