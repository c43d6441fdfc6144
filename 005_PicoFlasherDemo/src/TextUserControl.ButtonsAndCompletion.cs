/*
 * Handles the text demo control's buttons and the completion callbacks of its tag operations. The
 * button handlers edit the row of RWControl items in panelScroll, load and save them as XML
 * settings, load CSV datasets that fill those controls one field per control, change the tag mask
 * and start a single control. The completion callbacks ReadOperationCompleted,
 * ReadToCompareOperationCompleted, WriteCompleted and LockCompleted all end in OperationCompleted.
 * Depending on which of m_ControlsOperation or m_PackedOperation is active, OperationCompleted
 * either starts the next control with startSearchingForTAG or logs the results, resets and calls
 * ProcessCompleted. m_IsInitTool gates loading, saving and locking, and m_DatasetParams holds the
 * loaded datasets and a one-based pointer into them.
 */
namespace TextDemoControl
{
    using CustomControls;
    using CustomControls.MaskControls;
    using CustomControls.MemoryControls;
    using microsensys.DevTools;
    using microsensys.DevTools.Communication;
    using microsensys.DevTools.Communication.InterfaceControl;
    using static microsensys.DevTools.Folder;
    using static microsensys.DevTools.Serializer;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for TextUserControl.xaml
    /// </summary>
    public partial class TextUserControl : UserControl
    {
        /// <summary>
        /// Starts or stops the operation of a single RWControl.
        /// </summary>
        /// <param name="sender"></param>
        private void rwControl_StartButtonPressed(RWControl sender)
        {
            // Like every handler here, errors are only written to Tracer by the outer catch and
            // are not rethrown, so a failure leaves the UI in whatever state it had reached.
            try
            {
                // The control's IsRunning is read as the state the press switched it to, so false
                // is handled as a stop request and true as a start request.
                if (!sender.IsRunning)
                {
                    Tracer.WriteLine("RWControl Stop pressed");

                    //Tag operation will be finished cleanly
                    PerformUserStop();

                    // The stop branch returns here, so none of the start setup below runs for a
                    // stop press.
                    progressBar1.IsIndeterminate = false;
                    return;
                }
                Tracer.WriteLine("RWControl Play pressed");

                // Do not start a new operation if there is one active
                m_stoppedByUser = false;
                // m_stoppedByUser is cleared even when this check rejects the start. While a
                // sequence is already active, the press changes nothing else.
                if (m_ControlsOperation.IsActive) return;
                // Previous sequence state is reset before new parameters are set, so no pointer or
                // locked list from an earlier run is carried over.
                m_ControlsOperation.Reset();

                // Each start gets a fresh logging object, so results from a previous run are not
                // mixed in.
                m_loggingData = new Logging.xmlLogging();

                #region REFACTORING_EXT

                // Controls
                RWControl rwControl = Functions.RWControlFunctions.GetRunningControl(panelScroll.Children);

                // Only the control returned by GetRunningControl becomes the sequence, as a
                // one-element array. When it returns null, nothing is started and the start button
                // stays enabled.
                if (rwControl != null)
                {
                    m_ControlsOperation.SetProcedureParameters(new RWControl[] { rwControl });

                    Tracer.WriteLine("Operation Variables initialized");

                    // CheckLockEnabled reads IsActive and IsLockControlPresent of
                    // m_ControlsOperation, so it is placed after SetProcedureParameters and before
                    // StartProcedure. It may ask the user to switch the lock toggle on before the
                    // run begins.
                    CheckLockEnabled();

                    StartProcedure();

                    // The main start button is disabled while this single control runs, so the two
                    // kinds of start cannot overlap.
                    button_Start.IsEnabled = false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text and its stack trace are both logged; nothing is shown to the
                // user.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows the user to edit the list of controls in the operation sequence.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_EditControlList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is modal and owned by WindowOwner when one is set, so it stays above
                // the host window.
                TextDemoControl.SecondaryWindows.NewRWConfigWindow ctrlConfigWindow = new SecondaryWindows.NewRWConfigWindow();
                if (WindowOwner != null)
                    ctrlConfigWindow.Owner = WindowOwner;

                // Snapshot of the RWControls in panel order. Indexes in this list are later
                // matched against the dialog's entries, and the list is kept in step with the
                // panel as new controls are inserted.
                List<RWControl> listOfControls = new List<RWControl>();
                // Get controls 
                for (int index = 0; index < panelScroll.Children.Count; index++)
                {
                    if (panelScroll.Children[index] is RWControl)
                    {
                        listOfControls.Add(panelScroll.Children[index] as RWControl);
                    }
                }

                // The dialog receives the current controls as an array, in panel order.
                ctrlConfigWindow.SetCurrentRWControls(listOfControls.ToArray());

                Tracer.WriteLine("Show Edit Controls Dialog");
                ctrlConfigWindow.ShowDialog();

                // DialogResult is read after ShowDialog returns. When the dialog is cancelled,
                // nothing in the panel changes.
                if (ctrlConfigWindow.DialogResult.Value)
                {
                    RWConfigControl[] configControls = ctrlConfigWindow.GetControls();

                    // Entries are matched to controls by position, not by identity. For example,
                    // with a panel of [A,B] and dialog entries [A,new,B], index 1 inserts a new
                    // control at panel position 1 and into listOfControls, making it [A,N,B].
                    // Index 2 then updates B from entry 2.
                    for (int index = 0; index < configControls.Length; index++)
                    {
                        if (configControls[index].IsNew == true)
                        {
                            // New controls start unselected, in ASCII format, and with the current
                            // advanced view setting. The dialog's To value is not passed here; it
                            // is only applied to existing controls below.
                            RWControl rwControl = insertNewControl(index, configControls[index].Operation,
                                                                   configControls[index].OperationTitle,
                                                                   configControls[index].From,
                                                                   configControls[index].Length,
                                                                   false,
                                                                   Formats.ASCII,
                                                                   AdvancedViewEnabled);
                            // Inserting into the snapshot as well keeps the later indexes aligned
                            // with the panel.
                            listOfControls.Insert(index, rwControl);
                            Tracer.WriteLine("New RW Control inserted");
                        }
                        else
                        {
                            // An existing-control entry whose index is past the end of the
                            // snapshot ends the whole loop, so any later entries are not applied.
                            if (index > listOfControls.Count - 1)
                                break;

                            RWControl rwControl = listOfControls[index];

                            // The control at this position is overwritten with all of the entry's
                            // values, including RWTo.
                            rwControl.Operation = configControls[index].Operation;
                            rwControl.Title = configControls[index].OperationTitle;
                            rwControl.RWFrom = configControls[index].From;
                            rwControl.RWLength = configControls[index].Length;
                            rwControl.RWTo = configControls[index].To;

                            Tracer.WriteLine("Control info updated");
                        }
                    }

                    // The panel is trimmed from its end until it holds as many children as the
                    // dialog returned entries. For example, 4 controls and 2 entries removes the
                    // last two children.
                    while (panelScroll.Children.Count > configControls.Length)
                    {
                        panelScroll.Children.Remove(panelScroll.Children[panelScroll.Children.Count - 1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows the user to clear all controls in the operation sequence.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This removes every child of the panel, not only RWControls.
                panelScroll.Children.Clear();

                // Datasets fill controls one field per control, so they are dropped together with
                // the controls and their navigation controls are hidden.
                m_DatasetParams.DatasetList.Clear();
                HideDatasetsControls();

                Tracer.WriteLine("All controls deleted");
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows the user to change the tag mask.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_SettingsMask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine(string.Format("Settings [Mask] button pressed", button_Start.Tag));

                // For UHF connections the handler returns right after logging, without pausing
                // anything or showing the mask dialog.
                if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
                {
                    return;
                }
                
                // Emulates the "Invoke" button pressing -> "work as a pause"
                ButtonAutomationPeer startButtonPeer = new ButtonAutomationPeer(button_Start);
                // The start button is driven through its automation Invoke pattern, so the same
                // start/stop logic a click would run also pauses and later resumes the sequence.
                IInvokeProvider invokeProvider = startButtonPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                bool isStartPressed = false;
                // A Tag of "Stop" is taken to mean the sequence is running, so it is invoked once
                // to pause it and isStartPressed remembers to resume it. A null Tag makes the cast
                // string throw, and the catch below handles it. Otherwise each panel child is cast
                // to RWControl, and each one that is running has ExecuteOperation called, which
                // this code uses to stop it.
                if (((string)button_Start.Tag).CompareTo("Stop") == 0)
                {
                    invokeProvider.Invoke();
                    isStartPressed = true;
                    Tracer.WriteLine("Procedure paused from Settings button");
                }
                else
                {
                    // Stop every control running, and show respective message
                    foreach (RWControl control in panelScroll.Children)
                        if (control.IsRunning == true)
                            control.ExecuteOperation();
                    Tracer.WriteLine("If any control running -> Stopped");
                }

                // Normal process to modify mask
                MaskWindow maskDialog = new MaskWindow(m_RFIDReader.ConnectionSettings.InterfaceType, m_RFIDReader.ConnectionSettings.TagSystem);
                // The mask dialog gets the connection's interface type and current tag system, and
                // is owned by WindowOwner when one is set.
                if (WindowOwner != null)
                    maskDialog.Owner = WindowOwner;
                // The supported mask depends on the protocol type. For any protocol other than
                // P3000 or Pv4, no supported mask is set on the dialog.
                if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                    maskDialog.SetSupportedMask(m_currentlySupportedMask_3000);
                if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4)
                    maskDialog.SetSupportedMask(m_currentlySupportedMask_v4);

                Tracer.WriteLine("Supported Mask set");

                Tracer.WriteLine("Show dialog");
                maskDialog.ShowDialog();

                // Only an OK result writes the selected mask back into the connection settings.
                // Cancelling keeps the previous TagSystem.
                if (maskDialog.DialogResult.Value == true)
                {
                    m_RFIDReader.ConnectionSettings.TagSystem = maskDialog.SelectedMask;
                }

                // The mask is logged in hexadecimal whether or not it changed.
                Tracer.WriteLine(string.Format("Selected Mask: {0:X}", m_RFIDReader.ConnectionSettings.TagSystem));
                
                // After Mask configured -> continue procedure "if it was running"
                if (isStartPressed)
                {
                    // The second Invoke restarts only what the first Invoke paused. When nothing
                    // was paused, the procedure is not started here.
                    invokeProvider.Invoke();
                    Tracer.WriteLine("Procedure re-started from Settings button");
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Removing a control breaks the one-field-per-control match checked when datasets load, so
        /// in INITtool mode the loaded datasets are dropped and hidden. This handler itself removes
        /// no control.
        /// </summary>
        private void button_RWControlRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Remove RWControl pressed");

                if (m_IsInitTool)
                {
                    m_DatasetParams.DatasetList.Clear();
                    HideDatasetsControls();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows the user to load a config file (.xml) or a dataset file (.csv).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_LoadConfigFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Load File Button pressed");
                // Without INITtool, loading is not offered; an information window with
                // InitToolDescription is shown instead.
                if (!m_IsInitTool)
                {
                    // Infor about INITtool should be shown
                    INITtool_Info.InitToolInfoWindow infoInitTool = new INITtool_Info.InitToolInfoWindow();
                    infoInitTool.Owner = WindowOwner;
                    infoInitTool.Description = InitToolDescription;
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info dialog");
                    infoInitTool.ShowDialog();
                }
                else
                {
                    TextDemoControl.SecondaryWindows.LoadFileTypeSelectWindow selectFileDialog = new SecondaryWindows.LoadFileTypeSelectWindow();
                    selectFileDialog.Owner = WindowOwner;

                    Tracer.WriteLine("Show LoadFileType dialog");
                    // Closing the file-type dialog with a false result ends the handler without
                    // touching the panel or the datasets.
                    if (selectFileDialog.ShowDialog().Value == false)
                        return;

                    // The choice made in the dialog decides the branch: an XML config file
                    // rebuilds the whole panel, while a CSV dataset file only fills the existing
                    // controls.
                    if (selectFileDialog.IsConfigFile == true)
                    {
                        try
                        {
                            Tracer.WriteLine("Config File selected");

                            OpenFileDialog openFileLoadConfig = new OpenFileDialog();
                            openFileLoadConfig.Filter = "ConfigFiles (*.xml)|*.xml";
                            openFileLoadConfig.Multiselect = false;
                            openFileLoadConfig.InitialDirectory = SpecialFolders.Personal;
                            openFileLoadConfig.CheckPathExists = true;

                            Tracer.WriteLine("Show Open Config File Dialog");
                            // Only a true dialog result goes on to load the chosen file.
                            bool result = openFileLoadConfig.ShowDialog().Value;

                            if (result == true)
                            {
                                Tracer.WriteLine("OK Pressed");

                                string fileName = openFileLoadConfig.FileName;

                                // Clear all present controls
                                button_Clear_Click(null, null);

                                // Load file and recreate controls
                                TextDemoControl.Settings.TextDemoSettings data = new Settings.TextDemoSettings();
                                // The panel and datasets were already cleared by
                                // button_Clear_Click just before this call, so a file that fails
                                // to parse leaves the panel empty.
                                if (Serializer.XML.LoadFromXML<Settings.TextDemoSettings>(fileName, out data))
                                {
                                    Tracer.WriteLine("Config file successfully load");

                                    // The advanced view setting is applied before the controls are
                                    // rebuilt below.
                                    AdvancedViewEnabled = data.AdvancedView;
                                    m_DatasetParams.LastLoadedFile = openFileLoadConfig.SafeFileName;
                                    m_DatasetParams.DatasetList = data.Datasets;
                                    // The dataset pointer is one-based, so 1 selects the first
                                    // dataset in the list.
                                    m_DatasetParams.DatasetPointer = 1;

                                    if (m_DatasetParams.DatasetsPresent)
                                    {
                                        Tracer.WriteLine("Datasets included in Config File!");
                                        ShowDatasetsControls();
                                        // The total is shown as "/ N" next to the current-dataset
                                        // box, for example "/ 12" for twelve datasets.
                                        label_TotalDatasets.Content = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                                    }
                                    else
                                    {
                                        HideDatasetsControls();
                                    }

                                    // Controls are appended in file order, which is the order
                                    // button_SaveConfigFile_Click wrote them, so a saved sequence
                                    // reloads in the same order.
                                    if (data.ListOfControlInfo.Count > 0)
                                    {
                                        // Access all controls now :)
                                        for (int index = 0; index < data.ListOfControlInfo.Count; index++)
                                        {
                                            // get List of elements
                                            RWControl rw = addNewControl(data.ListOfControlInfo[index].Operation,
                                                                    data.ListOfControlInfo[index].OperationTitle,
                                                                    data.ListOfControlInfo[index].RWFrom,
                                                                    data.ListOfControlInfo[index].RWLength,
                                                                    data.ListOfControlInfo[index].IsSelectedToExecute,
                                                                    data.ListOfControlInfo[index].Format,
                                                                    m_advancedView);
                                            // Contents and the fixed-field flag are set after each
                                            // control is created, because addNewControl does not
                                            // take them.
                                            rw.ContentString = data.ListOfControlInfo[index].Contents;
                                            rw.IsFixedField = data.ListOfControlInfo[index].IsFixedField;
                                        }
                                        Tracer.WriteLine("Controls added");
                                    }
                                }
                                else
                                {
                                    // A false result from LoadFromXML is reported in a message
                                    // box. The cleared panel is not restored.
                                    MessageBox.Show("Config file could not be loaded", "Load error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Tracer.WriteLine("Config file could not be load");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the config branch are shown to the user here, and do
                            // not reach the outer catch.
                            MessageBox.Show("Error loading Config File");
                            Tracer.WriteLine(ex.ToString());
                            Tracer.WriteLine(ex.StackTrace);
                        }
                    }
                    else
                    {
                        try
                        {
                            Tracer.WriteLine("Dataset file selected");

                            // Each panel child is cast to RWControl. If any control has
                            // OperationRead set, the load is refused and the current dataset list
                            // is cleared before any file is opened.
                            foreach (RWControl control in panelScroll.Children)
                            {
                                if (control.OperationRead)
                                {
                                    MessageBox.Show("Datasets can only be load when all the operations are \"READ\"", "Load error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Tracer.WriteLine("Dataset load only compatible with WRITE operation");
                                    m_DatasetParams.DatasetList.Clear();
                                    return;
                                }
                            }

                            // The CSV is picked through a single-selection open dialog that starts
                            // in the Personal folder.
                            OpenFileDialog openFileLoadDatasets = new OpenFileDialog();
                            openFileLoadDatasets.Filter = "Dataset Files (*.csv)|*.csv";
                            openFileLoadDatasets.Multiselect = false;
                            openFileLoadDatasets.InitialDirectory = SpecialFolders.Personal;
                            openFileLoadDatasets.CheckPathExists = true;

                            Tracer.WriteLine("Show Open Dataset File Dialog");
                            bool result = openFileLoadDatasets.ShowDialog().Value;

                            if (result == true)
                            {
                                Tracer.WriteLine("OK Pressed");
                                // The old datasets are dropped and hidden before the new file is
                                // read, so a failed read leaves no datasets active.
                                m_DatasetParams.DatasetList.Clear();
                                HideDatasetsControls();

                                m_DatasetParams.DatasetList = GetDatasetsFromFile(openFileLoadDatasets.FileName);

                                // Each check below throws into the catch, which shows an error and
                                // clears the list again.
                                if (m_DatasetParams.DatasetList == null)
                                    throw new Exception("DatasetList is null after reading file");
                                if (m_DatasetParams.DatasetList.Count <= 0)
                                    throw new Exception("DatasetList is empty after reading file");
                                // Only the first dataset's field count is compared with the number
                                // of panel children. For example, 3 controls and a CSV whose first
                                // row has 4 fields is rejected.
                                if (m_DatasetParams.DatasetList[0].ContentList.Count != panelScroll.Children.Count)
                                {
                                    Tracer.WriteLine("Current config file and dataset file are not compatible");
                                    Tracer.WriteLine(string.Format("Datasets: {0}, Controls: {1}",
                                        m_DatasetParams.DatasetList[0].ContentList.Count,
                                        panelScroll.Children.Count));
                                    throw new Exception("Number of fields in Dataset is different of number of controls in SW");
                                }
                                // The pointer is reset to 1 before the navigation controls appear,
                                // so the first dataset is loaded straight into the controls.
                                m_DatasetParams.DatasetPointer = 1;

                                ShowDatasetsControls();
                                label_TotalDatasets.Content = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                                LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);

                                // Only the file name, without its path, is stored as the last
                                // loaded dataset file.
                                m_DatasetParams.LastLoadedDatasetFile = openFileLoadDatasets.SafeFileName;

                                Tracer.WriteLine("Datasets load");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the dataset branch empties the dataset list, but the
                            // navigation controls hidden earlier are not shown again.
                            MessageBox.Show("Error loading Dataset File");
                            m_DatasetParams.DatasetList.Clear();
                            Tracer.WriteLine(ex.ToString());
                            Tracer.WriteLine(ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows the user to save the current controls to a config file (.xml).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_SaveConfigFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Save Config File Button pressed");
                // Saving is gated exactly like loading. Without INITtool, only the information
                // window appears.
                if (!m_IsInitTool)
                {
                    // Infor about INITtool should be shown
                    INITtool_Info.InitToolInfoWindow infoInitTool = new INITtool_Info.InitToolInfoWindow();
                    infoInitTool.Owner = WindowOwner;
                    infoInitTool.Description = InitToolDescription;
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
                    infoInitTool.ShowDialog();
                }
                else
                {
                    SaveFileDialog saveConfigFile = new SaveFileDialog();
                    saveConfigFile.Filter = "ConfigFiles (*.xml)|*.xml";
                    saveConfigFile.InitialDirectory = SpecialFolders.Personal;
                    saveConfigFile.CheckPathExists = true;
                    // The save dialog asks before replacing an existing file.
                    saveConfigFile.OverwritePrompt = true;

                    Tracer.WriteLine("Show SaveFile Dialog");
                    bool result = saveConfigFile.ShowDialog().Value;

                    if (result == true)
                    {
                        Tracer.WriteLine("OK Pressed");
                        string fileName = saveConfigFile.FileName;

                        // Only RWControl children are saved; any other child of the panel is
                        // skipped.
                        List<RWControl> listOfControls = new List<RWControl>();
                        // Get controls 
                        for (int index = 0; index < panelScroll.Children.Count; index++)
                        {
                            if (panelScroll.Children[index] is RWControl)
                            {
                                listOfControls.Add(panelScroll.Children[index] as RWControl);
                            }
                        }

                        #region REFACTORING_EXT
                        TextDemoControl.Settings.TextDemoSettings data;
                        data = new TextDemoControl.Settings.TextDemoSettings();
                        data.AdvancedView = AdvancedViewEnabled;

                        for (int index = 0; index < listOfControls.Count; index++)
                        {
                            // Each control is stored with its operation, title, range, selection,
                            // current format, contents and fixed-field flag. Of these, the load
                            // branch reads the same fields back and passes them to addNewControl.
                            data.ListOfControlInfo.Add(new Settings.RWControlInfo(
                                listOfControls[index].Operation,
                                listOfControls[index].Title,
                                listOfControls[index].RWFrom,
                                listOfControls[index].RWLength,
                                listOfControls[index].IsSelectedToExecute,
                                listOfControls[index].FormatCurrent,
                                listOfControls[index].ContentString,
                                listOfControls[index].IsFixedField));
                        }
                        #endregion

                        // When SaveToXML returns false, an error is shown and the handler returns
                        // before LastLoadedFile is updated.
                        if (Serializer.XML.SaveToXML<TextDemoControl.Settings.TextDemoSettings>(fileName, data) == false)
                        {
                            MessageBox.Show("Config file could not be saved", "Save error", MessageBoxButton.OK, MessageBoxImage.Error);
                            Tracer.WriteLine(string.Format("ERROR! Config File could not be saved. Location: {0}", fileName));
                            return;
                        }

                        // After a successful save, the saved file's name becomes the last loaded
                        // file.
                        m_DatasetParams.LastLoadedFile = saveConfigFile.SafeFileName;
                        Tracer.WriteLine("Config File saved");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// If iID® DEMOsoft is not loaded from INITtool, show it to configure nedeed parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toggleButton_Lock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Lock ToggleButton pressed");
                // Without INITtool, the toggle is forced back to unchecked, so locking cannot be
                // switched on, and the information window is shown instead.
                if (!m_IsInitTool)
                {
                    ((ToggleButton)sender).IsChecked = false;

                    // Infor about INITtool should be shown
                    INITtool_Info.InitToolInfoWindow infoInitTool = new INITtool_Info.InitToolInfoWindow();
                    infoInitTool.Owner = WindowOwner;
                    infoInitTool.Description = InitToolDescription;
                    Tracer.WriteLine("TEXTdemo -> Show INITTool Info Dialog");
                    infoInitTool.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Set all RWControls as Selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only RWControl children are marked; any other child is left as it is.
                for (int index = 0; index < panelScroll.Children.Count; index++)
                {
                    if (panelScroll.Children[index] is RWControl)
                    {
                        (panelScroll.Children[index] as RWControl).IsSelectedToExecute = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Set all RWControls as NOT Selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the reverse of button_SelectAll_Click: every RWControl child is
                // unmarked.
                for (int index = 0; index < panelScroll.Children.Count; index++)
                {
                    if (panelScroll.Children[index] is RWControl)
                    {
                        (panelScroll.Children[index] as RWControl).IsSelectedToExecute = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows or hides complex RWControl items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_AdvancedView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flipping the property is all this handler does; any effect on the controls comes
                // from the AdvancedViewEnabled setter.
                AdvancedViewEnabled = !AdvancedViewEnabled;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Go to next dataset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void button_NextDataset_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Next Dataset button pressed");

            // This handler checks no bounds: the pointer is simply incremented and passed on to
            // LoadDatasetContentsToControls.
            m_DatasetParams.DatasetPointer++;
            LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
        }

        /// <summary>
        /// Go to prevoious dataset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void button_PrevDataset_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Previous Dataset button pressed");

            // Like the next button, the pointer is decremented without any bound check here.
            m_DatasetParams.DatasetPointer--;
            LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
        }

        private void textBox_currentDataset_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // IndexOf accepts text that appears in the digit-and-backspace string. For example,
            // "5" is found at index 5 and allowed, while "a" returns -1 and is blocked by setting
            // Handled. Empty text returns 0 and is allowed.
            if ("0123456789\b".IndexOf(e.Text) >= 0) return;
            e.Handled = true;
        }
        
        /// <summary>
        /// Load current dataset after typing the number.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_currentDataset_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The typed number is applied only on Return. Empty or unparsable text leaves the
            // pointer unchanged. For example, "3" sets the pointer to 3 and loads the third
            // dataset.
            if (e.Key == Key.Return)
            {
                uint pointer;
                if (UInt32.TryParse(textBox_currentDataset.Text, out pointer))
                {
                    m_DatasetParams.DatasetPointer = pointer;
                    LoadDatasetContentsToControls(m_DatasetParams.DatasetPointer);
                }
            }
        }

        private void VerticalScrollBarVisibilityChanged(object sender, EventArgs e)
        {
            // The right margin of the checkbox buttons follows the vertical scroll bar: 0 when the
            // bar is collapsed and 15 when it is visible. Each check skips the assignment when the
            // margin already has that value. A Hidden scroll bar changes nothing.
            if (CheckBoxButtons.Margin.Right != 0)
            {
                if (((ScrollViewer)sender).ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
                {
                    CheckBoxButtons.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                }
            }

            if (CheckBoxButtons.Margin.Right != 15)
            {
                if (((ScrollViewer)sender).ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    CheckBoxButtons.Margin = new Thickness(0.0, 0.0, 15.0, 0.0);
                }
            }
        }

        
        /// <summary>
        /// Reader information should configure the control
        /// </summary>
        /// <returns></returns>
        public bool CheckReaderInformation()
        {
            // The method returns false when the reader is in SPC mode or its frequency is not
            // supported. Otherwise it updates the UI and returns true. UI work and the ForceRemove
            // event run through Dispatcher.Invoke, so they execute on the control's dispatcher
            // thread whichever thread calls this.
            if (m_ReaderInfo.IsSpcMode)
            {
                // Answering No cancels the reader operation and raises ForceRemove so the host can
                // unload the control. Answering Yes stops the running script instead. Both answers
                // return false.
                if (MessageBox.Show("Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the iID® DEMOsoft?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                    MessageBoxResult.No)
                {
                    Tracer.WriteLine("Reader is configured in SPC mode. Unload control");

                    // Control cannot be used in SPC mode
                    m_RFIDReader.CancelOperation();

                    this.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            if (ForceRemove != null)
                                ForceRemove(this);
                        }));
                }
                else
                {
                    Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                    PerformStopScript();
                }
                return false;
            }

            // An unsupported frequency cancels the reader operation, shows an error and raises
            // ForceRemove, without asking the user.
            if (m_ReaderInfo.IsFrequencyOk == false)
            {
                Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");

                m_RFIDReader.CancelOperation();

                MessageBox.Show("Selected Frequency is not supported.\nPlease check Reader CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        if (ForceRemove != null)
                            ForceRemove(this);
                    }));
                return false;
            }

            // Only after both checks pass does the control show the reader ID, enable its buttons,
            // the start button and the panel.
            this.Dispatcher.Invoke(
                new Action(() =>
                {
                    labelReaderID.Content = string.Format("{0}", m_ReaderInfo.IdNumber);
                    labelReaderID.Tag = m_ReaderInfo.IdNumber;
                    EnableButtons();

                    button_Start.IsEnabled = true;
                    panelScroll.IsEnabled = true;
                }));

            return true;
        }

        /// <summary>
        /// Outside INITtool, lock checking is skipped entirely. Otherwise, if the pending operation
        /// includes a lock while locking is disabled, the user may switch the lock toggle on before
        /// the run starts.
        /// </summary>
        private void CheckLockEnabled()
        {
            Tracer.WriteLine("CheckLockEnabled");

            // If DEMOsoft is not included in INITtool, skip LOCK feature
            if (!m_IsInitTool)
                return;

            bool isLockControl = false;

            #region REFACTORING_EXT
            // Both sources are checked in turn, so when both are active the packed operation's
            // result overrides the controls sequence's result.
            if (m_ControlsOperation.IsActive)
                isLockControl = m_ControlsOperation.IsLockControlPresent;
            if (m_PackedOperation.IsActive)
                isLockControl = m_PackedOperation.Operation == RWOperations.WRITE_AND_LOCK;
            #endregion

            if (isLockControl)
            {
                Tracer.WriteLine("CheckLockEnabled: Lock Present in selected controls");
                if (IsLockEnable == false)
                {
                    Tracer.WriteLine("CheckLockEnabled: Lock disabled!");

                    // The default button is Yes. Any other answer returns, and the run goes on
                    // without locking.
                    MessageBoxResult result = MessageBox.Show("Lock will not be performed\nEnable Lock?", "Lock Operation", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes);

                    if (result != MessageBoxResult.Yes)
                        return;

                    // toggleButton_Lock is flipped through its automation Toggle pattern instead
                    // of by setting a field directly.
                    ToggleButtonAutomationPeer toggleButtonAutomationPeer = new ToggleButtonAutomationPeer(toggleButton_Lock);
                    IToggleProvider toggleProvider =
                                toggleButtonAutomationPeer.GetPattern(PatternInterface.Toggle)
                                as IToggleProvider;
                    toggleProvider.Toggle();

                    Tracer.WriteLine("CheckLockEnabled: Lock enabled!");
                }
            }
        }

        /// <summary>
        /// The list is changed in place: the first BlockByteOffset bytes are removed before
        /// storing. For example, an offset of 2 on 10 read bytes stores 8 bytes. Bytes are stored,
        /// and m_localTempBytes cleared, only for READ operations; every path then continues in
        /// OperationCompleted.
        /// </summary>
        private void ReadOperationCompleted(List<Byte> data)
        {
            Tracer.WriteLine("ReadOperationCompleted");

            #region REFACTORING_EXT
            if (m_ControlsOperation.IsActive)
            {
                data.RemoveRange(0, m_Offset.BlockByteOffset);
                if (m_ControlsOperation.GetCurrentControl().Operation == RWOperations.READ)
                {
                    m_ControlsOperation.GetCurrentControl().ContentBytes = data.ToArray();
                    m_localTempBytes.Clear();
                }
            }
            if (m_PackedOperation.IsActive)
            {
                data.RemoveRange(0, m_Offset.BlockByteOffset);
                if (m_PackedOperation.Operation == RWOperations.READ)
                {
                    m_PackedOperation.SetContentBytes(data.ToArray());
                    m_localTempBytes.Clear();
                }
            }
            #endregion

            OperationCompleted();
        }

        /// <summary>
        /// The expected bytes are compared as a prefix of the read bytes, so extra read bytes are
        /// ignored. For example, expected [1,2,3] matches read [1,2,3,9], but not read [1,2]. On a
        /// mismatch, the user is told, the run is stopped by PerformUserStop and OperationCompleted
        /// is called, and false is returned. When neither operation is active, the result stays
        /// true.
        /// </summary>
        private bool ReadToCompareOperationCompleted(Byte[] data)
        {
            Tracer.WriteLine("ReadToCompareOperationCompleted");

            bool result = true;
            Byte[] compareData;

            #region REFACTORING_EXT
            if (m_ControlsOperation.IsActive)
            {
                result = true;
                compareData = m_ControlsOperation.GetCurrentControl().ContentBytes;
                if (data.Length < compareData.Length)
                {
                    result = false;
                }

                if (result)
                {
                    for (int index = 0; index < compareData.Length; index++)
                    {
                        if (data[index] != compareData[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }

            if (m_PackedOperation.IsActive)
            {
                result = true;
                compareData = m_PackedOperation.GetContentBytes();
                if (data.Length < compareData.Length)
                {
                    result = false;
                }

                if (result)
                {
                    for (int index = 0; index < compareData.Length; index++)
                    {
                        if (data[index] != compareData[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            #endregion

            if (result == false)
            {
                MessageBox.Show("Write procedure is not successfully completed.\nThe data in the transponder is different at the desired to lock.\nPlease try again", "Write procedure failed", MessageBoxButton.OK, MessageBoxImage.Error);
                Tracer.WriteLine("Compare failed!");
                PerformUserStop();
                OperationCompleted();
            }

            return result;
        }

        /// <summary>
        /// With locking enabled and a WRITE_AND_LOCK operation, IsLockOperation is set and the tag
        /// search starts again, leading to the read, compare and lock steps instead of completion.
        /// Every other case finishes in OperationCompleted.
        /// </summary>
        private void WriteCompleted()
        {
            Tracer.WriteLine("WriteCompleted");

            if (IsLockEnable)
            {
                #region REFACTORING_EXT
                if (m_ControlsOperation.IsActive)
                {
                    if (m_ControlsOperation.GetCurrentControl().Operation == RWOperations.WRITE_AND_LOCK)
                    {
                        Tracer.WriteLine("WriteCompleted: Start Read, Compare & Lock");
                        m_ControlsOperation.IsLockOperation = true;
                        startSearchingForTAG();
                    }
                    else
                        OperationCompleted();
                }
                if (m_PackedOperation.IsActive)
                {
                    if (m_PackedOperation.Operation == RWOperations.WRITE_AND_LOCK)
                    {
                        Tracer.WriteLine("WriteCompleted: Start Read, Compare & Lock");
                        m_PackedOperation.IsLockOperation = true;
                        startSearchingForTAG();
                    }
                    else
                        OperationCompleted();
                }
                #endregion
            }
            else
                OperationCompleted();
        }

        /// <summary>
        /// The lock is recorded on whichever operation is active before completion.
        /// OperationCompleted then hands those locked results to LogResult once the run ends.
        /// </summary>
        private void LockCompleted()
        {
            Tracer.WriteLine("LockCompleted");
            #region REFACTORING_EXT
            if (m_ControlsOperation.IsActive)
            {
                m_ControlsOperation.SetCurrentLocked();
            }
            if (m_PackedOperation.IsActive)
            {
                m_PackedOperation.SetLocked();
            }
            #endregion

            OperationCompleted();
        }

        /// <summary>
        /// For the controls sequence, the current control is set idle on the UI thread, then
        /// IncrementPointer decides the next step. When it returns true, the next control is marked
        /// running and searching starts again. When it returns false, the results are logged, state
        /// is reset and ProcessCompleted runs.
        /// </summary>
        private void OperationCompleted()
        {
            Tracer.WriteLine("OperationCompleted");

            #region REFACTORING_EXT
            if (m_ControlsOperation.IsActive)
            {
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        m_ControlsOperation.SetCurrentIdle();
                    }));

                if (m_ControlsOperation.IncrementPointer())
                {
                    //Continue With new Ctrl
                    Tracer.WriteLine("OperationCompleted: Starting next control");
                    this.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            m_ControlsOperation.SetCurrentRunning();
                        }));
                    startSearchingForTAG();
                }
                else
                {
                    // Save File with results
                    Tracer.WriteLine("Save Log file if INITtool");
                    // The selected and locked lists are read before Reset, which comes next and
                    // clears the sequence state.
                    LogResult(m_ControlsOperation.SelectedControlList.ToArray(), m_ControlsOperation.Locked.ToArray());

                    m_ControlsOperation.Reset();

                    ProcessCompleted();

                    if (m_beepEnabled)
                    {
                        try
                        {
                            // Failures to play the beep are ignored, so sound problems never
                            // interrupt completion.
                            System.Media.SystemSounds.Beep.Play();
                        }
                        catch { }
                    }
                }
            }

            // The packed operation has no pointer: one completion logs its results, resets it and
            // ends the process.
            if (m_PackedOperation.IsActive)
            {
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        m_PackedOperation.SetControlsIdle();
                    }));
                Tracer.WriteLine("Save Log file if INITtool");
                LogResult(m_PackedOperation.SelectedControlList.ToArray(), m_PackedOperation.Locked.ToArray());

                m_PackedOperation.Reset();

                ProcessCompleted();

                if (m_beepEnabled)
                {
                    try
                    {
                        // As with the controls sequence, a failed beep is silently ignored.
                        System.Media.SystemSounds.Beep.Play();
                    }
                    catch { }
                }
            }

            #endregion
        }
    }
}
