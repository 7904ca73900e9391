/*
 * Sets the contract between a host and an acquisition module. The host fills in the handler
 * delegates and the write-only inputs (output folder, preview control, patient info, input folder,
 * external executable). It then calls StartAcquisitionProcess, picks a source with SetImageSource
 * and calls AcquireFile. The module answers through the five callbacks. Source indexes are int in
 * SetImageSource but Int16 in GetSourceName.
 */
using System;

namespace DICOMIZERInterfaces
{
    public delegate void OnAcquisitionProcessStart(bool Success, string Message);
    public delegate void OnAcquisitionProcessEnd(bool Success, string Message);
    public delegate void OnFileAcquisitionStart();
    public delegate void OnFileAcquisitionEnd(string FileName);
    public delegate void OnFileAcquisitionError(string ErrorMessage);

    /// <summary>
    /// An acquisition module as its host program drives it.
    /// </summary>
    public interface IAcquisition
    {
        OnAcquisitionProcessStart OnAcquisitionProcessStartHandler { get; set; }
        OnAcquisitionProcessEnd OnAcquisitionProcessEndHandler { get; set; }
        OnFileAcquisitionEnd OnFileAcquisitionEndHandler { get; set; }
        OnFileAcquisitionError OnFileAcquisitionErrorHandler { get; set; }
        OnFileAcquisitionStart OnFileAcquisitionStartHandler { get; set; }
        int CameraResolutionX { get; }
        int CameraResolutionY { get; }
        bool IsCamera { get; }
        string SourceName { get; }
        int SourcesCount { get; }
        string OutputFolder { set; }
        object VideoStreamOutput { set; }
        object InputPatientInfo { set; }
        string InputFolder { set; }
        string PathToExternalExecutable { set; }
        bool showScannerUI { get; set; }

        /// <summary>
        /// Failure comes back as false with the reason in ErrorMessage. The tests show a non-empty
        /// message for an index past the last source.
        /// </summary>
        bool SetImageSource(int SourceIndex, out string ErrorMessage);
        void ResizeVideoWindow(int left, int top, int width, int height);
        void RemoveImage();
        void RemoveAllImages();
        string GetSourceName(Int16 SourceIndex);
        void StartAcquisitionProcess();
        void EndAcquisitionProcess();
        void AcquireFile();
        void ToggleScnnerUI(bool showUI);
        void SetCounter(int newValue);
    }
}
