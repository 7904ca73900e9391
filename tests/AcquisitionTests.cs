/*
 * Tests TWAINImagesAcquisition end to end against the stub SDK, using PNG files under a fresh
 * temporary folder. Its devices subfolder is named by TWAIN_DEVICES, so a top-level file there is
 * a scanner and a subfolder is a webcam. Start wires every callback to append a short tag to
 * _Events. The assertions check that log or the JPEG files written to the out folder. Each test
 * adds its devices before Start, because the stub lists the folder only when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using TWAINAcquisition;
using Xunit;

// The devices are image files in a folder of each test's own, as the SDK's stand-in reads them.
public class AcquisitionTests : IDisposable
{
    /// <summary>
    /// A GUID folder per test. xUnit makes a new instance for each test, so no two tests share
    /// devices or output.
    /// </summary>
    readonly string _Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    /// <summary>
    /// Callback tags in call order, such as "process True", "start", "end IMAGE_1.jpg" or "error
    /// …". Every acquisition a test starts writes into this same list.
    /// </summary>
    readonly List<string> _Events = new List<string>();

    public AcquisitionTests()
    {
        Directory.CreateDirectory(Path.Combine(_Root, "out"));
        // Only out is created here. The devices folder appears with the first AddImage, so a test
        // that adds none has no sources at all.
        Environment.SetEnvironmentVariable("TWAIN_DEVICES", Path.Combine(_Root, "devices"));
    }

    public void Dispose() => Directory.Delete(_Root, true);

    /// <summary>
    /// A name with a slash, such as cam/1.png, creates a subfolder, which makes a webcam whose
    /// frame is this blank image of the given size.
    /// </summary>
    void AddImage(string name, int width, int height)
    {
        string file = Path.Combine(_Root, "devices", name);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (Bitmap bitmap = new Bitmap(width, height))
            bitmap.Save(file, ImageFormat.Png);
    }

    TWAINImagesAcquisition Start()
    {
        TWAINImagesAcquisition acquisition = new TWAINImagesAcquisition { OutputFolder = Path.Combine(_Root, "out") };
        acquisition.OnAcquisitionProcessStartHandler = (success, message) => _Events.Add("process " + success);
        acquisition.OnFileAcquisitionStartHandler = () => _Events.Add("start");
        acquisition.OnFileAcquisitionEndHandler = fileName => _Events.Add("end " + Path.GetFileName(fileName));
        acquisition.OnFileAcquisitionErrorHandler = message => _Events.Add("error " + message);
        acquisition.StartAcquisitionProcess();
        return acquisition;
    }

    // Acquires one file into the given folder and gives the kind of the last callback.
    string Capture(TWAINImagesAcquisition acquisition, string folder = "out")
    {
        acquisition.OutputFolder = Path.Combine(_Root, folder);
        acquisition.AcquireFile();
        return _Events[_Events.Count - 1].Split(' ')[0];
    }

    Size JpegSize(string name)
    {
        using (Image image = Image.FromFile(Path.Combine(_Root, "out", name)))
        {
            // The device files are PNG, so this proves the saved file was encoded as JPEG rather
            // than copied.
            Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            return image.Size;
        }
    }

    [Fact]
    public void StartReportsWhetherAnySourceIsPresent()
    {
        // The first Start finds no devices folder and reports False. Both instances log into the
        // same _Events, giving False then True.
        Start();
        AddImage("scan.png", 10, 10);
        Start();
        Assert.Equal(new[] { "process False", "process True" }, _Events);
    }

    [Fact]
    public void ListsSourcesByName()
    {
        AddImage("b.png", 10, 10);
        AddImage("a.png", 10, 10);
        AddImage("cam/1.png", 10, 10);
        TWAINImagesAcquisition acquisition = Start();
        Assert.Equal(3, acquisition.SourcesCount);
        // Sources are sorted by ordinal name, so a.png comes first although it was added after
        // b.png, and the cam folder is last.
        Assert.Equal("a.png", acquisition.GetSourceName(0));
        Assert.Equal("cam", acquisition.GetSourceName(2));
        // Before any SetImageSource the name is Unknown.
        Assert.Equal("Unknown", acquisition.SourceName);
        acquisition.SetImageSource(1, out _);
        Assert.Equal("b.png", acquisition.SourceName);
    }

    [Fact]
    public void ScannerSavesNumberedJpegs()
    {
        AddImage("scan.png", 300, 200);
        TWAINImagesAcquisition acquisition = Start();
        Assert.True(acquisition.SetImageSource(0, out string message), message);
        Assert.False(acquisition.IsCamera);
        // The -1 leaves the counter at 4, so the next two files are IMAGE_5.jpg and IMAGE_6.jpg.
        acquisition.SetCounter(4);
        acquisition.SetCounter(-1);
        acquisition.AcquireFile();
        acquisition.AcquireFile();
        Assert.Equal(new[] { "process True", "start", "end IMAGE_5.jpg", "start", "end IMAGE_6.jpg" }, _Events);
        Assert.Equal(new Size(300, 200), JpegSize("IMAGE_6.jpg"));
    }

    [Fact]
    public void WebcamPrefers640x480ElseKeepsItsResolution()
    {
        // cam1's first frame is 320x240, but it also offers 640x480, which is chosen. cam2 has no
        // 640x480, so it keeps its first frame by name, 800x600.
        AddImage("cam1/1.png", 320, 240);
        AddImage("cam1/2.png", 640, 480);
        AddImage("cam2/1.png", 800, 600);
        AddImage("cam2/2.png", 320, 240);
        TWAINImagesAcquisition acquisition = Start();
        Assert.True(acquisition.SetImageSource(0, out string message), message);
        Assert.True(acquisition.IsCamera);
        Assert.Equal(new[] { 640, 480 }, new[] { acquisition.CameraResolutionX, acquisition.CameraResolutionY });
        Assert.Equal("end", Capture(acquisition));
        Assert.Equal(new Size(640, 480), JpegSize("IMAGE_1.jpg"));

        Assert.True(acquisition.SetImageSource(1, out message), message);
        Assert.Equal(new[] { 800, 600 }, new[] { acquisition.CameraResolutionX, acquisition.CameraResolutionY });
    }

    [Fact]
    public void PreviewShowsInTheHostsControlForAWebcamOnly()
    {
        AddImage("cam/1.png", 640, 480);
        AddImage("scan.png", 10, 10);
        Panel panel = new Panel();
        TWAINImagesAcquisition acquisition = Start();
        acquisition.VideoStreamOutput = panel;
        acquisition.SetImageSource(0, out _);
        // "cam" sorts before "scan.png", so source 0 is the webcam. Its preview is the panel's
        // only child, and it takes the resized bounds.
        acquisition.ResizeVideoWindow(1, 2, 30, 40);
        Assert.Equal(new Rectangle(1, 2, 30, 40), panel.Controls[0].Bounds);
        // Switching to the scanner takes the preview back out of the panel.
        acquisition.SetImageSource(1, out _);
        Assert.Empty(panel.Controls);
    }

    [Fact]
    public void FailuresComeBackAsFalseOrErrorCallback()
    {
        AddImage("scan.png", 10, 10);
        TWAINImagesAcquisition acquisition = Start();
        // Only one source exists, so index 1 is out of range.
        Assert.False(acquisition.SetImageSource(1, out string message));
        Assert.NotEmpty(message);
        Assert.True(acquisition.SetImageSource(0, out message), message);
        // The missing folder is never created, so the save fails. The log is start then error,
        // with no end callback.
        Assert.Equal("error", Capture(acquisition, "missing"));
        Assert.Equal(new[] { "process True", "start" }, _Events.GetRange(0, 2));
        Assert.Equal(3, _Events.Count);
    }

    [Fact]
    public void RemovingImagesFreesTheFullBuffer()
    {
        AddImage("scan.png", 10, 10);
        TWAINImagesAcquisition acquisition = Start();
        acquisition.SetImageSource(0, out _);
        // An image that could not be saved stays in the buffer, which holds ten.
        for (int i = 0; i < 10; i++)
            Capture(acquisition, "missing");
        // With ten unsaved images held, the eleventh capture fails even into the existing out
        // folder.
        Assert.Equal("error", Capture(acquisition));
        // One removal lets one capture through. After that, one more failed save makes the next
        // capture fail again, until RemoveAllImages empties the buffer.
        acquisition.RemoveImage();
        Assert.Equal("end", Capture(acquisition));
        Capture(acquisition, "missing");
        Assert.Equal("error", Capture(acquisition));
        acquisition.RemoveAllImages();
        Assert.Equal("end", Capture(acquisition));
    }

    [Fact]
    public void ScannerUIIsHiddenForAScannerUntilToggled()
    {
        AddImage("scan.png", 10, 10);
        TWAINImagesAcquisition acquisition = Start();
        acquisition.SetImageSource(0, out _);
        // A scanner source starts with its UI hidden, and the toggle turns it on.
        Assert.False(acquisition.showScannerUI);
        acquisition.ToggleScnnerUI(true);
        Assert.True(acquisition.showScannerUI);
    }

    [Fact]
    public void EndClosesTheSource()
    {
        AddImage("cam/1.png", 10, 10);
        TWAINImagesAcquisition acquisition = Start();
        acquisition.SetImageSource(0, out _);
        Assert.Equal("end", Capture(acquisition));
        // After the process ends, the same webcam gives an error callback instead of a file.
        acquisition.EndAcquisitionProcess();
        Assert.Equal("error", Capture(acquisition));
    }
}
