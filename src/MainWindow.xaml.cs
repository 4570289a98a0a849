/*
 * Builds a bootable Windows setup ISO from an install folder by running oscdimg.exe from the
 * program's own folder. The user picks a source folder and an output path, which defaults to
 * Documents\<disk name>.iso. The make button queues MakeISO on the dispatcher. MakeISO picks BIOS
 * and/or EFI boot entries from the files found in the folder and starts oscdimg with its output
 * redirected. Percentage lines are parsed off the UI thread and passed back to the label, progress
 * bar and taskbar. The shared flags making and isStop decide whether Exited reports a result, and
 * the started process ids limit stop and close to this window's builds.
 */
namespace BootDVDMaker {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shell;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Threading;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        /// <summary>
        /// Folder of the running assembly; MakeISO expects oscdimg.exe here, and uses this folder's
        /// parent as the working directory.
        /// </summary>
        private static String RootPath = Path.GetDirectoryName(
              Assembly.GetExecutingAssembly().Location);
        public string temp = Path.GetTempPath();
        public string windir = Environment.GetEnvironmentVariable("WINDIR");
        public string programfiles = Environment.GetEnvironmentVariable("PROGRAMFILES");
        public string userprofile = Environment.GetEnvironmentVariable("USERPROFILE");
        public string desktop = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        public string docs = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public string system = Environment.GetFolderPath(System.Environment.SpecialFolder.System);
        private String quote = "\"";
        /// <summary>
        /// Becomes true once a file is chosen in the save dialog; after that, edits to the disk
        /// name no longer rewrite the output path.
        /// </summary>
        private Boolean SelectedISO = false;
        /// <summary>
        /// Set to true on the UI thread by the first progress line of a build. Exited reports
        /// success or failure only while it is true, so a build that prints no percentage shows no
        /// result message.
        /// </summary>
        private bool making = false;
        /// <summary>
        /// Set by stop and by closing so that the Exited event caused by the kill shows no result;
        /// each MakeISO call resets it.
        /// </summary>
        private bool isStop = false; 
        /// <summary>
        /// Ids of every oscdimg process started by this window; entries are added and never
        /// removed.
        /// </summary>
        private List<int> oscdimgIds = new List<int>();
        
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow() {
            this.InitializeComponent();

            // With the disk name "Windows" this gives "<Documents>\Windows.iso".
            isopath.Content = docs + "\\" + diskName.Text + ".iso";
            // The Normal state makes the taskbar show the ProgressValue set from the progress bar.
            TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            this.Title = "Windows Vista, 7, 8, 10, 11 Boot ISO készítő - "+version;
        }

