using System;
using System.Windows;
using System.Windows.Threading;
using System.Media;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Interop;


namespace FEyeVideo
{
    public class MyImage
    {
        /* Члены данных класса */
        private BitmapImage _image;
        private ImageSource _thumb;
        private DateTime _date;
        private string _path;
        private bool bVideo;

        /* Конструктор. Проверяется формат файла: для видео создаётся превьюшка с кадра,
         * для фото (картинки) - миниатюра. Запоминаются дата изменения и путь к файлу.*/

        public MyImage(string path)
        {
            // The extension is lower-cased before the check, so ".MP4" and ".mp4" are handled the
            // same way.
            if (DirCopyWatcher.IsVideoFormat(System.IO.Path.GetExtension(path).ToLower()))
            {
                _thumb = GetVideoThumbnail(path);
                bVideo = true; // флаг о том что это видео
            }
            else
            {
                _thumb = GetThumbnail(path);
            }
            _date = System.IO.File.GetLastWriteTime(path);
            _path = path;
        }

        /* Свойства класса */
        public bool Video   // проверяет является файл видео / фото.
        {
            get { return bVideo; }
        }

        public override string ToString()
        {
            // The text is the hash code, not the path, so two items for the same file give
            // different strings.
            return GetHashCode().ToString();
        }

        public ImageSource Thumb
        {
            get { return (_thumb); }
        }

        /// <summary>
        /// Each read decodes the file again from disk and does not reuse an earlier result; any
        /// read or decode error gives null.
        /// </summary>
        public ImageSource Image  // полное изображение, декодированное по высоте экрана; для видео возвращается превьюшка.
        {

            get
            {
                if (bVideo)
                    return (_thumb);
                if (_image != null)
                    _image = null;
                try
                {
                    // The bytes are read into memory so the file is not kept open by the bitmap.
                    byte[] data = System.IO.File.ReadAllBytes(_path);
                    var ms = new MemoryStream(data);
                    _image = new BitmapImage();
                    _image.BeginInit();
                    _image.StreamSource = ms;
                    // Only the height is set, so the width keeps the image's aspect ratio.
                    _image.DecodePixelHeight = (int)SystemParameters.PrimaryScreenHeight; // узнаем о размерах экрана пользователя по пикселям, и затем выравниваем соотношение картинки к этому соотношению.
                    _image.EndInit();
                    // A frozen bitmap can be used from threads other than the one that made it.
                    _image.Freeze();  // блокировать изменения изображения.
                    return (_image);
                }
                catch (Exception)
                {}
                return (null);
            }
        }

        public DateTime Date
        {
            get { return (_date); }
        }

        public string Path
        {
            get { return (_path); }
        }


    
        /* Методы класса */
        
        public static ImageSource GetThumbnail(string fileName) // миниатюра картинки 
        {
            // Decoded at width 172; the height keeps the aspect ratio.
            byte[] data = System.IO.File.ReadAllBytes(fileName);
            var ms = new MemoryStream(data);
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.DecodePixelWidth = 172; // ширина миниатюры это 172 пикселя
            bi.StreamSource = ms;
            bi.EndInit();
            bi.Freeze();
            return (bi);
        }


        /// <summary>
        /// Grabs one frame at pos with the external tool into a fixed file in TEMP, so each call
        /// overwrites the last frame. Returns the frame's path, or "" if the tool is absent or no
        /// frame was written. wait is in milliseconds and is raised to at least 4000.
        /// </summary>
        public static string GetVideoThumbnail(string video, TimeSpan pos, string ext, int wait = 5000)  // создание превьюшек
        {
            string Filename = "";
            string ffmpegFN = MainWindow.AssemblyDirectory + FEyeVideo.Properties.Settings.Default.ffmpeg;
            if (!File.Exists(ffmpegFN))
                return ("");
            // ffmpeg time format hh:mm:ss.fff; for 3 s this gives "00:00:03.000". Days are not
            // included.
            string ts = pos.Hours.ToString("00") + ":" + pos.Minutes.ToString("00") + ":" + pos.Seconds.ToString("00") + "." + pos.Milliseconds.ToString("000");
            string scrPath = Environment.GetEnvironmentVariable("TEMP") + @"\out." + ext;
            string arg = "-i \"" + video + "\" -ss " + ts + " -f image2 -vframes 1 \"" + scrPath + "\"";
            try
            {
                if (wait < 4000)
                    wait = 4000;
                // The old frame is deleted first so that a file found after the run can only come
                // from this run.
                if (File.Exists(scrPath))
                    File.Delete(scrPath);
                Process pr = new Process();
                pr.StartInfo.FileName = ffmpegFN;
                pr.StartInfo.Arguments = arg;

                pr.StartInfo.ErrorDialog = false;
                pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                if (pr.Start())
                {
                    // WaitForExit only waits up to the timeout; a process still running then is
                    // killed so it does not hold the TEMP file, and the file check below decides
                    // success.
                    if (!pr.WaitForExit(wait))
                        pr.Kill();
                    if (File.Exists(scrPath))
                        Filename = scrPath;
                }
                pr.Close();
                // If no frame came out, retry 40 ms earlier, e.g. at 2.960 s for a 3 s request;
                // this retry is skipped when the earlier time would not be positive.
                if (Filename.Length == 0)
                {
                    TimeSpan ts2 = pos - TimeSpan.FromMilliseconds(40);
                    if (ts2.TotalMilliseconds > 0)
                    {
                        ts = ts2.Hours.ToString("00") + ":" + ts2.Minutes.ToString("00") + ":" + ts2.Seconds.ToString("00") + "." + ts2.Milliseconds.ToString("000");
                        arg = "-i \"" + video + "\" -ss " + ts + " -f image2 -vframes 1 \"" + scrPath + "\"";
                        pr = new Process();
                        pr.StartInfo.FileName = ffmpegFN;
                        pr.StartInfo.ErrorDialog = false;
                        pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        pr.StartInfo.Arguments = arg;
                        if (pr.Start())
                        {
                            if (!pr.WaitForExit(wait))
                                pr.Kill();
                            if (File.Exists(scrPath))
                                Filename = scrPath;
                        }
                        pr.Close();
                    }
                }
            }
            catch
            { }
            return (Filename);
        }

