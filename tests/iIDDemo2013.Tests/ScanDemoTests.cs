/*
 * Round-trips a hand-built scan list through Serializer.XML.SaveToXML into a temporary file and
 * reads it back with LINQ to XML. The checks name the XML elements directly, so they fix the saved
 * file format, element names included, and not just the in-memory object.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using microsensys.DevTools;
using ScanDemoControl.xml;
using Xunit;

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of SCANdemo (003) that its save job rests on.</summary>
    public class ScanDemoTests
    {
        [Fact]
        public void SaveXml_FileHoldsTheScanListWithScansTimestampsAndRssi()
        {
            XMLInfo info = new XMLInfo { Name = "SCAN_test", ReaderID = "12345", NumOfSelectedAntenna = 2 };
            TagInfo tag = new TagInfo { NumberOfScans = 2, TagID = "E0 04 01 00", TagType = "ISO 15693" };
            tag.Timestamps.Add(new DateTime(2013, 5, 17, 10, 0, 0));
            tag.Timestamps.Add(new DateTime(2013, 5, 17, 10, 0, 1));
            tag.RSSIvalues.Add(new RssiInfo { AntNumber = 2, Value = -52.5 });
            info.Transponders.Add(tag);

            // A Guid in the name keeps parallel or repeated runs from sharing a file, and the
            // finally block removes the file even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "ScanDemoTests_" + Guid.NewGuid() + ".xml");
            try
            {
                // msg is shown as the failure message, so a failed save reports the serializer's
                // reason.
                Assert.True(Serializer.XML.SaveToXML<XMLInfo>(path, info, out string msg), msg);
                XElement root = XDocument.Load(path).Root;
                Assert.Equal("SCAN_test", (string)root.Element("Name"));
                Assert.Equal("12345", (string)root.Element("ReaderID"));
                Assert.Equal(2, (int)root.Element("NumOfSelectedAntenna"));
                // Single requires exactly one TagInfo element under Transponders.
                XElement saved = root.Element("Transponders").Elements("TagInfo").Single();
                Assert.Equal("E0 04 01 00", (string)saved.Element("TagID"));
                Assert.Equal(2, saved.Element("Timestamps").Elements().Count());
                // The RSSI entry is written as nested RssiInfo/Value elements, and the double cast
                // parses them back.
                Assert.Equal(-52.5, (double)saved.Element("RSSIvalues").Element("RssiInfo").Element("Value"));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
