/*
 * Pauses a running scan, collects one log per sensor panel, lets the user choose CSV or XML,
 * writes one file per log into the application's documents folder, reports the result and then
 * resumes the scan. The save handler runs this flow in order. GetTELIDLogInfo stamps each log with
 * the reader ID and one shared save time. SaveToCSV or SaveToXML each return only the names they
 * actually wrote, and both build their base names and collision checks from GetLogFileName. The
 * help button reuses the window held in m_helpWindow, so only one help window is open at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CustomControls;
using CustomControls.SensorControls;
using microsensys.DevTools;
using TELIDSensorDemoControl.Help;
using TELIDSensorDemoControl.SaveWindow;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;


namespace TELIDSensorDemoControl
{
    //
    //Here there are the "not complicated" functions of the Demo
    //
    public partial class TELIDUserControl : UserControl
    {
        /// <summary>
        /// If the window stored in m_helpWindow exists and is not closed, this returns without
        /// opening a second one; otherwise it creates a new window owned by WindowOwner and shows
        /// it modelessly, so the demo stays usable while help is open.
        /// </summary>
        public void ShowHelp()
        {
            if (m_helpWindow != null && !m_helpWindow.IsClosed)
                return;

            m_helpWindow = new WindowHelp();
            m_helpWindow.Owner = WindowOwner;
            m_helpWindow.Show();
        }

        #region Simple XAML Buttons
        private void button_Help_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Help button pressed");
            ShowHelp();
        }

        /// <summary>
        /// The steps run in this order: pause, collect, save, refresh graphs, resume. Each stage
        /// has its own try block, so an exception while saving still lets the final block resume
        /// the scan.
        /// </summary>
        private void button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Save Log button pressed");

            //Pause Readings
            bool wasOn = false;
            // The provider is declared outside the try so the last block can use the same provider
            // to resume.
            IInvokeProvider lPatInvoke = null;
            try 
            {
                // Invoking button_Start through its automation peer acts like a user click on that
                // button, so the same toggle pauses the scan here and restarts it at the end.
                ButtonAutomationPeer peer = new ButtonAutomationPeer(button_Start);
                lPatInvoke = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;

            // wasOn is set only when this handler did the pausing, so a scan that was already
            // stopped is not started afterwards. If the provider is null, Invoke throws, the catch
            // logs it and wasOn stays false.
            if (IsSearchEnabled)
            {
                lPatInvoke.Invoke();
                wasOn = true;
                    Tracer.WriteLine("Procedure paused from Save button");
                }
            }
            catch(Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }

            try
            {
                List<TELIDLogInfo> lLogs = new List<TELIDLogInfo>();
                // An empty collection shows a warning and skips the folder work and the type
                // dialog entirely.
                lLogs.AddRange(GetTELIDLogInfo());

                #region Check if there's valid data
                if (lLogs.Count <= 0)
                {
                    MessageBox.Show(WindowOwner, "No data to save. Please scan a TELID®", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Tracer.WriteLine("LogInfo Array empty!");
                }
                #endregion
                else
                {
                    #region Create folder for files
                    // If this folder exists, it and everything under it are deleted recursively.
                    // Its ReadOnly attribute is cleared first. Any failure is swallowed by the
                    // empty catch so saving still goes on.
                    string lNewPath = microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + @"\iID DemoSoft 2013";
                    try
                    {
                        if (microsensys.DevTools.Folder.Exists(lNewPath))
                        {
                            System.IO.DirectoryInfo lDir;
                            lDir = new System.IO.DirectoryInfo(lNewPath);
                            lDir.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                            lDir.Delete(true);
                        }
                    }
                    catch { }
                    try
                    {
                        // Creates the target folder when it is missing; errors are swallowed here.
                        // If the folder is still absent, the writers below fail per file and log
                        // the exception.
                        if (!microsensys.DevTools.Folder.Exists(microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME))
                        {
                            microsensys.DevTools.Folder.Create(microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME);
                            Tracer.WriteLine("Folder created: " + microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME);

                        }
                    }
                    catch { }
                    #endregion

                    #region Select file type
                    // The dialog receives the target folder. If it returns false, nothing is
                    // written, but the panels are still refreshed below.
                    SaveTypeWindow lSaveType = new SaveTypeWindow(microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME);
                    lSaveType.Owner = WindowOwner;
                    if ((bool)lSaveType.ShowDialog())
                    {
                        #region Save files
                        List<string> lSavednames = new List<string>();

                        // Only one format is written per save: CSV when IsCSVSelected is true,
                        // otherwise XML.
                        if (lSaveType.IsCSVSelected)
                            lSavednames.AddRange(SaveToCSV(lLogs.ToArray(), microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME));
                        else
                            lSavednames.AddRange(SaveToXML(lLogs.ToArray(), microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME));
                        #endregion

                        #region Show result
                        if (lSavednames.Count > 0)
                        {
                            // The message lists at most ten names. For example, with 12 saved
                            // files it shows the header, names 0–9 each followed by a newline, and
                            // then "..." when i reaches 10.
                            string lMessageBoxString = string.Format("{0} Files saved under \"{1}\":\n", lSavednames.Count, microsensys.DevTools.Folder.SpecialFolders.MicrosensysDocuments + APP_NAME);
                            for (int i = 0; i < lSavednames.Count; i++)
                            {
                                if (i >= 10)
                                {
                                    lMessageBoxString += "...";
                                    break;
                                }
                                lMessageBoxString += "- " + lSavednames[i];
                                if (i != lSavednames.Count - 1)
                                    lMessageBoxString += "\n";
                            }
                            MessageBox.Show(WindowOwner, lMessageBoxString, "Operation completed", MessageBoxButton.OK, MessageBoxImage.Information);
                            Tracer.WriteLine("File saved");
                        }
                        else
                        {
                            MessageBox.Show(WindowOwner, "No file saved. Please try again", "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
                            Tracer.WriteLine("No file saved");
                        }
                        #endregion
                    }
                    #endregion
                }

                // Runs after a saved, empty or cancelled save. Each child of panelScroll is cast
                // to Control4Var by the foreach, so every child must be of that type.
                foreach (Control4Var c in panelScroll.Children)
                {
                    c.UpdateGraphs();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
                MessageBox.Show(WindowOwner, "Error while saving!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            try
            {
                // The scan is resumed only when a provider was obtained and this handler paused
                // it.
                if (lPatInvoke != null)
                {
                    if (wasOn)
                    {
                        lPatInvoke.Invoke();

                        
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }

        }

        #endregion

        /// <summary>
        /// Captures DateTime.Now once before the loop so all logs from one save carry the same
        /// "yyyy-MM-dd HH:mm:ss" time. Panels whose GetLogInfo returns null are skipped. The reader
        /// ID is read from the label text.
        /// </summary>
        private TELIDLogInfo[] GetTELIDLogInfo()
        {
            List<TELIDLogInfo> lResults = new List<TELIDLogInfo>();
            TELIDLogInfo lLog;
            DateTime lSaveTime = DateTime.Now;
            foreach (CustomControls.SensorControls.Control4Var child in panelScroll.Children)
            {
                lLog = child.GetLogInfo();
                if (lLog != null)
                {
                    lLog.ReaderID = labelReaderID.Content.ToString();
                    lLog.SaveTime = lSaveTime.ToString("yyyy-MM-dd HH:mm:ss");
                    lResults.Add(lLog);
                }
            }

            return lResults.ToArray();
        }

        /// <summary>
        /// Handles each log on its own. Yes overwrites the file, No picks a numbered name, and
        /// Cancel skips only this log. An exception for one log is logged and the loop goes on. The
        /// returned names are only those for which the serializer returned true.
        /// </summary>
        private string[] SaveToXML(TELIDLogInfo[] _toLog, string _path)
        {
            Tracer.WriteLine("XML selected to Save");

            List<string> lSavedFiles = new List<string>();
            string lFileName = "";
            int fileExtra;
            foreach (TELIDLogInfo log in _toLog)
            {
                try
                {
                    lFileName = GetLogFileName(log);

                    lFileName += ".xml";



                    if (File.Exists(_path + "\\" + lFileName))
                    {
                        Tracer.WriteLine("File already exists -> Override?");

                        MessageBoxResult lMsgResult = MessageBox.Show(WindowOwner, "The file " + lFileName + " already exists. Do you want overwrite it?\n(If you choose no, a number will be added to the file name)", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (lMsgResult == MessageBoxResult.Cancel)
                            continue;
                        else if (lMsgResult == MessageBoxResult.No)
                        {
                            fileExtra = 1;

                            // The number is inserted before ".xml". For example, if "T 12.xml" and
                            // "T 12 (1).xml" exist, the result is "T 12 (2).xml". Numbers 1–99 are
                            // tried; if all are taken, the loop ends with fileExtra at 100 and
                            // this log is skipped with a warning.
                            string baseFileName = lFileName.Substring(0, lFileName.LastIndexOf(".xml"));
                            fileExtra = 1;
                            for (; fileExtra < 100; fileExtra++)
                            {
                                lFileName = string.Format("{0} ({1}).xml", baseFileName, fileExtra);
                                if (!File.Exists(_path + "\\" + lFileName))
                                    break;
                            }
                            if (fileExtra == 100)
                            {
                                MessageBox.Show(WindowOwner, "Could not save the file! Please delete some Log files with name: " + GetLogFileName(log), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                continue;
                            }
                        }
                    }

                    #region Save To File
                    // A false return adds no name, so that log does not count as saved.
                    if (microsensys.DevTools.Serializer.XML.SaveToXML(_path + "\\" + lFileName, log))
                    {
                        lSavedFiles.Add(lFileName);
                        Tracer.WriteLine("File saved: " + _path + "\\" + lFileName);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine("Exception saving file: " + lFileName);
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }


           
            return lSavedFiles.ToArray();
        }

        /// <summary>
        /// Uses the same Yes/No/Cancel rule as SaveToXML. On No, the number counts up from 1 with
        /// no upper limit until a free name is found. The file is written fresh (append false) as
        /// UTF-8 with semicolon separators.
        /// </summary>
        private string[] SaveToCSV(TELIDLogInfo[] _toLog, string _path)
        {
            Tracer.WriteLine("CSV selected to Save");

            List<string> lSavedFiles = new List<string>();
            string lFileName = "";
            foreach (TELIDLogInfo log in _toLog)
            {
                try
                {
                    lFileName = GetLogFileName(log) + ".csv";

                    if (File.Exists(_path + "\\" + lFileName))
                    {
                        Tracer.WriteLine("File already exists -> Override?");

                        MessageBoxResult lMsgResult = MessageBox.Show(WindowOwner, "The file " + lFileName + " already exists. Do you want overwrite it?\n(If you choose no, a number will be added to the file name)", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        if (lMsgResult == MessageBoxResult.Cancel)
                            continue;
                        else if (lMsgResult == MessageBoxResult.No)
                        {
                            int fileExtra = 1;
                            while (File.Exists(_path + "\\" + string.Format("{0} ({1}).csv", GetLogFileName(log), fileExtra)))
                                fileExtra++;
                            lFileName = string.Format("{0} ({1}).csv", GetLogFileName(log), fileExtra);
                        }
                    }

                    #region Save To File
                    // one column per value (axis and unit) of the measurements
                    List<string> lColumns = new List<string>();
                    // Columns are the union of "Axis [Unit]" labels in first-seen order. For
                    // example, measurements with X [g], Y [g] and then T [°C] give three columns,
                    // and a row without T gets an empty last cell.
                    foreach (Measurement m in log.ValueList)
                        foreach (ValueInfo v in m.Values)
                            if (!lColumns.Contains(string.Format("{0} [{1}]", v.Axis, v.Unit)))
                                lColumns.Add(string.Format("{0} [{1}]", v.Axis, v.Unit));

                    using (System.IO.StreamWriter lWriter = new System.IO.StreamWriter(_path + "\\" + lFileName, false, System.Text.Encoding.UTF8))
                    {
                        // Five "key;value" header rows come first, followed by the column header
                        // row.
                        lWriter.WriteLine("Type;" + log.Type);
                        lWriter.WriteLine("Serial number;" + log.SerialNumber);
                        lWriter.WriteLine("Product info;" + log.ProductInfo);
                        lWriter.WriteLine("Reader ID;" + log.ReaderID);
                        lWriter.WriteLine("Save time;" + log.SaveTime);
                        lWriter.WriteLine("Num;Timestamp;Antenna;RSSI [dBm];" + string.Join(";", lColumns));
                        foreach (Measurement m in log.ValueList)
                        {
                            // One slot per column; a value the measurement lacks stays null, and
                            // string.Join writes it as an empty cell. An RSSI of NaN is also
                            // written empty.
                            string[] lValues = new string[lColumns.Count];
                            foreach (ValueInfo v in m.Values)
                                lValues[lColumns.IndexOf(string.Format("{0} [{1}]", v.Axis, v.Unit))] = v.Value.ToString();
                            lWriter.WriteLine(string.Format("{0};{1};{2};{3};{4}", m.Num, m.Timestamp, m.AntNumber,
                                double.IsNaN(m.RSSIvalue) ? "" : m.RSSIvalue.ToString(), string.Join(";", lValues)));
                        }
                    }
                    // The name is recorded only after the writer has been disposed without an
                    // exception.
                    lSavedFiles.Add(lFileName);
                    Tracer.WriteLine("File saved: " + _path + "\\" + lFileName);
                    #endregion
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine("Exception saving file: " + lFileName);
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }

            return lSavedFiles.ToArray();
        }

        /// <summary>
        /// file name (without extension) of a TELID log: type and serial number
        /// </summary>
        private string GetLogFileName(TELIDLogInfo _log)
        {
            // Joins type and serial with a space and replaces every character that is invalid in
            // file names with '_'. For example, type "A/B" and serial "7" give "A_B 7" where '/'
            // is invalid.
            string lName = string.Format("{0} {1}", _log.Type, _log.SerialNumber);
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                lName = lName.Replace(c, '_');
            return lName;
        }
    }
}
