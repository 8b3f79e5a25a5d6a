/*
 * Runs a WPF window that files incoming images and videos of one examined subject into per-exam
 * folders, and lets the user view, play, snapshot, delete and drag them. The constructor reads the
 * command-line switches into runArgs, builds a session folder in _outputBasePath and joins a named
 * event so that a newer launch can close this one. OnLoad fills the exam-type combo, gives
 * copyWatcher the exam folder and the NewFile and ProcessingFile callbacks, and loads the files
 * already there into AllImages for the list lFoto. Changing the exam type saves the note, prunes
 * empty folders and repoints copyWatcher; closing does the same and then stores the window
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.IO;
using System.Security;
using System.Reflection;
using System.Collections.Specialized;
using System.Threading;
using System.ComponentModel;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using FEyeVideo.Properties;
using Point = System.Windows.Point;

namespace FEyeVideo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through OnPropertyChanged for the computed getters below (PocetObrazku,
        /// SelectedImage, IsVideo, PlayTime and others), so that bound controls read them again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Gets the current exam folder through Run or NewFinalDir. ImageDir, VideoDir and NoteFile
        /// are read only after such a call, so they are treated as belonging to _currentExamType.
        /// New and in-progress files come back through NewFile and ProcessingFile.
        /// </summary>
        public DirCopyWatcher copyWatcher = new DirCopyWatcher();
        /// <summary>
        /// The session folder. It is the -f value, plus the -i name or a timestamp when -m is
        /// valid, and ends in a backslash. Each exam type is a subfolder of it. Without -f it
        /// starts empty, so the session folder becomes relative to the working directory.
        /// </summary>
        private String _outputBasePath= "";
        /// <summary>
        /// The monitored folder from -m, with a trailing backslash. When it is empty, OnLoad calls
        /// only NewFinalDir instead of Run, and files arrive by drag and drop or by snapshot.
        /// </summary>
        private String _monitorPath= "";
        /// <summary>
        /// The exam type whose folder, note and file list are loaded. It lags behind cbType.Text
        /// until ExamTypeChanged commits the new text, and that lag lets the old exam's note be
        /// saved and its folders pruned before the switch.
        /// </summary>
        private String _currentExamType = "";
        /// <summary>
        /// Named event shared by running copies of the program: this instance waits on it, and a
        /// later launch sets it to close this window (see StopIfExists).
        /// </summary>
        private EventWaitHandle ewh = null;
        /// <summary>
        /// Filled once by ParseRunArgs. It maps a switch such as -m to the argument that follows
        /// it.
        /// </summary>
        private Dictionary<String, String> runArgs = new Dictionary<string, string>();
        /// <summary>
        /// Set by RestorePosition in OnLoad. Until then SaveOptions writes nothing, so a window
        /// that closes before loading does not overwrite the stored geometry and exam list.
        /// </summary>
        private bool _positionSet = false;
        /// <summary>
        /// Replaced by the -p value, which also becomes the window title. It is passed to
        /// copyWatcher in the constructor, before OnLoad starts it.
        /// </summary>
        private string SubjectId = "Doe";
        /// <summary>
        /// Returns the process arguments and turns a trailing quote into a backslash. Under the
        /// usual Windows rules a backslash before a quote escapes it, so an argument written as
        /// "C:\data\" arrives as C:\data" and is turned back into C:\data\. args[0], the program,
        /// is left alone.
        /// </summary>
        public static string[] GetCommandLineArgs()
        {
            String[] args = Environment.GetCommandLineArgs();
            for (int i=1;i<args.Length;i++)
            {
                if (args[i].EndsWith("\""))
                {
                    args[i] = args[i].Substring(0, args[i].Length - 1) + '\\';
                }
            }
            return args;
        }
        /// <summary>
        /// Dictionary keys use the default ordinal comparer, so the switches are case-sensitive: -P
        /// is not -p.
        /// </summary>
        private void ParseRunArgs(String[] arg)
        {
            // Keys sit at odd indices with their value right after them; args[0] is the program.
            // With 5 args (program and two pairs) max is 5, so i takes 1 and 3. A repeated key
            // keeps its first value; a last key with no value after it, such as a lone -e, gets "".
            int i,max = ((arg.Length) / 2)*2;
            max++;

            for (i=1;i<max;i+=2)
            {
                if (runArgs.ContainsKey(arg[i]) == false)
                {
                    runArgs.Add(arg[i], i + 1 < arg.Length ? arg[i + 1] : "");
                }
            }
        }
        /// <summary>
        /// Setup order matters. The old copy is signalled first, then the arguments are parsed,
        /// then the session folder is built. Every failure shows a message and asks the application
        /// to shut down.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Runs before parsing, so even a launch that shuts itself down right away still tells
            // a running copy to close.
            StopIfExists();
            try
            {
                String[] args = GetCommandLineArgs();
                ParseRunArgs(args);
                // This happens when nothing follows the program name. With only args[0], max in
                // ParseRunArgs is 1 and its loop never runs.
                if (runArgs.Count == 0)
                {
                    MessageBox.Show("Programu nebyl předán dostatek informací pro jeho spuštění", "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                }
                // A launch with only -e closes the running copy through StopIfExists, then asks
                // its own application to end.
                if (runArgs.ContainsKey("-e"))
                {
                    Application.Current.Shutdown();
                }
                if (runArgs.ContainsKey("-p"))
                {
                    Title = runArgs["-p"];
                    SubjectId = runArgs["-p"];
                }
                if (runArgs.ContainsKey("-f"))
                {
                    _outputBasePath = runArgs["-f"];
                    // The trailing backslash lets the -i name or the timestamp be appended
                    // directly.
                    if (_outputBasePath.Length > 0 && _outputBasePath[_outputBasePath.Length - 1] != '\\')
                    {
                        _outputBasePath += '\\';
                    }
                }
                if (runArgs.ContainsKey("-m"))
                {
                    // -m takes effect only if the folder exists. Otherwise the user is told and
                    // the application is asked to shut down.
                    if (Directory.Exists(runArgs["-m"]))
                    {
                        _monitorPath = runArgs["-m"];
                        if (_monitorPath.Length > 0 && _monitorPath[_monitorPath.Length - 1] != '\\')
                        {
                            _monitorPath += '\\';
                        }
                        // -i names the session folder. Otherwise a timestamp is used: a four-digit
                        // year, then two-digit month, day, a hyphen, and two-digit hour, minute
                        // and second, so session folders sort by time.
                        if (runArgs.ContainsKey("-i"))
                        {
                            _outputBasePath += runArgs["-i"];
                        }
                        else
                        {
                            DateTime now = DateTime.Now;
                            _outputBasePath += now.Year.ToString("00") + now.Month.ToString("00") + now.Day.ToString("00") +  "-" + now.Hour.ToString("00") + now.Minute.ToString("00") + now.Second.ToString("00");
                        }
                        // Every exam path is built as _outputBasePath + type + "\", so this
                        // separator must be there. CreateDirectory also creates any missing parent
                        // folders.
                        _outputBasePath += '\\';
                        if (Directory.Exists(_outputBasePath) == false)
                        {
                            Directory.CreateDirectory(_outputBasePath);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Monitorovaný adresář neexistuje\n" + runArgs["-m"], "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
                        Application.Current.Shutdown();
                    }
                }
                // The bindings on the window, on lFoto and on tbPocet all resolve against this
                // window's properties, such as AllImages and PocetObrazku.
                lPath.Text = _monitorPath;
                this.DataContext = this;
                lFoto.DataContext = this;
                tbPocet.DataContext = this;
                copyWatcher.SubjectID = SubjectId;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Program se nepodařilo inicializovat\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Single-instance hand-over. If the named event exists, it is set to wake the older copy's
        /// waiter, and the 500 ms pause gives that copy time to close. Either way this instance
        /// keeps a handle and starts its own waiter, so the next launch closes it in turn.
        /// </summary>
        private void StopIfExists()
        {
            String ewhName = "FEyeOneRun";

            try
            {
                // OpenExisting throws when no copy has created the event yet. The empty catch
                // leaves ewh null, which leads to the creation branch.
                ewh = EventWaitHandle.OpenExisting(ewhName);
                ewh.Set();
                Thread.Sleep(500);
            }
            catch
            {
            }
            if (ewh == null)
            {
                try
                {
                    bool bNew;
                    // Built-in Users get Synchronize and Modify, so a launch under another account
                    // can open the event and set it. AutoReset means each Set releases one waiting
                    // thread, and then the event resets.
                    SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    EventWaitHandleAccessRule rule = new EventWaitHandleAccessRule(sid, EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify, AccessControlType.Allow);
                    EventWaitHandleSecurity security = new EventWaitHandleSecurity();
                    security.AddAccessRule(rule);
                    ewh = new EventWaitHandle(false, EventResetMode.AutoReset, ewhName, out bNew, security);
                }
                catch { }
            }
            if (ewh != null)
            {
                // The waiter runs on a BackgroundWorker thread, because WaitOne blocks until a
                // later launch signals.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Wakes when another launch sets the event. Window.Close must run on the UI thread, so it
        /// goes through Dispatcher.Invoke, and OnClosing then saves the note and the settings.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            ewh.WaitOne();
            this.Dispatcher.Invoke(new Action(() => {
                this.Close();
            }));
        }

        /// <summary>
        /// Runs once the window has loaded, in this order: geometry, exam list, choice of the
        /// current exam, starting copyWatcher, loading existing files, then setting up the playback
        /// timer.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            RestorePosition();

            // These four fixed types always hold indices 0 to 3. SaveOptions stores only from
            // index 4 on, and MenuItemRemove refuses indices 3 and below.
            cbType.Items.Add("Otoendoskopie");
            cbType.Items.Add("Rhinoepipharyngoskopie");
            cbType.Items.Add("Nepřímá epipharyngoskopie");
            cbType.Items.Add("Laryngoskopie");
            VideoControl.MediaOpened += new RoutedEventHandler(mE_MediaOpened);
            VideoControl.MediaEnded += new RoutedEventHandler(mE_MediaEnded);
            VideoControl.ScrubbingEnabled = true;
            VideoControl.Volume = 1;
            // User-added types stored by SaveOptions come back here, and duplicates are skipped.
            if (Settings.Default.ExamTypes != null)
            {
                foreach (String item in Settings.Default.ExamTypes)
                {
                    if (cbType.Items.Contains(item) == false)
                    {
                        cbType.Items.Add(item);
                    }
                }
            }
            // Every folder already under the session folder is offered as an exam type. A type
            // removed from the list comes back on the next start while its folder exists. Without
            // -m the folder may be missing, or the path empty, and then there is none.
            String[] dirs = Directory.Exists(_outputBasePath) ? Directory.GetDirectories(_outputBasePath) : new String[0];
            // Each result of GetDirectories starts with the session path, which ends in a
            // backslash, so cutting bpl characters leaves the folder name. For example,
            // C:\out\s1\Laryngoskopie with base C:\out\s1\ gives Laryngoskopie.
            int bpl = _outputBasePath.Length;
            String _curName;
            int i2;
            foreach (String dir in dirs)
            {
                _curName = dir.Substring(bpl);
                i2 = _curName.IndexOf('\\');
                if (i2 > 0)
                {
                    _curName = _curName.Substring(0, i2);
                }
                if (cbType.Items.Contains(_curName) == false)
                {
                    cbType.Items.Add(_curName);
                }
            }
            int cbIndex;
            try
            {
                cbIndex = -1;
                // Choice of exam, in order: the -d value if it is in the list, then the last exam
                // from the settings, then the first item. The four fixed items mean the list is
                // never empty here.
                if (runArgs.ContainsKey("-d"))
                {
                    cbIndex = cbType.Items.IndexOf(runArgs["-d"]);
                }
                if (cbIndex < 0 && Settings.Default.LastExam != null && Settings.Default.LastExam.Length > 0)
                {
                    cbIndex = cbType.Items.IndexOf(Settings.Default.LastExam);
                }
                if (cbIndex >= 0)
                {
                    _currentExamType = (String)cbType.Items[cbIndex];
                    cbType.SelectedIndex = cbIndex;
                }
                else if (cbType.Items.Count > 0)
                {
                    cbType.SelectedIndex = 0;
                    _currentExamType = (String)cbType.Items[0];
                }
            }
            catch(Exception ){ }

            // Both calls get the same exam folder and the same callbacks. Run also receives the
            // monitored folder.
            if (_monitorPath.Length > 0)
            {
                copyWatcher.Run(_monitorPath, _outputBasePath + _currentExamType + "\\", NewFile, ProcessingFile, _currentExamType);
            }
            else
            {
                copyWatcher.NewFinalDir(_outputBasePath + _currentExamType +"\\", NewFile, ProcessingFile, _currentExamType);
            }
            // Handles drags started by this window's DoDragDrop. See QueryContinueDragHandler.
            DragDrop.AddQueryContinueDragHandler(this, this.QueryContinueDragHandler);

            // OnLoad already runs on the UI thread, so this Invoke runs at once. ImageDir and
            // VideoDir are read after Run or NewFinalDir has set the exam folder.
            this.Dispatcher.Invoke(new Action(() => {
                InitializeAllImages(new String[]{copyWatcher.ImageDir,copyWatcher.VideoDir});
            }));

            // The timer is started by Play_Click and stopped by Stop_Click. Each 500 ms tick
            // refreshes the remaining-time text.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0,500);
        }
        /// <summary>
        /// Folder of the running assembly, with a trailing backslash. The code base is a file URI,
        /// so Uri.UnescapeDataString turns escapes such as %20 back into spaces before the
        /// directory part is taken.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                path = System.IO.Path.GetDirectoryName(path);
                if (path.Length > 0 && (path[path.Length - 1] != '\\' ) )
                {
                    path += '\\';
                }
                return path;
            }
        }
        /// <summary>
        /// The watcher is stopped first so that no file arrives during cleanup.
        /// ExamTypeChanged(true) then saves or removes the note and prunes the current exam without
        /// switching. The session folder is then deleted if it has no files, and finally the
        /// settings are written.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            copyWatcher.Stop();
            ExamTypeChanged(true);
            RemoveEmptyDir(_outputBasePath);
            SaveOptions();
        }
        /// <summary>
        /// Releases this process's handle. The named event goes away once no copy still holds it.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (ewh != null)
            {
                ewh.Close();
            }
        }
        /// <summary>
        /// Deletes the folder tree only if no file exists anywhere below it. Empty subfolders do
        /// not count as content. Errors are ignored, so a locked folder just stays.
        /// </summary>
        private void RemoveEmptyDir(String ostr)
        {
            try
            {
                if (Directory.Exists(ostr) == false)
                {
                    return;
                }
                String[] files = Directory.GetFiles(ostr, "*.*", SearchOption.AllDirectories);
                if (files.Length == 0)
                {
                    Directory.Delete(ostr, true);
                }
            }
            catch (Exception){ }
        }
        /// <summary>
        /// Callback from copyWatcher. Images and videos are both added through AddImage, and other
        /// file types are ignored. Invoke runs AddImage on the UI thread, and the calling thread
        /// waits for it.
        /// </summary>
        private void NewFile(object sender, System.EventArgs e)
        {
            DirCopyWatcher.NewFileEventArgs finfo = (DirCopyWatcher.NewFileEventArgs)e;

            if (finfo.fileType == DirCopyWatcher.NewFileEventArgs.FwFileType.image)
            {
                this.Dispatcher.Invoke(new Action(() => {
                    AddImage(finfo.filePath);
                }));
            }
            else if (finfo.fileType == DirCopyWatcher.NewFileEventArgs.FwFileType.video)
            {
                this.Dispatcher.Invoke(new Action(() => {
                    AddImage(finfo.filePath);
                }));
            }
        }
        /// <summary>
        /// Shows the path of the file copyWatcher reports in its CopyFileEventArgs, on the UI
        /// thread.
        /// </summary>
        private void ProcessingFile(object sender, System.EventArgs e)
        {
            DirCopyWatcher.CopyFileEventArgs finfo = (DirCopyWatcher.CopyFileEventArgs)e;
            this.Dispatcher.Invoke(new Action(() => {
                lProcess.Text = finfo.filePath;
            }));
        }

        /// <summary>
        /// A stored edge at or within 10 px of the far side of the virtual screen, or at or below
        /// 0, falls back to 10. For example, with a screen height of 1080, Top 1075 (at least 1070)
        /// becomes 10. Height and Width are used unchecked.
        /// </summary>
        public void RestorePosition()
        {
            if (Settings.Default.Top >= (SystemParameters.VirtualScreenHeight - 10) || Settings.Default.Top <= 0)
            {
                Top = 10 ;
            }
            else
            {
                Top = Settings.Default.Top;
            }
            if (Settings.Default.Left >= (SystemParameters.VirtualScreenWidth - 10) || Settings.Default.Left <= 0)
            {
                Left = 10;
            }
            else
            {
                Left = Settings.Default.Left;
            }
            Height = Settings.Default.Height;
            Width = Settings.Default.Width;
            if (Settings.Default.Maximised)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
            _positionSet = true;
        }
        /// <summary>
        /// Stores geometry, the last exam and the user-added exam types, then saves the settings.
        /// It does nothing if RestorePosition has not run.
        /// </summary>
        public void SaveOptions()
        {
            if (!_positionSet)
            {
                return;
            }
            if (WindowState == WindowState.Maximized)
            {
                // When the window is maximised, RestoreBounds keeps the normal-size rectangle, so
                // un-maximising after a restart still has a sensible size.
                Settings.Default.Top = (int)RestoreBounds.Top;
                Settings.Default.Left = (int)RestoreBounds.Left;
                Settings.Default.Height = (int)RestoreBounds.Height;
                Settings.Default.Width = (int)RestoreBounds.Width;
                Settings.Default.Maximised = true;
            }
            else
            {
                Settings.Default.Top = (int)Top;
                Settings.Default.Left = (int)Left;
                Settings.Default.Height = (int)Height;
                Settings.Default.Width = (int)Width;
                Settings.Default.Maximised = false;
            }
            // Stores the combo text, which may differ from _currentExamType. OnLoad selects it
            // again only if it is still in the list.
            Settings.Default.LastExam =cbType.Text;
            if (Settings.Default.ExamTypes == null)
            {
                Settings.Default.ExamTypes = new StringCollection();
            }
            else
            {
                Settings.Default.ExamTypes.Clear();
            }
            int i, max = cbType.Items.Count;
            // Starts after the four fixed items from OnLoad. The list is rebuilt each time, so
            // types removed through MenuItemRemove are dropped.
            for (i=4;i<max;i++)
            {
                Settings.Default.ExamTypes.Add((String)cbType.Items[i]);
            }
            Settings.Default.Save();
        }

        /// <summary>
        /// Adds or refreshes one file in AllImages. Any failure is swallowed, and the cursor is
        /// reset in every case.
        /// </summary>
        private void AddImage(String filename)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // If copyWatcher reports a different exam type than the combo shows, the combo
                // follows it. ExamTypeChanged then saves the old exam and reloads the list from
                // the new folder before the file is added.
                if (String.Compare(copyWatcher.ExaminationType, cbType.Text) != 0)
                {
                    cbType.Text = copyWatcher.ExaminationType;
                    cbType_TextChanged(null, null);
                    tbNote.Focus();
                }
                MyImage newImage = new MyImage(filename);
                int i, max = _allimages.Count;

                // A file that is already listed is compared by path without case, removed, and
                // added again at the end, so a rewritten file is not shown twice.
                for (i=0;i<max;i++)
                {
                    if (String.Compare(_allimages[i].Path, filename, true) == 0)
                    {
                        _allimages.RemoveAt(i);
                        break;
                    }
                }
                _allimages.Add(newImage);
                // Selecting while a video is playing would reach IsVideo through SelectedImage,
                // and that getter calls Stop_Click. So the new file is selected only when no video
                // is shown.
                if ( VideoControl.Visibility != System.Windows.Visibility.Visible)
                {
                    lFoto.SelectedIndex = _allimages.Count - 1;
                }
                lFoto.ScrollIntoView(newImage);
                OnPropertyChanged("PocetObrazku");
            }
            catch (Exception )
            {
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Replaces AllImages with the files in the given folders, sorted by MyImage.Date with the
        /// oldest first, and selects the newest. The note of the current exam is loaded as well.
        /// </summary>
        private void InitializeAllImages(String[] paths )
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                tbNote.Text = LoadNote();
                // Puts the caret after the loaded text so typing continues the note.
                tbNote.SelectionStart = tbNote.Text.Length;
                List<MyImage> list = new List<MyImage>();
                foreach (String path in paths)
                {
                    if (Directory.Exists(path))
                    {
                        foreach (String file in Directory.GetFiles(path))
                        {
                            try
                            {
                                // Files that MyImage cannot open are skipped.
                                list.Add(new MyImage(file));
                            }
                            catch
                            { }
                        }
                    }
                }
                // With no files the old list is left as it is. ExamTypeChanged clears it before
                // calling here.
                if ( list.Count > 0 )
                {
                    list.Sort((MyImage x, MyImage y) => { return DateTime.Compare(x.Date, y.Date); });
                    _allimages.Clear();
                    foreach (MyImage img in list)
                    {
                        _allimages.Add(img);
                    }
                    if (_allimages.Count > 0)
                    {
                        _selectImage = _allimages[_allimages.Count - 1];
                        lFoto.SelectedIndex = _allimages.Count - 1;
                        lFoto.ScrollIntoView(_allimages[_allimages.Count - 1]);
                        OnPropertyChanged("SelectedImage");
                    }
                    OnPropertyChanged("PocetObrazku");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Došlo k chybě při inicializaci programu\n" + ex.Message);
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private ObservableCollection<MyImage> _allimages = new ObservableCollection<MyImage>();
        public ObservableCollection<MyImage> AllImages
        {
            get { return _allimages; }
        }

        /// <summary>
        /// Count text for the binding, "0" when the list is empty. Reading it also raises AreItems,
        /// so anything bound to AreItems updates together with the count.
        /// </summary>
        public String PocetObrazku
        {
            get
            {
                String retValue = "0";

                if (_allimages != null && _allimages.Count > 0)
                {
                    retValue = _allimages.Count.ToString();
                }
                OnPropertyChanged("AreItems");
                return retValue;
            }
        }
        public bool AreItems
        {
            get
            {
                if (_allimages == null || _allimages.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The handler is copied into a local first, so that a subscriber removed between the null
        /// check and the call cannot cause a null call.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Deletes the selected files from disk and from the list. A file that cannot be deleted
        /// stays listed, and an error is shown for each such file.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (lFoto.SelectedItems != null && lFoto.SelectedItems.Count > 0)
            {
                List<MyImage> items = new List<MyImage>();
                int i, max;
                MyImage curItem;

                // The selection is copied first, because removing items from _allimages changes
                // lFoto.SelectedItems while it is being read.
                foreach(MyImage item in lFoto.SelectedItems)
                {
                    items.Add(item);
                }
                // max is set once at the start and equals items.Count, so the loop covers every
                // copied item.
                for (i = 0, max = lFoto.SelectedItems.Count; i < max; i++)
                {
                    try
                    {
                        curItem = items[i];
                        File.Delete(curItem.Path);
                        _allimages.Remove(curItem);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Soubor nelze smazat\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // If nothing is left, the preview is cleared. Otherwise the last item is selected,
                // which shows it through OnSelectionChanged.
                if (_allimages.Count == 0)
                {
                    _selectImage = null;
                    OnPropertyChanged("SelectedImage");
                }
                else
                {
                    lFoto.SelectedIndex = _allimages.Count - 1;
                }
                OnPropertyChanged("PocetObrazku");
            }
        }

        private MyImage _selectImage;
        /// <summary>
        /// With several items selected, the preview shows the last one in SelectedItems. An empty
        /// selection keeps the previous preview.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lFoto.SelectedItems != null && lFoto.SelectedItems.Count > 0)
            {
                _selectImage = lFoto.SelectedItems[lFoto.SelectedItems.Count - 1] as MyImage;
                OnPropertyChanged("SelectedImage");
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Every read also raises IsVideo, so the video controls follow each change of the preview.
        /// </summary>
        public ImageSource SelectedImage
        {
            get { 
              ImageSource img=null; 
              if(_selectImage!=null)img=_selectImage.Image;
                Dispatcher.Invoke(new Action(() =>
                {
                    OnPropertyChanged("IsVideo");
                }));
                return img; 
            }
        }

        /// <summary>
        /// Reading this stops any playback and returns to the still image. It is Visible only for
        /// items whose Video flag is set.
        /// </summary>
        public Visibility IsVideo
        {
            get
            {
                Stop_Click(null, null);
                if (_selectImage != null && _selectImage.Video == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// A mouse press handled here clears the sender ListBox's selection.
        /// </summary>
        private void ListBoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBox).SelectedItem = null;
        }

        /// <summary>
        /// Delete acts like the delete button, and the key is marked handled.
        /// </summary>
        private void KeyDownPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
                Button_Click(null, null);
            }
        }

        /// <summary>
        /// Strips the characters Windows forbids in file names, so the exam type can serve as a
        /// folder name. For example, "A/B?" becomes "AB".
        /// </summary>
        private String RemoveNoFileChars(String str)
        {
            return Regex.Replace(str, "[\\\\/:*?\"<>|]", "");
        }

        /// <summary>
        /// Cleans the typed text and keeps the caret in place. PART_EditableTextBox is the text box
        /// inside an editable ComboBox template. Each change of the text then calls
        /// ExamTypeChanged.
        /// </summary>
        private void cbType_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = cbType.Template.FindName("PART_EditableTextBox", cbType) as TextBox;
            int cursorPos = tb.SelectionStart;
            cbType.Text = RemoveNoFileChars(cbType.Text);
            // Stripping can shorten the text. For example, typing "a:" with the caret at 2 leaves
            // "a", so the caret is clamped to 1.
            if (cursorPos > cbType.Text.Length)
            {
                cursorPos = cbType.Text.Length;
            }
            tb.SelectionStart = cursorPos;
            ExamTypeChanged(false);
        }
        /// <summary>
        /// Picking from the drop-down commits the type right away and moves focus to the note.
        /// </summary>
        private void cbType_DropDownClosed(object sender, EventArgs e)
        {
            ExamTypeChanged(false);
            tbNote.Focus();
        }
        private String _imagePath;
        private String _videoPath;
        /// <summary>
        /// Leaves _currentExamType and, unless close is true, switches to cbType.Text. close is
        /// true only from OnClosing, where the same-type check is skipped so the note is still
        /// saved. An empty combo disables the note and switches nothing.
        /// </summary>
        private void ExamTypeChanged(Boolean close)
        {
            if (cbType.Text.Length == 0)
            {
                tbNote.IsEnabled = false;
            }
            else if (tbNote.IsEnabled == false)
            {
                tbNote.IsEnabled = true;
            }
            // Types are compared without case. For example, "laryngoskopie" keeps the current
            // folder and does not reload it.
            if (close==false && String.Compare(_currentExamType, cbType.Text, true) == 0)
            {
                return;
            }
            Boolean newItem = false;

            // The Image and Video subfolders of the old exam are pruned only when it had files
            // listed.
            if ( _allimages!=null && _allimages.Count > 0 )
            {
                _allimages.Clear();
                _selectImage = null;
                OnPropertyChanged("SelectedImage");
                _imagePath = _outputBasePath + _currentExamType + "\\Image";
                _videoPath = _outputBasePath + _currentExamType + "\\Video";
                RemoveEmptyDir(_imagePath);
                RemoveEmptyDir(_videoPath);
                newItem = true;
            }
            // NoteFile still points at the old exam because NewFinalDir has not been called yet.
            // The save must stay before the switch below.
            if (tbNote.Text.Length > 0)
            {
                SaveNote(tbNote.Text);
                newItem = true;
            }
            else
            {
                RemoveNote();
            }
            // The whole old exam folder is deleted if no file remains in it.
            RemoveEmptyDir(_outputBasePath + _currentExamType);

            // An old type that had files or a note is added back to the list, so typed names with
            // content can be picked again.
            if (newItem && cbType.Items.Contains(_currentExamType) == false)
            {
                cbType.Items.Add(_currentExamType);
            }    
            tbNote.Clear();
            // Only now is the new type committed and copyWatcher repointed. The file list and the
            // note are then loaded from the new folder.
            if ( !close && cbType.Text.Length>0 )
            {
                _currentExamType = cbType.Text;
                copyWatcher.NewFinalDir(_outputBasePath + _currentExamType + "\\", NewFile, ProcessingFile, _currentExamType);
                InitializeAllImages(new String[]{copyWatcher.ImageDir, copyWatcher.VideoDir});
            }
        }
        /// <summary>
        /// An empty note leaves no file behind. A failed delete is ignored.
        /// </summary>
        private void RemoveNote()
        {
            if (File.Exists(copyWatcher.NoteFile) == false)
            {
                return;
            }
            try
            {
                File.Delete(copyWatcher.NoteFile);
            }
            catch
            { }
        }
        /// <summary>
        /// Writes the note and retries until the write succeeds or the user answers No, so the note
        /// can be lost only after a No.
        /// </summary>
        private void SaveNote(String data)
        {
            while(true)
            {
                try
                {
                    String sPath = Path.GetDirectoryName(copyWatcher.NoteFile);
                    if (Directory.Exists(sPath) == false)
                    {
                        Directory.CreateDirectory(sPath);
                    }
                    // StreamWriter(path) writes UTF-8 and replaces any existing file. It is closed
                    // even when the write fails, so a retry can open the file again.
                    using (TextWriter tw = new StreamWriter(copyWatcher.NoteFile))
                    {
                        tw.Write(data);
                        tw.Close();
                    }
                }
                catch (Exception exx)
                {
                    if (MessageBox.Show("Nepodařilo se uložit poznámku\n" + exx.Message + "\n\nChcete se o uložení pokusit znova?","Chyba v FEyeVideo",MessageBoxButton.YesNo,MessageBoxImage.Error) == MessageBoxResult.No)
                    {
                        break;
                    }
                    continue;
                }
                break;
            }
        }
        /// <summary>
        /// Returns "" when there is no note file or it cannot be read.
        /// </summary>
        private String LoadNote()
        {
            String retValue = "";

            if (File.Exists(copyWatcher.NoteFile) == false)
            {
                return retValue;
            }
            try
            {
                TextReader textReader = new StreamReader(copyWatcher.NoteFile);
                retValue = textReader.ReadToEnd();
                textReader.Close();
            }
            catch
            { }

            return retValue;
        }
        /// <summary>
        /// Puts the typed text at the top of the list if it is not already there.
        /// </summary>
        private void FirstItem()
        {
            String curValue = cbType.Text;
            if (curValue.Length > 0 && !cbType.Items.Contains(curValue))
            {
                cbType.Items.Insert(0, curValue);
            }
        }
        /// <summary>
        /// Enter in the combo moves on to the note, but only when an exam type has been typed.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (cbType.Text.Length > 0)
                {
                    tbNote.Focus();
                }
            }
        }
        private void cbType_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            cbType.IsDropDownOpen = true;
        }

        /// <summary>
        /// A double left click opens the shown file with its associated program through the shell.
        /// ErrorDialog lets the shell report a missing association.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2 && _selectImage != null)
            {
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = _selectImage.Path;
                    startInfo.Verb = "open";
                    startInfo.WindowStyle = ProcessWindowStyle.Maximized;
                    startInfo.UseShellExecute = true;
                    startInfo.ErrorDialog = true;
                    startInfo.CreateNoWindow = true;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    Process prc = new Process();
                    prc.StartInfo = startInfo;
                    prc.Start();
                    // The wait cursor shows while the program starts. Close releases only this
                    // Process object, and the started program keeps running.
                    Thread.Sleep(1280);
                    prc.Close();
                }
                catch
                { }
                finally
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Removes the item under the mouse in the open drop-down. HighlightedItem is a non-public
        /// ComboBox property read by reflection. If it is not found, nothing happens.
        /// </summary>
        private void MenuItemRemove(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Reflection.PropertyInfo pi = cbType.GetType().GetProperty("HighlightedItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                if (pi != null)
                {
                    String curItem = pi.GetValue(cbType, null) as string;
                    // The selected item is never removed, and the four fixed types from OnLoad are
                    // protected.
                    if (curItem != null && (String)cbType.SelectedItem != curItem)
                    {
                        if (cbType.Items.IndexOf(curItem) > 3)  // pocet predvolenych polozek
                        {
                            cbType.Items.Remove(curItem);
                        }
                        else 
                        {
                            MessageBox.Show("Předdefinované položky nelze odstranit");
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Rotation for an exam type, looked up in the 90, 180 and 270 lists in that order. The
        /// first list that holds the name wins, and a name in none of them gets no rotation.
        /// </summary>
        public static RotateFlipType Rotate(String exam)
        {
            if (Settings.Default.Exam90 != null && Settings.Default.Exam90.Contains(exam))
            {
                return RotateFlipType.Rotate90FlipNone;
            }
            if (Settings.Default.Exam180 != null && Settings.Default.Exam180.Contains(exam))
            {
                return RotateFlipType.Rotate180FlipNone;
            }
            if (Settings.Default.Exam270 != null && Settings.Default.Exam270.Contains(exam))
            {
                return RotateFlipType.Rotate270FlipNone;
            }
            return RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// Lets the user pick a rotation for the highlighted drop-down item in RotateWnd. On OK
        /// with a changed choice, the name moves between the Exam90, Exam180 and Exam270 settings
        /// lists.
        /// </summary>
        private void MenuItemRotate(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Reflection.PropertyInfo pi = cbType.GetType().GetProperty("HighlightedItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                if (pi != null)
                {
                    String curItem = pi.GetValue(cbType, null) as string;
                    if (curItem != null)
                    {
                        // Places the dialog so that it appears over the mouse pointer: 90 px left
                        // of it and 25 px above it.
                        Point p = this.PointToScreen(Mouse.GetPosition(this));
                        RotateWnd rw = new RotateWnd();
                        rw.Title = curItem;
                        rw.Left = p.X - 90;
                        rw.Top = p.Y - 25;
                        // Combo indices 0 to 3 mean none, 90, 180 and 270 degrees. An oldIndex
                        // other than 0 means its list exists and holds curItem, so the Remove
                        // calls below never see null.
                        if (Settings.Default.Exam90 != null && Settings.Default.Exam90.Contains(curItem))
                        {
                            rw.cb.SelectedIndex = 1;
                        }
                        else
                            if (Settings.Default.Exam180 != null && Settings.Default.Exam180.Contains(curItem))
                            {
                                rw.cb.SelectedIndex = 2;
                            }
                            else
                                if (Settings.Default.Exam270 != null && Settings.Default.Exam270.Contains(curItem))
                                {
                                    rw.cb.SelectedIndex = 3;
                                }
                                else
                                {
                                    rw.cb.SelectedIndex = 0;
                                }
                        int oldIndex = rw.cb.SelectedIndex;
                        // Only OK with a changed index updates anything. For example, going from
                        // 90 to 180 removes the name from Exam90, adds it to Exam180, and saves.
                        if (rw.ShowDialog() == true && oldIndex!=rw.cb.SelectedIndex)
                        {
                            // remove
                            if (oldIndex != 0)
                            {
                                if (oldIndex == 1)
                                {
                                    Settings.Default.Exam90.Remove(curItem);
                                }
                                else
                                {
                                    if (oldIndex == 2 )
                                    {
                                        Settings.Default.Exam180.Remove(curItem);
                                    }
                                    else
                                    {
                                        if (oldIndex==3)
                                        {
                                            Settings.Default.Exam270.Remove(curItem);
                                        }
                                    }
                                }
                            }
                            // save
                            if (rw.cb.SelectedIndex != 0)
                            {
                                if (rw.cb.SelectedIndex == 1)
                                {
                                    if (Settings.Default.Exam90 == null)
                                    {
                                        Settings.Default.Exam90 = new StringCollection();
                                    }
                                    Settings.Default.Exam90.Add(curItem);
                                }
                                else
                                {
                                    if (rw.cb.SelectedIndex == 2)
                                    {
                                        if (Settings.Default.Exam180 == null)
                                        {
                                            Settings.Default.Exam180 = new StringCollection();
                                        }
                                        Settings.Default.Exam180.Add(curItem);
                                    }
                                    else
                                    {
                                        if (rw.cb.SelectedIndex == 3)
                                        {
                                            if (Settings.Default.Exam270 == null)
                                            {
                                                Settings.Default.Exam270 = new StringCollection();
                                            }
                                            Settings.Default.Exam270.Add(curItem);
                                        }
                                    }
                                }
                            }
                            Settings.Default.Save();
                        }
                    }
                }
            }
            catch (Exception )
            { }
        }


        /// <summary>
        /// Keeps a drag going while either mouse button is held, so right-button drags work as
        /// well. Esc cancels, and releasing both buttons drops.
        /// </summary>
        private void QueryContinueDragHandler(object source, QueryContinueDragEventArgs e)
        {
            e.Handled = true;
            if (e.EscapePressed == true)
            {
                e.Action = DragAction.Cancel;
            }
            else
            {
                e.Action = DragAction.Drop;
                if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) != 0 )
                {
                    e.Action = DragAction.Continue;
                }
                else if ((e.KeyStates & DragDropKeyStates.RightMouseButton) != 0 )
                {
                    e.Action = DragAction.Continue;
                }
            }
        }

        /// <summary>
        /// Press point, in window coordinates, that lFoto_PreviewMouseMove measures the drag
        /// distance from.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Arms a file drag for a press in lFoto. Presses on the vertical scroll bar are left out,
        /// so moving the thumb does not start a drag.
        /// </summary>
        private void lFoto_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(null);
                bool setDown = true;
                ScrollViewer scroll = GetDescendantByType(lFoto, typeof(ScrollViewer)) as ScrollViewer;

                if ( scroll!=null && scroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible )
                {
                    ScrollBar vScrollbar = scroll.Template.FindName("PART_VerticalScrollBar", scroll) as ScrollBar;
                    if ( vScrollbar!=null)
                    {
                        Point vScrollTopPoint = vScrollbar.TranslatePoint(new System.Windows.Point(0, 0), this);

                        // Any press at or right of the scroll bar's left edge counts as a press on
                        // the bar.
                        if ( startPoint.X>=vScrollTopPoint.X)
                        {
                            setDown = false;
                        }
                    }
                }
                if (setDown)
                {
                    lbDown = true;
                }
                // Not handled, so the list still processes the press and updates its selection.
                e.Handled = false;
            }
            catch
            { }
        }

        /// <summary>
        /// True between a press in lFoto and the start of a drag or the button release. It lets one
        /// press start at most one drag.
        /// </summary>
        private bool lbDown;

        /// <summary>
        /// Depth-first search for the first visual whose exact type matches; subclasses do not
        /// match. ApplyTemplate makes templated children, such as the ListBox's ScrollViewer, exist
        /// before they are walked.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
                return null;
            if (element.GetType() == type)
                return element;
            Visual got = null;
            if (element is FrameworkElement)
            {
                ((FrameworkElement)element).ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                got = GetDescendantByType(visual, type);
                if (got != null)
                    break;
            }
            return got;
        }

        /// <summary>
        /// Starts the drag once a button is held and the pointer has moved past the system minimum
        /// drag distance on either axis. lbDown is cleared first, so the same press cannot start
        /// another drag.
        /// </summary>
        private void lFoto_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (lbDown)
            {
                Point mousePos = e.GetPosition(null);
                Vector diff = startPoint - mousePos;
                if ((e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed) &&
                    (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                   )
                {
                    lbDown = false;
                    if (lFoto.SelectedItems != null && lFoto.SelectedItems.Count > 0)
                    {
                        List<String> itemsPath = new List<String>();

                        foreach (MyImage curItem in lFoto.SelectedItems)
                        {
                            itemsPath.Add(curItem.Path);
                        }
                        // The files stay open for reading while the drag runs, so other programs
                        // can read them but cannot change or delete them. They are closed in
                        // finally even if DoDragDrop throws.
                        List<FileStream> fs = KeepFiles(itemsPath);
                        try
                        {
                            String[] paths = itemsPath.ToArray();
                            DataObject dragData = new DataObject(DataFormats.FileDrop, paths);
                            // DoDragDrop blocks until the drop ends. Only a copy is offered, so
                            // the drop target cannot move the files away.
                            DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
                        }
                        catch
                        { }
                        finally
                        {
                            ReleaseFiles(fs);
                        }
                    }
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Files dropped onto the window are handed to copyWatcher as copies, with bMove false.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("FileDrop"))
            {
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                AddFile(files,false);
            }
        }
        /// <summary>
        /// copyWatcher.AddFiles copies, or with bMove moves, the files. The wait cursor is reset to
        /// the default in finally.
        /// </summary>
        private void AddFile(String[] files,Boolean bMove)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                copyWatcher.AddFiles(files, bMove);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Opens each path for reading with FileShare.Read. Paths that fail to open are skipped but
        /// still take part in the drag.
        /// </summary>
        private List<FileStream> KeepFiles(List<String> paths)
        {
            List<FileStream> fs = new List<FileStream>();
            foreach (String path in paths)
            {
                try
                {
                    FileStream myFile = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                    fs.Add(myFile);
                }
                catch
                { }
            }
            return fs;
        }
        private void ReleaseFiles(List<FileStream> fs)
        {
            foreach (FileStream f in fs)
            {
                f.Close();
            }
        }

        /// <summary>
        /// Releasing the button disarms the drag.
        /// </summary>
        private void lFoto_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            lbDown = false;
        }

        /// <summary>
        /// When the end is reached, playback stops and the still image is shown again.
        /// </summary>
        void mE_MediaEnded(object sender, RoutedEventArgs e)
        {
            Stop_Click(null, null);
        }

        void mE_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves the current video frame as a JPEG, dates it, and hands it to copyWatcher to be
        /// moved into the exam folder.
        /// </summary>
        private void SnapShot(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                TimeSpan ts2 = VideoControl.Position;
                // The last argument is the whole seconds times 200. For example, a position of 3.7
                // s gives 600. An empty return means failure.
                String retName = MyImage.GetVideoThumbnail(_selectImage.Path, ts2, "jpg",((int)ts2.TotalSeconds)*200);

                if (retName.Length == 0)
                {
                    MessageBox.Show("Vytvoření obrázku se nezdařilo", "Chyba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                try
                {
                    // The snapshot's write time becomes the video's write time plus the offset
                    // into it. For example, 12.5 s into a video gives 12.5 s after the video's
                    // time.
                    DateTime dt = File.GetLastWriteTime(_selectImage.Path);
                    File.SetLastWriteTime(retName, dt + ts2);
                }
                catch{}
                // Moved rather than copied (bMove true), so the temporary file does not stay where
                // GetVideoThumbnail wrote it.
                AddFile(new string[] { retName }, true);
            }
            catch (Exception  ex)
            {
                MessageBox.Show("Došlo k výjimce\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            OnPropertyChanged("PlayTime");
        }
        private bool _Paused = false;
        /// <summary>
        /// Setting this also raises PlayPause, so the button caption follows.
        /// </summary>
        public Boolean Paused
        {
            get
            {
                return _Paused;
            }
            set
            {
                _Paused = value;
                OnPropertyChanged("PlayPause");
                OnPropertyChanged("Paused");
            }
        }
        /// <summary>
        /// "Play" whenever no video is shown or playback is paused, otherwise "Pause".
        /// </summary>
        public String PlayPause
        {
            get
            {
                if ( _Paused || VideoControl.Visibility != System.Windows.Visibility.Visible )
                {
                    return "Play";
                }
                return "Pause";
            }
        }
        /// <summary>
        /// Remaining time as hours:minutes:seconds:milliseconds. For example, a duration of 65.5 s
        /// at position 5.25 s gives 00:01:00:250. Duration.TimeSpan throws while the length is
        /// unknown, and the catch then gives "".
        /// </summary>
        public String PlayTime
        {
            get
            {
                String strRet;

                try
                {
                    if (VideoControl.Visibility != System.Windows.Visibility.Visible)
                    {
                        strRet = "";
                    }
                    else
                    {
                        Duration odur = VideoControl.NaturalDuration;

                        TimeSpan tiSpan = (odur.TimeSpan) - VideoControl.Position;
                        strRet = tiSpan.Hours.ToString("00") + ":" + tiSpan.Minutes.ToString("00") + ":" + tiSpan.Seconds.ToString("00") + ":" + tiSpan.Milliseconds.ToString("000");
                    }
                }
                catch
                {
                    strRet = "";
                }

                return strRet; 
            }
        }
        /// <summary>
        /// Has three cases. With no video shown, it loads and starts the selected file. A paused
        /// video resumes. A playing video pauses. Exceptions are shown to the user.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i;

                if (VideoControl.Visibility == System.Windows.Visibility.Visible)
                {
                    if (_Paused)
                    {
                        // At position zero the player is stopped and the source set again before
                        // Play.
                        if (VideoControl.Position.TotalMilliseconds == 0)
                        {
                            VideoControl.Stop();
                            System.Threading.Thread.Sleep(100);
                            VideoControl.Source = new Uri(_selectImage.Path);
                        }
                        // Paused exactly at the end, for example after MoveFrames clamped to the
                        // full length, Play returns to the still image instead of playing.
                        if (VideoControl.Position == VideoControl.NaturalDuration.TimeSpan)
                        {
                            Stop_Click(null, null);
                            return;
                        }
                        VideoControl.Play();
                    }
                    else
                    {
                        if ( VideoControl.CanPause)
                        {
                            VideoControl.Pause();
                        }
                    }
                    Paused = !_Paused;
                }
                else
                {
                    ImageControl.Visibility = System.Windows.Visibility.Hidden;
                    VideoControl.Visibility = System.Windows.Visibility.Visible;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    try
                    {
                        // Set the media source to the video file.
                        VideoControl.Source = new Uri(_selectImage.Path);
                        VideoControl.Play();
 
                        // Up to 100 rounds. Each round is about a 30 ms IsPlaying sample plus a 50
                        // ms pause, so roughly 8 s at most, on the UI thread, with the wait cursor
                        // showing.
                        for (i = 0; i < 100; i++)
                        {
                            if (IsPlaying())
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(50);
                        }
                        Paused = false;
                        OnPropertyChanged("EnableStopButton");
                        dispatcherTimer.Start();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Došlo k výjimce\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
                OnPropertyChanged("PlayTime");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Došlo k výjimce\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Samples Position 30 ms apart and counts an advance of more than 20 ms as playing. For
        /// example, 500 ms followed by 531 ms gives 31, so it is playing.
        /// </summary>
        private bool IsPlaying()
        {
            TimeSpan ts1 = VideoControl.Position;
            System.Threading.Thread.Sleep(30);

            TimeSpan ts2 = VideoControl.Position;
            return ((ts2 - ts1).TotalMilliseconds > 20);
        }
        public bool EnableStopButton
        {
            get
            {
                if (VideoControl.Visibility == System.Windows.Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Stops the video and the timer, brings back the image and resets Paused. When no video is
        /// shown, only the time text is refreshed. IsVideo calls this on every preview change.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VideoControl.Visibility == System.Windows.Visibility.Visible)
                {
                    VideoControl.Stop();
                    dispatcherTimer.Stop();
                    this.Dispatcher.Invoke(new Action(() => {
                        ImageControl.Visibility = System.Windows.Visibility.Visible;
                    }));
                    VideoControl.Visibility = System.Windows.Visibility.Hidden;
                    OnPropertyChanged("EnableStopButton");
                    Paused = false;
                }
                OnPropertyChanged("PlayTime");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Došlo k výjimce\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Move_Click1(object sender, RoutedEventArgs e)
        {
            MoveFrames(1);
        }

        /// <summary>
        /// Moves 30 frames, which is 1000 ms at the fixed rate of 30 frames per second in
        /// MoveFrames.
        /// </summary>
        private void Move_Click10(object sender, RoutedEventArgs e)
        {
            MoveFrames(30);
        }

        private void Move_Click_1(object sender, RoutedEventArgs e)
        {
            MoveFrames(-1);
        }

        private void Move_Click_10(object sender, RoutedEventArgs e)
        {
            MoveFrames(-30);
        }
        /// <summary>
        /// Seeks by a number of frames at an assumed 30 frames per second. Integer division
        /// truncates toward zero, so 1 frame is 33 ms, -1 is -33 ms and 30 is 1000 ms. OnLoad sets
        /// ScrubbingEnabled, so a paused video shows the frame at the new position.
        /// </summary>
        private void MoveFrames(int frames)
        {
            try
            {
                int frameRate=30;
                int milli;
                milli = (1000 * frames) / frameRate;
                TimeSpan nPos = VideoControl.Position + TimeSpan.FromMilliseconds(milli);
                TimeSpan tPos;
                // The target is clamped between zero and the full length. For example, -33 ms from
                // 10 ms gives -23 ms, which becomes 0.
                if (nPos.TotalSeconds < 0)
                {
                    tPos = TimeSpan.FromMilliseconds(0);
                }
                else if (nPos > VideoControl.NaturalDuration.TimeSpan)
                {
                    tPos= VideoControl.NaturalDuration.TimeSpan;
                }
                else
                {
                    tPos = nPos;
                }
                VideoControl.Position = tPos;
                OnPropertyChanged("PlayTime");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Došlo k výjimce\n" + ex.Message, "Chyba v FEyeVideo", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
