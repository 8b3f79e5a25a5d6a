/*
 * Moves or copies image and video files from a watched folder into per-type destination folders
 * and renames each one by its last-write time. Run starts a background thread. Its loop keeps a
 * FileSystemWatcher alive and rescans the folder every 5 s or when woken. Watcher callbacks rescan
 * too, so scans can run on several threads at once. Each scan passes the recognized files to
 * NewFileAction, which, under a lock on this object, picks a free name, optionally rotates images,
 * moves or copies the file and raises ProcFile and NewFile. NewFinalDir switches the destination
 * under the same lock, and Run calls Stop itself before it starts a new thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace FEyeVideo
{
    /// <summary>
    /// Watch directory and copy new files the destimation directory
    /// </summary>
    public class DirCopyWatcher
    {
        /// <summary>
        /// Payload of NewFile: filePath is the destination path after the move or copy, not the
        /// source path, and fileType tells which extension list matched.
        /// </summary>
        public class NewFileEventArgs : EventArgs
        {
            public enum FwFileType
            {
                image,
                video
            };
            /// <summary>
            /// cross-platform new file name
            /// </summary>
            /// 
            public string filePath;
            /// <summary>
            /// new file type
            /// </summary>
            public FwFileType fileType;

            public NewFileEventArgs(string fp, FwFileType ft)
            {
                filePath = fp;
                fileType = ft;
            }
        };
        /// <summary>
        /// Delegat for new file event
        /// </summary>
        private event EventHandler NewFile;
        /// <summary>
        /// Payload of ProcFile: the source path when handling of a file starts, and an empty string
        /// when it ends.
        /// </summary>
        public class CopyFileEventArgs : EventArgs
        {
            /// <summary>
            /// cross-platform new file name
            /// </summary>
            /// 
            public string filePath;

            public CopyFileEventArgs(string fp)
            {
                filePath = fp;
            }
        };
        /// <summary>
        /// Delegat for file processing event
        /// </summary>
        private event EventHandler ProcFile;

        /// <summary>
        /// Only Stop sets this, so the wait in ThreadBody normally runs its full timeout; setting
        /// it makes the loop check _shouldStop at once.
        /// </summary>
        private volatile AutoResetEvent eventWakeUp = new AutoResetEvent(false);
        /// <summary>
        /// Written by Stop on the caller's thread and read by the loop thread, hence volatile.
        /// </summary>
        private volatile bool _shouldStop;
        private Thread oThread;
        /// <summary>
        /// Used only in the text written into the metadata of rotated images.
        /// </summary>
        private string subjectID="";
        string watchDir;
        string imageDir;
        string videoDir;
        string noteFile;
        /// <summary>
        /// Passed to MainWindow.Rotate to choose the image rotation, and written into image
        /// metadata next to SubjectID.
        /// </summary>
        string exType;

        /// <summary>
        /// Both lists hold lowercase extensions with a leading dot; AddFiles lowercases extensions
        /// before the lookup, and an extension found in neither list is ignored.
        /// </summary>
        static string[] imagesExt = { ".jpg", ".jpeg", ".png", ".bmp", ".tiff", ".gif", ".tif" };
        static string[] videosExt = { ".avi", ".mpeg", ".mov", ".mp4", ".flv", ".mpg", ".swf", ".wmv" };

        public string SubjectID
        {
            get
            {
                return subjectID;
            }
            set
            {
                subjectID = value;
            }
        }

        public string ImageDir
        {
            get { return imageDir; }
        }

        public string VideoDir
        {
            get { return videoDir; }
        }

        public string NoteFile
        {
            get { return noteFile; }
        }

        public string ExaminationType
        {
            get { return exType; }
        }
        /// <summary>
        /// Start copy thread
        /// </summary>
        /// <param name="watchdir">watched file</param>
        /// <param name="finaldir">destination directory</param>
        /// <param name="eFile">handler for new file</param>
        public void Run(string watchdir, string finaldir, EventHandler eFile, EventHandler eProcess, string exmType)
        {
            // Stop clears both events, so on a restart the null checks below subscribe the new
            // handlers instead of keeping the old ones.
            Stop();//if thread is running stop to init new copy thread
            _shouldStop = false;
            if (NewFile == null)
                NewFile += eFile;
            if (ProcFile == null)
                ProcFile += eProcess;
            watchDir = watchdir;
            // finaldir is joined without a separator, so it must end with one; for example "out\\"
            // gives "out\\image\\", "out\\video\\" and "out\\popis.txt".
            imageDir = finaldir + "image\\";
            videoDir = finaldir + "video\\";
            noteFile = finaldir + "popis.txt";
            exType = exmType;
            oThread = new Thread(this.ThreadBody);
            oThread.Start();
        }

        /// <summary>
        /// Install new destination directory
        /// </summary>
        /// <param name="finaldir"></param>
        /// <param name="eFile"></param>
        public void NewFinalDir(string finaldir, EventHandler eFile, EventHandler eProcess, string exmType)
        {
            // Takes the same lock NewFileAction holds while it handles one file, so the switch
            // happens between files.
            lock(this){
                // Existing handlers are kept; the ones passed here are subscribed only when no
                // handler is present.
                if (NewFile == null)
                    NewFile += eFile;
                if (ProcFile == null)
                    ProcFile += eProcess;
                imageDir = finaldir + "image\\";
                videoDir = finaldir + "video\\";
                noteFile = finaldir + "popis.txt";
                exType = exmType;
            }
        }

        /// <summary>
        /// Stop copy thread
        /// </summary>
        public void Stop()
        {
            if (oThread != null)
            {
                // Clearing the handlers here is what lets Run and NewFinalDir subscribe fresh ones
                // afterwards.
                NewFile = null;
                ProcFile = null;
                _shouldStop = true;
                // Wakes the 5 s wait so the loop sees the flag at once; Join then waits at most 10
                // s, and a thread still busy after that is left running.
                eventWakeUp.Set();
                //wait till thread really ending
                oThread.Join(10000);
            }
        }

        /// <summary>
        /// Main tread
        /// </summary>
        private void ThreadBody()
        {
            try
            {
                // Kept across passes so RefreshWatcher can re-enable it rather than build a new
                // one.
                FileSystemWatcher watcher = null;

                while (!_shouldStop)
                {
                    watcher = RefreshWatcher(watcher);
                    // The 5 s timeout is a periodic rescan that also catches files whose change
                    // events were missed. A rescan that fails, e.g. while the watch folder is
                    // away, is retried on the next pass.
                    eventWakeUp.WaitOne(5000);
                    // Checked again because Stop wakes the wait; without this check a last rescan
                    // would run after stopping.
                    if (_shouldStop)
                        break;
                    try
                    {
                        // Errors such as a missing watch folder are printed and the loop
                        // continues, so the thread survives the folder going away.
                        Synchronize();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                // Only reached after Stop; the watcher is shut down on the loop thread that
                // created it.
                if (watcher != null)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                }
            }
            catch (Exception e)
            {
                // An exception that escapes to here ends the thread, and Run must be called again
                // to restart watching.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Refresh watching 
        /// </summary>
        /// <param name="watcher"></param>
        /// <returns></returns>
        private FileSystemWatcher RefreshWatcher(FileSystemWatcher watcher)
        {
            try
            {
                // Re-enabling on every pass turns events back on if the watcher switched them off
                // after an error; setting it throws if the folder is gone, which leads to the
                // rebuild below.
                if (watcher == null)
                    watcher = CreateWatch();
                else
                    watcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
                try
                {
                    // If re-enabling fails, the old watcher is released and a fresh one is built.
                    // If that also fails, null is returned and the next pass tries again.
                    if (watcher != null)
                        watcher.Dispose();
                    watcher = CreateWatch();
                }
                catch (Exception)
                {
                    watcher = null;
                }
            }
            return watcher;
        }

        /// <summary>
        /// Start watching 
        /// </summary>
        /// <returns></returns>
        private FileSystemWatcher CreateWatch()
        {
            // The constructor throws if watchDir does not exist; RefreshWatcher turns that into a
            // null watcher and a retry on the next pass.
            FileSystemWatcher watcher = new FileSystemWatcher(
                watchDir, "*.*");
            // Size and LastWrite changes fire while a file is still being written; each such event
            // triggers a full rescan, and ExclusiveAccess skips the file until the writer lets go.
            watcher.NotifyFilter = NotifyFilters.FileName
                 | NotifyFilters.Size
                 | NotifyFilters.LastWrite
                 | NotifyFilters.CreationTime;

            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Created += new FileSystemEventHandler(OnChanged);
            // Renamed events go to the same handler, since RenamedEventArgs derives from
            // FileSystemEventArgs.
            watcher.Renamed += new RenamedEventHandler(OnChanged);

            // Only the top folder is watched, which matches Synchronize, as it lists no
            // subfolders.
            watcher.IncludeSubdirectories = false;
            watcher.EnableRaisingEvents = true;
            // Scans once right after subscribing, so files that arrived while no watcher existed
            // are handled without waiting for an event.
            Synchronize();
            return watcher;
        }

        /// <summary>
        /// File system watcher handler 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // Runs on a thread-pool thread for every event, so scans can overlap each other and
            // the loop's scan; errors are dropped because the periodic rescan retries.
            try
            {
                Synchronize();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Matches exactly, without lowercasing, so ext must be lowercase with its leading dot:
        /// ".mp4" matches and ".MP4" does not.
        /// </summary>
        public static bool IsVideoFormat(string ext)
        {
            return videosExt.Contains(ext);
        }
        /// <summary>
        /// Synchronize Watch and Transfered Directory
        /// </summary>
        private void Synchronize()
        {
            // Lists only files directly in watchDir; "*.*" matches every name, and AddFiles
            // applies the extension filter.
            string[] files = Directory.GetFiles(
                watchDir, "*.*"
                );
            // bMove is true here, so recognized files leave the watch folder; files of other types
            // stay and are seen again on every scan.
            AddFiles(files, true);
            
        }

        /// <summary>
        /// Also callable from outside, e.g. with bMove false to copy rather than move; paths that
        /// no longer exist are skipped, which covers files already taken by a concurrent scan.
        /// </summary>
        public void AddFiles(string[] filePaths, bool bMove)
        {
            string ext;
            foreach (string filePath in filePaths)
            {
                if (File.Exists(filePath))
                {
                    // Lowercasing makes ".JPG" match ".jpg"; a name without an extension gives ""
                    // and matches neither list.
                    ext = Path.GetExtension(filePath).ToLower();
                    if (imagesExt.Contains(ext))
                        NewFileAction(filePath, NewFileEventArgs.FwFileType.image, bMove);
                    else if (videosExt.Contains(ext))
                        NewFileAction(filePath, NewFileEventArgs.FwFileType.video, bMove);
                }
            }
        }

        /// <summary>
        /// Test exclusive access to the file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        protected bool ExclusiveAccess(string file)
        {
            if (!File.Exists(file))
                return false;
            try
            {
                // FileShare.None fails while another process holds the file open, e.g. while it is
                // still being written, so such files are skipped until a later scan.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    try
                    {
                        // ReadByte returns -1 on an empty file instead of throwing, so a
                        // zero-length file also counts as accessible.
                        fs.ReadByte();
                        return true;
                    }
                    catch (System.IO.IOException)
                    {
                        return false;
                    }
                    finally
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
            catch
            {
            }
            // Reached when opening fails; the file is retried on the next event or rescan.
            return false;
        }

        /// <summary>
        /// Action when new file is detected
        /// </summary>
        /// <param name="file"></param>
        /// <param name="ftyp"></param>
        protected void NewFileAction(string file, NewFileEventArgs.FwFileType ftyp, bool bMove)
        {
            // The access test runs before the lock, and its handle is closed again, so it only
            // filters out files that are in use at that moment.
            if (!ExclusiveAccess(file))
                return;

            lock (this)
            {
                // Signals the start with the source path. The end is signalled with "", also after
                // an exception; NewFile is raised only on success.
                if (ProcFile != null)
                    ProcFile(this, new CopyFileEventArgs(file));
                // Stays "" until a name is chosen; it is the path that NewFile reports.
                string newFile = "";
                try
                {
                    FileInfo finfo = new FileInfo(file);
                    // The destination name comes from the source file's last write time, not from
                    // the current time.
                    DateTime dt = File.GetLastWriteTime(file);
                    RotateFlipType rt = RotateFlipType.RotateNoneFlipNone;
                    // The pattern is yyyyMMdd-HHmmssfff: a time of 09:05:07.042 gives "-090507042"
                    // after the date digits.
                    string sdate = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00") + "-" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00") + dt.Millisecond.ToString("000");
                    int i;
                    // Tries up to 999 names. On a clash with a file of different length, the name
                    // is rebuilt with the pass number in place of the milliseconds: pass 1 clashes
                    // on ...-090507042, pass 2 tries ...-090507001, pass 3 tries ...-090507002,
                    // and so on.
                    for (i = 1; i < 1000; i++)
                    {
                        if (ftyp == NewFileEventArgs.FwFileType.image)
                        {
                            // Images keep their own extension in the new name, and
                            // MainWindow.Rotate chooses the rotation from exType.
                            newFile = imageDir + sdate + Path.GetExtension(file);
                            if (!Directory.Exists(imageDir))
                                Directory.CreateDirectory(imageDir);
                            //get rotation by type 
                            rt = MainWindow.Rotate(exType);
                        }
                        else
                        {
                            newFile = videoDir + sdate + Path.GetExtension(file);
                            if (!Directory.Exists(videoDir))
                                Directory.CreateDirectory(videoDir);
                        }
                        if (!File.Exists(newFile))
                            break;
                        else
                        {
                            try
                            {
                                // An existing file of equal length is taken to be the same file
                                // and deleted, so the incoming file replaces it under that name;
                                // if reading its length fails, the clash is treated like a
                                // different file.
                                FileInfo finfoF = new FileInfo(newFile);
                                if (finfo.Length == finfoF.Length)//I suggest that it is the same file
                                {
                                    File.Delete(newFile);
                                    break;
                                }
                                else
                                {
                                    sdate = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00") + "-" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00") + i.ToString("000");
                                }
                            }
                            catch
                            {
                                sdate = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00") + "-" + dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00") + i.ToString("000");
                            }
                        }
                    }
                    // i reaches 1000 only when all 999 names clashed; the method then returns
                    // without touching the source and without raising ProcFile again or NewFile.
                    if (i == 1000)
                        return;
                    // Makes sure the target folder exists right before writing; the loop has
                    // already created it, so this only matters if it has vanished since.
                    string directoryName = Path.GetDirectoryName(newFile);
                    if (!Directory.Exists(directoryName))
                        Directory.CreateDirectory(directoryName);
                    // rt is set only for images and differs from none only when MainWindow.Rotate
                    // returned a rotation; videos always take the plain move or copy below.
                    if (rt != RotateFlipType.RotateNoneFlipNone)
                    {
                        // On success RotateAndSaveImage has written the rotated image as a new
                        // file, so a move only deletes the source; on failure the file is moved or
                        // copied unrotated.
                        if (RotateAndSaveImage(file, newFile, rt))
                        {
                            if (bMove)
                                File.Delete(file);
                        }
                        else if (bMove)
                            File.Move(file, newFile);
                        else
                            File.Copy(file, newFile);
                           
                    }
                    else if (bMove)
                        File.Move(file, newFile);
                    else
                        File.Copy(file, newFile);

                }
                catch (Exception)
                {
                    // Any failure in naming, rotating, moving or copying ends here: the end signal
                    // is raised but NewFile is not, and a source that was not moved stays in place
                    // for the next scan.
                    if (ProcFile != null)
                        ProcFile(this, new CopyFileEventArgs(""));
                    return;
                }
                if (ProcFile != null)
                    ProcFile(this, new CopyFileEventArgs(""));
                // Raised after ProcFile has signalled the end, and it carries the destination
                // path.
                if (NewFile != null)
                    NewFile(this, new NewFileEventArgs(newFile, ftyp));
            }
        }

        /// <summary>
        /// Rotation and saving image
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="rot"></param>
        /// <returns></returns>
        private bool RotateAndSaveImage(string input, string output, RotateFlipType rot)
        {
            try
            {
                // Image.FromFile keeps the input file open until the image is disposed, so this
                // block must close before NewFileAction deletes the source.
                using (Image imp = Image.FromFile(input))
                {
                    // Rotates the pixels in memory; the input file itself is not changed.
                    imp.RotateFlip(rot);
                    try
                    {
                        // PropertyItem has no public constructor, so the first existing item is
                        // reused as a carrier: its id, type and bytes are overwritten to store the
                        // exam type and subject ID as UTF-8 text under id 270. An image without
                        // properties gets none, and errors here are ignored so the save still
                        // runs.
                        if (imp.PropertyItems.Length > 0)
                        {
                            PropertyItem item = imp.PropertyItems[0];
                            item.Id = 270;
                            item.Type = 2;
                            item.Value = Encoding.UTF8.GetBytes(exType + " " + SubjectID);
                            item.Len = item.Value.Length;
                            imp.SetPropertyItem(item);
                        }
                    }
                    catch {}
                    EncoderParameters codecs = new EncoderParameters();
                    // Quality 98 is applied through the codec chosen from the output extension.
                    codecs.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 98L);
                    ImageCodecInfo imgCodec = GetEncoder(output);
                    imp.Save(output, imgCodec, codecs);
                    return true;
                }
            }
            catch{}
            // Returning false makes NewFileAction fall back to moving or copying the unrotated
            // file.
            return false;
        }

        /// <summary>
        /// Depending on file extension find appropriate ImageCodecInfo
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private ImageCodecInfo GetEncoder(string file)
        {
            string ext = Path.GetExtension(file).ToLower();
            // Extensions that are not listed fall back to JPEG; .wmf is listed but is not in
            // imagesExt, so files that come through AddFiles do not use it.
            ImageFormat format = ImageFormat.Jpeg;
            if (ext == ".jpg" || ext == ".jpeg")
                format = ImageFormat.Jpeg;
            else if (ext == ".png")
                format = ImageFormat.Png;
            else if (ext == ".tif" || ext == ".tiff")
                format = ImageFormat.Tiff;
            else if (ext == ".bmp")
                format = ImageFormat.Bmp;
            else if (ext == ".gif")
                format = ImageFormat.Gif;
            else if (ext == ".wmf")
                format = ImageFormat.Wmf;      
            return GetEncoder(format);
        }

        /// <summary>
        /// Find appripriate ImageCodecInfo
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {

            // Compares each codec's FormatID with the format's Guid and returns null when none
            // matches.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
