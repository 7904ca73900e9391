// Stand-in for the commercial scanner and webcam SDK that TWAINImagesAcquisition drives, with only the
// members that class calls. The devices are a folder that the environment variable TWAIN_DEVICES names:
// each file there is a scanner whose scan is that picture, each subfolder a webcam whose image files
// are its frames, one per resolution. The devices' own dialogs are not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dynamsoft.DotNet.TWAIN.Enums;
using Dynamsoft.DotNet.TWAIN.WebCamera;

namespace Dynamsoft.DotNet.TWAIN.Enums
{
    public enum EnumSupportedDeviceType { SDT_ALL }
}

namespace Dynamsoft.DotNet.TWAIN.WebCamera
{
    public struct CamResolution
    {
        public CamResolution(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }
}

namespace Dynamsoft.DotNet.TWAIN
{
    public delegate void OnPostTransferHandler();

    public class DynamicDotNetTwain
    {
        private readonly List<Image> _Buffer = new List<Image>();
        private readonly string[] _Sources;
        private string _Source;
        private string _Frame;
        private bool _Open;
        private PictureBox _Preview;

        public DynamicDotNetTwain(string productKey)
        {
            string folder = Environment.GetEnvironmentVariable("TWAIN_DEVICES");
            _Sources = Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).OrderBy(p => p, StringComparer.Ordinal).ToArray() : new string[0];
        }

        public event OnPostTransferHandler OnPostTransfer;
        public bool IfThrowException { get; set; }
        public int LogLevel { get; set; }
        public string Name { get; set; }
        public int MaxImagesInBuffer { get; set; }
        public bool IfShowUI { get; set; }
        public bool IfDisableSourceAfterAcquire { get; set; }
        public EnumSupportedDeviceType SupportedDeviceType { get; set; }
        public int SourceCount => _Sources.Length;
        public string CurrentSourceName => _Source == null ? null : Path.GetFileName(_Source);
        public int CurrentImageIndexInBuffer { get; private set; } = -1;

        public string SourceNameItems(int index)
        {
            return index >= 0 && index < _Sources.Length ? Path.GetFileName(_Sources[index]) : Fail<string>("Source index out of range");
        }

        public bool SelectSourceByIndex(int index)
        {
            if (index < 0 || index >= _Sources.Length)
                return Fail<bool>("Source index out of range");
            _Open = false;
            _Source = _Sources[index];
            ShowFrame(Directory.Exists(_Source) ? Frames().FirstOrDefault() : null);
            return true;
        }

        public bool OpenSource()
        {
            if (_Source == null)
                return Fail<bool>("No source is selected");
            _Open = true;
            return true;
        }

        public bool CloseSource()
        {
            _Open = false;
            return true;
        }

        public List<CamResolution> ResolutionForCamList
        {
            get { return _Frame != null ? Frames().Select(SizeOf).ToList() : Fail<List<CamResolution>>("The source is not a webcam"); }
        }

        public CamResolution ResolutionForCam
        {
            get { return _Frame != null ? SizeOf(_Frame) : Fail<CamResolution>("The source is not a webcam"); }
            set
            {
                string frame = _Frame != null ? Frames().FirstOrDefault(f => SizeOf(f).Equals(value)) : null;
                if (frame == null)
                    Fail<bool>("The webcam does not offer " + value.Width + "x" + value.Height);
                else
                    ShowFrame(frame);
            }
        }

        public bool AcquireImage()
        {
            if (!_Open)
                return Fail<bool>("No source is open");
            if (_Buffer.Count >= MaxImagesInBuffer)
                return Fail<bool>("The image buffer is full");
            _Buffer.Add(Load(_Frame ?? _Source));
            CurrentImageIndexInBuffer = _Buffer.Count - 1;
            // Disabling after the transfer is a scanner's; a webcam stays open.
            if (IfDisableSourceAfterAcquire && _Frame == null)
                _Open = false;
            OnPostTransfer?.Invoke();
            return true;
        }

        public bool RemoveImage(int index)
        {
            if (index < 0 || index >= _Buffer.Count)
                return Fail<bool>("Image index out of range");
            _Buffer[index].Dispose();
            _Buffer.RemoveAt(index);
            CurrentImageIndexInBuffer = _Buffer.Count - 1;
            return true;
        }

        public bool RemoveAllImages()
        {
            _Buffer.ForEach(image => image.Dispose());
            _Buffer.Clear();
            CurrentImageIndexInBuffer = -1;
            return true;
        }

        public bool SaveAsJPEG(string fileName, int index)
        {
            if (index < 0 || index >= _Buffer.Count)
                return Fail<bool>("Image index out of range");
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(fileName))))
                return Fail<bool>("The folder of " + fileName + " does not exist");
            _Buffer[index].Save(fileName, ImageFormat.Jpeg);
            return true;
        }

        public bool SetVideoContainer(Control container)
        {
            if (container != null && _Frame == null)
                return Fail<bool>("The source is not a webcam");
            Preview.Parent = container;
            ShowFrame(_Frame);
            return true;
        }

        public void ResizeVideoWindow(int left, int top, int width, int height)
        {
            Preview.Bounds = new Rectangle(left, top, width, height);
        }

        private PictureBox Preview => _Preview ?? (_Preview = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom });

        private void ShowFrame(string frame)
        {
            _Frame = frame;
            if (_Preview != null)
                _Preview.Image = frame != null && _Preview.Parent != null ? Load(frame) : null;
        }

        private string[] Frames()
        {
            return Directory.GetFiles(_Source).OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        private static Bitmap Load(string file)
        {
            using (Image image = Image.FromFile(file))
                return new Bitmap(image);
        }

        private static CamResolution SizeOf(string file)
        {
            using (Image image = Image.FromFile(file))
                return new CamResolution(image.Width, image.Height);
        }

        private T Fail<T>(string message)
        {
            if (IfThrowException)
                throw new InvalidOperationException(message);
            return default(T);
        }
    }
}
