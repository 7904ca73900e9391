// Example of the host program's part: drives TWAINImagesAcquisition through IAcquisition.
// Usage: AcquisitionHost.exe <output folder> <source index> <number of images>
using System;
using System.Windows.Forms;
using DICOMIZERInterfaces;
using TWAINAcquisition;

static class Program
{
    /// <summary>
    /// Windows Forms, which supplies the preview panel and the message loop, needs a
    /// single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Form window = new Form { Text = "Preview", Width = 360, Height = 300 };
        Panel panel = new Panel { Dock = DockStyle.Fill };
        window.Controls.Add(panel);

        IAcquisition acquisition = new TWAINImagesAcquisition();
        acquisition.OutputFolder = args[0];
        // The panel goes in as a plain object. The tests show the module placing its preview in it
        // only when the source is a webcam.
        acquisition.VideoStreamOutput = panel;
        acquisition.OnAcquisitionProcessStartHandler = (success, text) => Console.WriteLine("Process start: " + success + " " + text);
        acquisition.OnFileAcquisitionStartHandler = () => Console.WriteLine("File start");
        acquisition.OnFileAcquisitionEndHandler = fileName => Console.WriteLine("File end: " + fileName);
        acquisition.OnFileAcquisitionErrorHandler = text => Console.WriteLine("Error: " + text);
        acquisition.StartAcquisitionProcess();
        // The loop index is a short because GetSourceName takes an Int16.
        for (short i = 0; i < acquisition.SourcesCount; i++)
            Console.WriteLine("Source " + i + ": " + acquisition.GetSourceName(i));

        bool selected = acquisition.SetImageSource(int.Parse(args[1]), out string message);
        Console.WriteLine("SetImageSource: " + selected + " '" + message + "' " + acquisition.SourceName +
            " IsCamera=" + acquisition.IsCamera + " " + acquisition.CameraResolutionX + "x" + acquisition.CameraResolutionY);
        acquisition.ResizeVideoWindow(0, 0, 320, 240);
        // The tests show the counter is raised before each name: after SetCounter(4) the next file
        // is IMAGE_5.jpg. So with 0 the files here start at IMAGE_1.jpg.
        acquisition.SetCounter(0);
        for (int n = int.Parse(args[2]); n > 0; n--)
            acquisition.AcquireFile();

        // Application.Run blocks until the preview window is closed. Only then does
        // EndAcquisitionProcess run, and the tests show no image can be taken after it.
        Application.Run(window);
        acquisition.EndAcquisitionProcess();
    }
}
