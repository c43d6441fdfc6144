/*
 * Saves a TextDemoSettings object to the XML settings store under a throwaway app name, loads it
 * back and checks that the view flag, selected dataset, field list and datasets survive the round
 * trip.
 */
using System;
using System.IO;
using System.Linq;
using CustomControls.MemoryControls;
using microsensys.DevTools;
using TextDemoControl.Settings;
using Xunit;

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of TEXTdemo (005) that its field list and dataset jobs rest on.</summary>
    public class TextDemoTests
    {
        [Fact]
        public void Settings_NoneUntilSavedThenTheFieldsAndDatasets()
        {
            // A fresh GUID-based name means no settings file exists yet, so the first Load must
            // report false.
            string appName = "iIDDemo2013.Tests_" + Guid.NewGuid().ToString("N");
            Assert.False(Serializer.XML.SaveSettings.Load(appName, out TextDemoSettings settings));

            settings = new TextDemoSettings { AdvancedView = false, LastSelectedDataset = 2 };
            settings.ListOfControlInfo.Add(new RWControlInfo(RWOperations.WRITE_AND_LOCK, "Name", 8, 16, true, Formats.HEX, "41 42", true));
            // A default-constructed entry; the test expects it to reload with Operation WRITE.
            settings.ListOfControlInfo.Add(new RWControlInfo());
            DataSet second = new DataSet(2);
            second.ContentList.AddRange(new[] { "Ann", "Bob" });
            settings.Datasets.Add(second);
            Assert.True(Serializer.XML.SaveSettings.Save(appName, settings));

            Assert.True(Serializer.XML.SaveSettings.Load(appName, out TextDemoSettings loaded));
            // Removes the saved file's folder right after loading, before any assert can fail and
            // leave it behind.
            Directory.Delete(Path.GetDirectoryName(Serializer.XML.SaveSettings.GetPath<TextDemoSettings>(appName)), true);
            Assert.False(loaded.AdvancedView);
            Assert.Equal(2u, loaded.LastSelectedDataset);
            RWControlInfo field = loaded.ListOfControlInfo[0];
            // Packing both sides into arrays checks all eight values in constructor argument order
            // with one assert.
            Assert.Equal(new object[] { RWOperations.WRITE_AND_LOCK, "Name", 8, 16, true, Formats.HEX, "41 42", true },
                         new object[] { field.Operation, field.OperationTitle, field.RWFrom, field.RWLength, field.IsSelectedToExecute, field.Format, field.Contents, field.IsFixedField });
            Assert.Equal(RWOperations.WRITE, loaded.ListOfControlInfo[1].Operation);
            // Single also asserts that exactly one dataset came back.
            Assert.Equal(2u, loaded.Datasets.Single().DatasetNumber);
            Assert.Equal(new[] { "Ann", "Bob" }, loaded.Datasets.Single().ContentList);
        }
    }
}
