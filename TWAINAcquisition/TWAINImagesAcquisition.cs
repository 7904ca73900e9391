/*
 * Wraps a Dynamic .NET TWAIN object as an IAcquisition source that takes images from a TWAIN
 * scanner or a webcam and saves each one as a numbered JPEG in the output folder. The constructor
 * creates and configures the TWAIN object and hooks its post-transfer event. SetImageSource
 * selects a device by index and decides whether it is a camera. AcquireFile raises the start
 * callback and triggers acquisition along the camera or scanner path. Each transferred image
 * arrives in OnTakeImageEnded, which writes it to disk, drops it from the buffer and reports the
 * file name or the error through the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DICOMIZERInterfaces;
using Dynamsoft.DotNet.TWAIN.WebCamera;
using Dynamsoft.DotNet.TWAIN.Enums;
using Dynamsoft.DotNet.TWAIN;
using System.IO;
using System.Windows.Forms;

namespace TWAINAcquisition
{
    public class TWAINImagesAcquisition : IAcquisition
    {
        /// <summary>
        /// Stored by SetImageSource so SetCurrentImageSource can pass it to SelectSourceByIndex.
        /// </summary>
        private int _SourceIndex;
        private OnAcquisitionProcessStart _OnAcquisitionProcessStartHandler;
        private OnFileAcquisitionEnd _OnFileAcquisitionEndHandler;
        private OnFileAcquisitionError _OnFileAcquisitionErrorHandler;
        private OnFileAcquisitionStart _OnFileAcquisitionStartHandler;
        private DynamicDotNetTwain dynamicDotNetTwain;
        /// <summary>
        /// Set only in SetCurrentImageSource, from whether reading the camera resolution list
        /// throws; AcquireFile uses it to choose the camera or scanner path.
        /// </summary>
        private bool _IsCamera;
        /// <summary>
        /// Incremented before each save, so after SetCounter(0) the next file is IMAGE_1.jpg.
        /// </summary>
        private int _TakenImagesCounter;
        /// <summary>
        /// These defaults are what CameraResolutionX and CameraResolutionY report until a camera
        /// source has been selected.
        /// </summary>
        private int CameraResX = 640;
        private int CameraResY = 480;
        /// <summary>
        /// Has no default and is combined into every saved file path, so OutputFolder must be set
        /// before the first image transfers.
        /// </summary>
        private String _ImagesPath;
        private Control _VideoOutputControl;

        public OnAcquisitionProcessStart OnAcquisitionProcessStartHandler { get => _OnAcquisitionProcessStartHandler; set => _OnAcquisitionProcessStartHandler = value; }
        public OnAcquisitionProcessEnd OnAcquisitionProcessEndHandler { get; set; }
        public OnFileAcquisitionEnd OnFileAcquisitionEndHandler { get => _OnFileAcquisitionEndHandler; set => _OnFileAcquisitionEndHandler = value; }
        public OnFileAcquisitionError OnFileAcquisitionErrorHandler { get => _OnFileAcquisitionErrorHandler; set => _OnFileAcquisitionErrorHandler = value; }
        public OnFileAcquisitionStart OnFileAcquisitionStartHandler { get => _OnFileAcquisitionStartHandler; set => _OnFileAcquisitionStartHandler = value; }
        public int CameraResolutionX => CameraResX;
        public int CameraResolutionY => CameraResY;
        public bool IsCamera => _IsCamera;
        public string SourceName
        {
            get
            {
                if ((dynamicDotNetTwain != null) && (dynamicDotNetTwain.CurrentSourceName != null))
                    return dynamicDotNetTwain.CurrentSourceName;
                return "Unknown";
            }
        }
        public int SourcesCount
        {
            get
            {
                if (dynamicDotNetTwain != null)
                    return dynamicDotNetTwain.SourceCount;
                return 0;
            }
        }
        public string OutputFolder { set => _ImagesPath = value; }
        /// <summary>
        /// A value that is not a Control is stored as null, and then no video container is attached
        /// when a camera is selected.
        /// </summary>
        public object VideoStreamOutput { set => _VideoOutputControl = value as Control; }
        /// <summary>
        /// These three setters accept and discard their values.
        /// </summary>
        public object InputPatientInfo { set { } }
        public string InputFolder { set { } }
        public string PathToExternalExecutable { set { } }

        public bool showScannerUI { get => dynamicDotNetTwain.IfShowUI; set { if (dynamicDotNetTwain != null) dynamicDotNetTwain.IfShowUI = value; } }

        public TWAINImagesAcquisition()
        {
            CreateDynamicDotNetTwain();
        }
        public bool SetImageSource(int SourceIndex, out string ErrorMessage)
        {
            _SourceIndex = SourceIndex;
            return SetCurrentImageSource(out ErrorMessage);
        }
        public void ResizeVideoWindow(int left, int top, int width, int height)
        {
            if (dynamicDotNetTwain != null)
                dynamicDotNetTwain.ResizeVideoWindow(left, top, width, height);
        }
        public void RemoveImage()
        {
            if (dynamicDotNetTwain != null)
                dynamicDotNetTwain.RemoveImage(dynamicDotNetTwain.CurrentImageIndexInBuffer);
        }
        public void RemoveAllImages()
        {
            if (dynamicDotNetTwain != null)
                dynamicDotNetTwain.RemoveAllImages();
        }
        /// <summary>
        /// IfThrowException ends up true, so library failures surface as exceptions that the try
        /// blocks in this class catch. The OnPostTransfer subscription is what connects every
        /// acquisition to OnTakeImageEnded.
        /// </summary>
        private void CreateDynamicDotNetTwain()
        {
            dynamicDotNetTwain = new DynamicDotNetTwain("YOUR_PRODUCT_KEY");
            dynamicDotNetTwain.IfThrowException = false;
            dynamicDotNetTwain.LogLevel = 0;
            dynamicDotNetTwain.Name = "dynamicDotNetTwain";
            dynamicDotNetTwain.MaxImagesInBuffer = 10;
            dynamicDotNetTwain.IfShowUI = true;
            dynamicDotNetTwain.IfThrowException = true;
            dynamicDotNetTwain.OnPostTransfer += OnTakeImageEnded;
        }

        /// <summary>
        /// Runs once per transferred image. For example, with the counter at 4 and the output
        /// folder C:\out, the image is saved as C:\out\IMAGE_5.jpg. The counter is raised before
        /// saving, so if the save fails, that number is skipped. Removing each image after it is
        /// saved keeps the buffer well below its ten-image limit.
        /// </summary>
        private void OnTakeImageEnded()
        {
            _TakenImagesCounter++;

            String FileName = Path.Combine(_ImagesPath, "IMAGE_" + _TakenImagesCounter.ToString() + ".jpg");
            try
            {
                dynamicDotNetTwain.SaveAsJPEG(FileName, dynamicDotNetTwain.CurrentImageIndexInBuffer);
                dynamicDotNetTwain.RemoveImage(dynamicDotNetTwain.CurrentImageIndexInBuffer);
                if (_OnFileAcquisitionEndHandler != null)
                    _OnFileAcquisitionEndHandler(FileName);
            }
            catch (Exception e)
            {
                if (_OnFileAcquisitionErrorHandler != null)
                    _OnFileAcquisitionErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// Looks up the name by position in the library's source list; this does not change the
        /// selected source.
        /// </summary>
        public string GetSourceName(Int16 SourceIndex)
        {
            return dynamicDotNetTwain.SourceNameItems(SourceIndex);
        }
        public void StartAcquisitionProcess()
        {
            // SDT_ALL lets the source list include both scanners and cameras. The start callback
            // receives true when at least one source exists, together with an empty message.
            dynamicDotNetTwain.SupportedDeviceType = EnumSupportedDeviceType.SDT_ALL;
            if (_OnAcquisitionProcessStartHandler != null) 
                _OnAcquisitionProcessStartHandler(dynamicDotNetTwain.SourceCount > 0, "");
        }

        public void EndAcquisitionProcess()
        {
            // Any exception from closing the source is swallowed, so ending the process never
            // throws.
            try
            {
                if (dynamicDotNetTwain != null)
                    dynamicDotNetTwain.CloseSource();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Errors from either path go to the error callback instead of propagating; if no handler
        /// is set, they are dropped.
        /// </summary>
        public void AcquireFile()
        {
            if (_OnFileAcquisitionStartHandler != null)
                _OnFileAcquisitionStartHandler();
            try
            {
                if (_IsCamera)
                    TakeImageFromCamera();
                else
                    TakeImageFromScanner();
            }
            catch (Exception e)
            {
                if (_OnFileAcquisitionErrorHandler != null)
                    _OnFileAcquisitionErrorHandler(e.Message);
            }
        }

        /// <summary>
        /// The camera source was already opened in SetCurrentImageSource, so only the acquire call
        /// is needed here.
        /// </summary>
        private void TakeImageFromCamera()
        {
            if (dynamicDotNetTwain != null)
                dynamicDotNetTwain.AcquireImage();
        }

        private void TakeImageFromScanner()
        {
            if (dynamicDotNetTwain != null)
            {
                // A scanner is opened again for each acquisition and set to be disabled once the
                // acquisition finishes.
                dynamicDotNetTwain.OpenSource();
                dynamicDotNetTwain.IfDisableSourceAfterAcquire = true;
                dynamicDotNetTwain.AcquireImage();
            }
        }

        /// <summary>
        /// Returns false with a message when selection fails. If only the video container cannot be
        /// attached, the message is set but the camera source is still opened.
        /// </summary>
        private bool SetCurrentImageSource(out String ErrMess)
        {
            ErrMess = "";
            bool RetVal = true;
            try
            {
                // Detaches the video container from the previously selected camera before
                // switching to another source.
                if ((dynamicDotNetTwain.CurrentSourceName != null) && _IsCamera)
                    dynamicDotNetTwain.SetVideoContainer(null);

                dynamicDotNetTwain.SelectSourceByIndex(_SourceIndex);

                List<CamResolution> ResList = null;
                // Reading the camera resolution list throws for sources that are not cameras, so
                // the outcome of this read decides _IsCamera.
                try
                {
                    ResList = dynamicDotNetTwain.ResolutionForCamList;
                    _IsCamera = true;
                }
                catch (Exception ) {  _IsCamera = false; }
                dynamicDotNetTwain.IfShowUI = _IsCamera;

                if (_IsCamera)
                {
                    // 640x480 is used when the camera offers it; otherwise the camera's current
                    // resolution is kept and recorded.
                    if (ResList.Contains(new CamResolution(640, 480)))
                    {
                        CameraResX = 640; CameraResY = 480;
                        dynamicDotNetTwain.ResolutionForCam = new CamResolution(CameraResX, CameraResY);
                    }
                    else
                    {
                        CameraResX = dynamicDotNetTwain.ResolutionForCam.Width;
                        CameraResY = dynamicDotNetTwain.ResolutionForCam.Height;
                    }
                    if (_VideoOutputControl != null)
                    {
                        try
                        {
                            dynamicDotNetTwain.SetVideoContainer(_VideoOutputControl);
                        }
                        catch (Exception )
                        {
                            RetVal = false;
                            ErrMess = "Video can not be displayed in real-time mode";
                        }
                    }
                    dynamicDotNetTwain.OpenSource();
                }

            }
            catch (Exception ex)
            {
                RetVal = false;
                ErrMess = ex.Message;
            }
            return RetVal;
        }

        public void ToggleScnnerUI(bool showUI) { showScannerUI = showUI;  }

        /// <summary>
        /// Negative values are ignored, and the counter keeps its previous value.
        /// </summary>
        public void SetCounter(int newValue)
        {
            if (newValue >= 0)
            {
                _TakenImagesCounter = newValue;  
            }           
        }
    }
}