        /// <summary>
        /// Builds the preview from the frame at 3 s. If no frame is produced, AddWaterMark falls
        /// back to the built-in default picture.
        /// </summary>
        public static ImageSource GetVideoThumbnail(string fileName) // основной метод, который вызывается коструктором класса
        {
            BitmapImage bi = new BitmapImage();
            string scrFile = GetVideoThumbnail(fileName, new TimeSpan(0, 0, 0, 3), "png",  5000);
            bi.BeginInit();
            // AddWaterMark returns null on any failure; the built-in default picture is used then.
            bi.StreamSource = AddWaterMark(scrFile, System.Drawing.Imaging.ImageFormat.Png) ?? AddWaterMark("", System.Drawing.Imaging.ImageFormat.Png);
            bi.EndInit();
            return (bi);
        }
        
        /// <summary>
        /// Draws the play sign at 45% opacity centred on the picture and returns the result as a
        /// stream in iFormat, positioned at its start. An empty path means the built-in default
        /// picture is used. Any error gives null.
        /// </summary>
        public static Stream AddWaterMark(string mainImage, System.Drawing.Imaging.ImageFormat iFormat)
        {
            try
            {
                System.Drawing.Image source;
                if (mainImage.Length == 0)
                {
                    Uri ur = new Uri("/FEyeVideo;component/Images/defaultVideo.png", UriKind.RelativeOrAbsolute);
                    source = System.Drawing.Image.FromStream(Application.GetResourceStream(ur).Stream);
                }
                else
                {
                    // The file is read into memory, which the image keeps for its whole life, so
                    // the fixed TEMP frame is not held open and can be deleted by the next grab.
                    source = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(mainImage)));
                }

                using (System.Drawing.Image logo = System.Drawing.Image.FromStream(Application.GetResourceStream(new Uri("/FEyeVideo;component/Images/play.png", UriKind.RelativeOrAbsolute)).Stream))
                {
                    System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(source);
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(logo.Width, logo.Height);

                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                    System.Drawing.Imaging.ColorMatrix color_matrix = new System.Drawing.Imaging.ColorMatrix();
                    // Matrix33 scales alpha, so the play sign is drawn 45% opaque.
                    color_matrix.Matrix33 = 0.45f;
                    System.Drawing.Imaging.ImageAttributes img_attribs = new System.Drawing.Imaging.ImageAttributes();
                    img_attribs.SetColorMatrix(color_matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                    g.DrawImage(logo, new System.Drawing.Rectangle(0, 0,
                    bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, System.Drawing.GraphicsUnit.Pixel, img_attribs);
                    g.Dispose();
                    img_attribs.Dispose();

                    // Centred: for a 640x480 frame and a 64x64 sign, top-left is (288, 208).
                    gr.DrawImage(bitmap, source.Width / 2 - logo.Width / 2, source.Height / 2 - logo.Height / 2);
                    gr.Dispose();
                    bitmap.Dispose();
                    MemoryStream ms = new MemoryStream();
                    source.Save(ms, iFormat);
                    source.Dispose();
                    ms.Position = 0;
                    return (ms);
                }
            }
            catch (Exception)
            {
            }
            return (null);
        }
    }
}
