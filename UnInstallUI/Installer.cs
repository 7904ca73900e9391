using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

namespace UnInstallUI {
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer {
        /// <summary>
        /// Exit code of the external process; it starts at 0, so if the process cannot be started
        /// the uninstall goes ahead as if it had succeeded.
        /// </summary>
        int ModalizerExitCode = 0;
        IContainer components;
        public Installer() { InitializeComponent(); }
        /// <summary>
        /// Only an exit code of 0 lets the base uninstall and the CameraExap folder removal run. A
        /// positive code returns quietly, and a negative one makes the helper throw an
        /// InstallException, which aborts the uninstall.
        /// </summary>
        public override void Uninstall(IDictionary savedState) {
            Installer_BeforeUninstall(this, new InstallEventArgs(savedState));
            if (ModalizerExitCode == 0) {
                base.Uninstall(savedState);
            } else { return; }
            RemoveCamExap();
        }
        /// <summary>
        /// Runs MODALIZERPLUS.exe from this assembly's folder with the -u argument and blocks until
        /// it exits.
        /// </summary>
        void Installer_BeforeUninstall(object sender, InstallEventArgs e) {
            try {
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string modalizerPath = Path.Combine(assemblyDirectory, "MODALIZERPLUS.exe");

                using (Process process = new Process()) {
                    process.StartInfo = new ProcessStartInfo(modalizerPath, "-u");
                    process.Start();
                    process.WaitForExit();

                    ModalizerExitCode = process.ExitCode;
                }
            } catch (Exception ex) {
                // A failure to start or wait is shown to the user rather than rethrown, and the
                // exit code keeps its earlier value.
                MessageBox.Show(ex.Message);
            } finally {
                // The check sits in finally, so a negative code such as -1 always ends in an
                // InstallException, even after an error message was shown.
                if (ModalizerExitCode < 0) {
                    throw new InstallException("Uninstall was canceled by user");
                }
            }
        }
        protected override void OnAfterInstall(IDictionary savedState) {
            // The CameraExap folder is unpacked before base.OnAfterInstall raises the AfterInstall
            // event.
            ExtractCamExap();
            base.OnAfterInstall(savedState);
        }
        static void RemoveCamExap() {
            try {
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string camexapPath = Path.Combine(assemblyDirectory, "CameraExap");
                // A missing folder is skipped; the recursive delete removes the folder together
                // with all of its contents.
                if (Directory.Exists(camexapPath)) {
                    Directory.Delete(camexapPath, true);
                }
            } catch (Exception ex) {
                MessageBox.Show("Could not remove CameraExap.\r\n" +
                    "Further info: " + ex.Message);
            }
        }
        static void ExtractCamExap() {
            try {
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string camexapZipPath = Path.Combine(assemblyDirectory, "CameraExap.zip");
                string camexapTargetPath = Path.Combine(assemblyDirectory, "CameraExap");

                if (File.Exists(camexapZipPath)) {
                    if (!Directory.Exists(camexapTargetPath)) Directory.CreateDirectory(camexapTargetPath);
                    // ExtractToDirectory throws if an entry's file already exists, and that error
                    // is reported below without failing the install.
                    ZipFile.ExtractToDirectory(camexapZipPath, camexapTargetPath);
                }
            } catch (Exception ex) {
                MessageBox.Show("Could not extract CameraExap into the instalation folder.\r\n" +
                    "Further info: " + ex.Message);
            }
        }
        /// <summary>
        /// InitializeComponent is empty, so components stays null here and only the base class
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing) { if (disposing && this.components != null) { this.components.Dispose(); } base.Dispose(disposing); }
        private void InitializeComponent() { }
    }
}