        /// <summary>
        /// Folder picker for the setup source; one trailing backslash is removed, so "D:\" is
        /// stored as "D:" and MakeISO's "\boot\..." suffixes still form valid paths.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog1.Description = "Windows telepítő mappa megadása:";
            folderBrowserDialog1.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String kivalasztottmappa = folderBrowserDialog1.SelectedPath;
                if (kivalasztottmappa.EndsWith("\\"))
                {
                    sourcesTB.Text = kivalasztottmappa.Remove((kivalasztottmappa.Length-1));
                }
                else
                {
                    sourcesTB.Text = kivalasztottmappa;                    
                }
                // Removes the orange-red border that the make button sets when the source is
                // empty.
                sourcesTB.ClearValue(Control.BorderBrushProperty);
            }
        }

        /// <summary>
        /// Choosing a file here pins the output path, so later disk-name edits leave it unchanged.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "";
            dlg.Filter = "ISO fájl|*.iso|Minden fájl (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                SelectedISO = true; 
                isopath.Content = dlg.FileName;
            }
        }

        /// <summary>
        /// Returns as soon as oscdimg starts; progress and the result then arrive through the
        /// DataReceived and Exited handlers.
        /// </summary>
        void MakeISO(String inputpath, String outpath) {

            isStop = false;
            String bootOptions = "";
            // etfsboot.com is the BIOS boot sector; on its own it gives a single BIOS boot entry.
            if (System.IO.File.Exists(inputpath + "\\boot\\etfsboot.com"))
            {
                bootOptions = " -b" + quote + inputpath + "\\boot\\etfsboot.com" + quote;
            }
            if (System.IO.File.Exists(inputpath + "\\efi\\microsoft\\boot\\efisys.bin"))
            {
                // When efisys.bin exists this replaces the BIOS-only option with a two-entry boot
                // catalog: BIOS entry from etfsboot.com, then an EFI entry. Without etfsboot.com
                // (bootOptions still empty) the catalog holds the EFI entry alone.
                bootOptions = (bootOptions == "" ? " -bootdata:1" : " -bootdata:2#p0,e,b" + quote + inputpath + "\\boot\\etfsboot.com" + quote) + "#pEF,e,b" + quote + inputpath + "\\efi\\microsoft\\boot\\efisys.bin" + quote;
            }
            
            // The process is configured before the boot check, but it is started only when at
            // least one boot file was found.
            try
            {

                Process oscdimg = new Process();
                oscdimg.StartInfo.FileName = RootPath + "\\oscdimg.exe";
                oscdimg.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(RootPath);
                // Quote characters are stripped from the disk name and output path so they cannot
                // end the quoted argument early; the input path's trailing backslashes (a drive
                // root such as D:\) are doubled so they do not escape its closing quote.
                oscdimg.StartInfo.Arguments = "-u2 -udfver102 -h -l" + quote + diskName.Text.Replace(quote, "") + quote + bootOptions + " -h " + quote + inputpath + inputpath.Substring(inputpath.TrimEnd('\\').Length) + quote + " " + quote + outpath.Replace(quote, "") + quote;
                oscdimg.StartInfo.CreateNoWindow = true;
                oscdimg.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                oscdimg.EnableRaisingEvents = true;
                oscdimg.StartInfo.UseShellExecute = false;
                oscdimg.StartInfo.RedirectStandardOutput = true;
                oscdimg.StartInfo.RedirectStandardError = true;
                oscdimg.OutputDataReceived += new DataReceivedEventHandler(myProcess_DataReceived);
                oscdimg.ErrorDataReceived += new DataReceivedEventHandler(myProcess_DataReceived);
                oscdimg.Exited += new System.EventHandler(myProcess_Exited);
                // Neither boot file exists, so the folder is treated as not being a setup folder
                // and nothing is launched.
                if (bootOptions == "")
                {
                    MessageBox.Show("A megadott mappában nem található telepítőfájlok", "Figyelem", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                oscdimg.Start();
                // The id is recorded so that stop and close can kill this process without touching
                // oscdimg runs started elsewhere.
                oscdimgIds.Add(oscdimg.Id);
                // From here, output lines arrive on thread-pool threads, not on the UI thread.
                oscdimg.BeginOutputReadLine();
                oscdimg.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                // E.g. oscdimg.exe is missing from the program's folder.
                MessageBox.Show("Az oscdimg.exe nem indítható: " + ex.Message, "Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        /// <summary>
        /// Raised off the UI thread when oscdimg ends, whether it finished, failed or was killed.
        /// </summary>
        void myProcess_Exited(object sender, EventArgs e)
        {
            if (!isStop)
            {
                if (making)
                {
                    // oscdimg exits with a non-zero code when it fails partway, e.g. on a full disk.
                    int exitCode = ((Process)sender).ExitCode;
                    if (exitCode == 0)
                        MessageBox.Show("Az ISO képfájl elkészült", "Információ", MessageBoxButton.OK, MessageBoxImage.Information);
                    else
                        MessageBox.Show("Az ISO képfájl készítése sikertelen! Hibakód: " + exitCode, "Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Cleared so that a later Exited event does not repeat the message.
                    making = false;
                }
            }
        }

        /// <summary>
        /// Handles both stdout and stderr lines. A null or empty Data value, such as the one sent
        /// at end of stream, is ignored.
        /// </summary>
        public void myProcess_DataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                if (e.Data.Contains("% complete"))
                {
                    // Percentages reported while the source tree is being scanned are skipped, so
                    // the bar tracks only the image-writing phase.
                    if (!e.Data.Contains("Scanning source tree"))
                    {
                        // Controls can only be touched on the UI thread, so the update is queued
                        // through the dispatcher.
                        this.Dispatcher.BeginInvoke((ThreadStart)delegate()
                        {
                            String str = e.Data.Replace("% complete", "");
                            label1.Content = str + "%";
                            // int.Parse expects only the number to remain; for example, "42%
                            // complete" gives "42", so the label shows "42%" and the bar shows 42.
                            progressBar1.Value = int.Parse(str);
                            making = true;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Validates the source folder, then starts a build; an empty source only marks the text
        /// box in orange-red.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((ThreadStart)delegate()
            {
                if (sourcesTB.Text != "")
                {
                    sourcesTB.ClearValue(Control.BorderBrushProperty);
                    // Cleared so that the new build's result message depends only on its own
                    // progress lines.
                    making = false;
                    MakeISO(sourcesTB.Text, isopath.Content.ToString());
                }
                else
                {
                    sourcesTB.BorderBrush = Brushes.OrangeRed;
                }
            });
        }

        private void diskName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The automatic path follows the disk name until a path is chosen in the save dialog.
            if (!SelectedISO)  isopath.Content = docs + "\\" + diskName.Text + ".iso";
        }

        private void diskName_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty name reverts to "Windows"; that assignment raises TextChanged, which
            // refreshes the output path as well.
            if (diskName.Text.Length==0) diskName.Text = "Windows";
        }

        private void sourcesTB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sourcesTB.Text.Length > 0) sourcesTB.ClearValue(Control.BorderBrushProperty);
        }

        private void progressBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The taskbar expects a value from 0 to 1, so a bar value of 42 becomes 0.42.
            TaskbarItemInfo.ProgressValue = progressBar1.Value / 100;
        }

        private void isomakerform_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // As with stop, the Exited event raised by the kill below shows no result message.
            isStop = true;
            // Because the catch wraps the whole loop, an exception from enumeration or Kill ends
            // the loop and is discarded, and the window still closes.
            try
            {
                foreach (Process proc in Process.GetProcesses())
                {
                    // Matching both the name and a recorded id keeps another program that later
                    // reuses one of these ids from being killed.
                    if (proc.ProcessName == "oscdimg" && oscdimgIds.Contains(proc.Id))
                    {
                        // Only the oscdimg processes this window started are ended; other builds
                        // keep running.
                        proc.Kill();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void stopBt_Click(object sender, RoutedEventArgs e)
        {
            // Clearing making, together with setting isStop, keeps the Exited handler silent; the
            // stop message below reports the outcome instead.
            making = false;
            isStop = true;

            try
            {
                foreach (Process proc in Process.GetProcesses())
                {
                    if (proc.ProcessName == "oscdimg" && oscdimgIds.Contains(proc.Id))
                    {
                        // The message box appears once for each build of this window that was
                        // killed; other oscdimg processes keep running.
                        proc.Kill();
                        MessageBox.Show("Az ISO képfájl készítés leállítva!", "Információ", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
