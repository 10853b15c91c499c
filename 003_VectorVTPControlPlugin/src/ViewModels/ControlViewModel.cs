/*
 * Shows a device's details and storage in a bound view, and builds support reports. Each public
 * setter stores its value and raises a change notification so the view refreshes, and storage byte
 * counts are shown as text in megabytes. The constructor resolves three paths: the Support
 * Assistant folder from the registry, a provider DLL beside this assembly, and a collection folder
 * there, which is wiped and recreated. CreateSupportReport works on a background task. If any path
 * is unusable, it lets the user save the report zip through a dialog. Otherwise
 * CollectSupportFiles saves and unpacks the report into the collection folder, and
 * CallSupportProvider starts the external tool, whose exit deletes that folder.
 */
using GalaSoft.MvvmLight;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Ionic.Zip;
using Microsoft.Win32;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    public class ControlViewModel : ViewModelBase
    {
        //--------------------------------------------------------- ControlView properties
        bool mIsControlViewDisabled;

        // General
        string mImageType;
        string mImageSubType;
        string mImageVersion;
        string mVtpVersion;
        string mHostName;
        string mDeviceDescription;

        // Device
        string mOsType;
        string mOsVersion;
        string mHwType;
        UInt32 mSerialNumber;
        UInt32 mArticleNumber;

        // Storage
        UInt64 mSysPartMemTotal;
        UInt64 mSysPartMemFree;
        UInt64 mDataPartMemTotal;
        UInt64 mDataPartMemFree;

        // Help
        // 1009: information about the device (opened from control view)
        const uint cControlViewHelpId = 1009;
        public uint HelpId { get { return cControlViewHelpId; } }
        public int ButtonWidth
        {
            // Read from the shared service on each get; no notification is raised here, so a later
            // width change reaches the view only when the binding reads it again.
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        public bool IsControlViewDisabled
        {
            get
            {
                return mIsControlViewDisabled;
            }
            set
            {
                mIsControlViewDisabled = value;
                RaisePropertyChanged("IsControlViewDisabled");
            }
        }

        public string ImageType
        {
            get { return mImageType; }
            set
            {
                mImageType = value;
                RaisePropertyChanged("ImageType");
            }
        }

        public string ImageSubType
        {
            get { return mImageSubType; }
            set
            {
                mImageSubType = value;
                RaisePropertyChanged("ImageSubType");
            }
        }

        public string HostName
        {
            get { return mHostName; }
            set
            {
                mHostName = value;
                RaisePropertyChanged("HostName");
            }
        }

        public string ImageVersion
        {
            get { return mImageVersion; }
            set
            {
                mImageVersion = value;
                RaisePropertyChanged("ImageVersion");
            }
        }

        public string VtpVersion
        {
            get { return mVtpVersion; }
            set
            {
                mVtpVersion = value;
                RaisePropertyChanged("VtpVersion");
            }
        }

        public string OsType
        {
            get { return mOsType; }
            set
            {
                mOsType = value;
                RaisePropertyChanged("OsType");
            }
        }

        public string OsVersion
        {
            get { return mOsVersion; }
            set
            {
                mOsVersion = value;
                RaisePropertyChanged("OsVersion");
            }
        }

        public string HwType
        {
            get { return mHwType; }
            set
            {
                mHwType = value;
                RaisePropertyChanged("HwType");
            }
        }

        public UInt32 SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                mSerialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        public UInt32 ArticleNumber
        {
            get { return mArticleNumber; }
            set
            {
                mArticleNumber = value;
                RaisePropertyChanged("ArticleNumber");
            }
        }

        public UInt64 SysPartMemTotal
        {
            get { return mSysPartMemTotal; }
            set
            {
                // Equal values raise nothing, and only the derived SysPartMemUsage text is
                // announced, not this property itself.
                if (mSysPartMemTotal != value)
                {
                    mSysPartMemTotal = value;
                    RaisePropertyChanged("SysPartMemUsage");
                }
            }
        }

        public UInt64 SysPartMemFree
        {
            get { return mSysPartMemFree; }
            set
            {
                if (mSysPartMemFree != value)
                {
                    mSysPartMemFree = value;
                    RaisePropertyChanged("SysPartMemUsage");
                }
            }
        }

        /// <summary>
        /// A right shift by 20 divides by 1,048,576 and truncates, e.g. 3,221,225,472 bytes gives
        /// 3072 and 1,048,575 bytes gives 0.
        /// </summary>
        static UInt64 MegaBytes(UInt64 bytes) => bytes >> 20;

        public string SysPartMemUsage
        {
            // Free space comes first and used space (total minus free) second, e.g. total
            // 8,589,934,592 and free 2,147,483,648 give "2048 MB / 6144 MB".
            get { return $"{MegaBytes(SysPartMemFree)} MB / {MegaBytes(SysPartMemTotal - SysPartMemFree)} MB"; }
        }

        public UInt64 DataPartMemTotal
        {
            get { return mDataPartMemTotal; }
            set
            {
                if (mDataPartMemTotal != value)
                {
                    mDataPartMemTotal = value;
                    RaisePropertyChanged("DataPartMemUsage");
                }
            }
        }

        public UInt64 DataPartMemFree
        {
            get { return mDataPartMemFree; }
            set
            {
                if (mDataPartMemFree != value)
                {
                    mDataPartMemFree = value;
                    RaisePropertyChanged("DataPartMemUsage");
                }
            }
        }

        public string DataPartMemUsage
        {
            // Same layout as SysPartMemUsage, built from the data-partition figures.
            get { return $"{MegaBytes(DataPartMemFree)} MB / {MegaBytes(DataPartMemTotal - DataPartMemFree)} MB"; }
        }

        public string DeviceDescription
        {
            get { return mDeviceDescription; }
            set
            {
                mDeviceDescription = value;
                RaisePropertyChanged(nameof(DeviceDescription));
            }
        }

        /// <summary>
        /// Get-only, so these two paths are fixed once the constructor has run.
        /// </summary>
        string SupportAssistantPath { get; }
        string SupportProviderPath { get; }
        /// <summary>
        /// Assigning does more than store: GetCleanFolder deletes and recreates the folder on disk,
        /// and an empty string is kept if that fails.
        /// </summary>
        string SupportFileCollectionPath
        {
            get { return mSupportFileCollectionPath; }
            set
            {
                mSupportFileCollectionPath = GetCleanFolder(value);
            }
        }

        bool mShowSupportProgress;
        public bool ShowSupportProgress
        {
            get { return mShowSupportProgress; }
            set
            {
                mShowSupportProgress = value;
                RaisePropertyChanged("ShowSupportProgress");
            }
        }

        /// <summary>
        /// Setting SupportFileCollectionPath here already empties the collection folder when the
        /// view model is created.
        /// </summary>
        public ControlViewModel()
        {
            // Support Assistent/Support Provider init
            SupportAssistantPath = InitPathOfSupportAssistant();
            SupportProviderPath = InitPathOfSupportProvider();
            SupportFileCollectionPath = InitPathOfSupportFileCollection();
        }

        void CallSupportProvider(bool crash = false) // start Support Provider
        {
            // The quotes wrap the whole "-p:" token, so a provider path containing spaces stays
            // one argument.
            string supportProviderPathArgument = "-p:" + SupportProviderPath;
            // The only call in this class uses the default, so "-r:0" is what is sent.
            string crashArgument = crash ? "-r:1" : "-r:0";

            string languageArgument = "-l:";
            string languageName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            // Languages other than these three leave the argument as a bare "-l:" with no value.
            switch (languageName)
            {
                case "de": // Germany
                    languageArgument += "49";
                    break;
                case "en": // Worldwide English / Ireland
                    languageArgument += "1";
                    break;
                case "ja": // Japinese
                    languageArgument += "81";
                    break;
            }

            Process supportAssistantProcess = new Process();
            supportAssistantProcess.StartInfo.FileName = Path.Combine(SupportAssistantPath, "SupportAssistant");
            supportAssistantProcess.StartInfo.Arguments = "\"" + supportProviderPathArgument + "\""
                                                          + " " + crashArgument
                                                          + " " + languageArgument;
            supportAssistantProcess.Start();
            // The Exited handler deletes the collection folder with everything in it once the tool
            // ends; any failure is swallowed.
            supportAssistantProcess.EnableRaisingEvents = true;
            supportAssistantProcess.Exited += (s, e) =>
            {
                try
                {
                    Directory.Delete(SupportFileCollectionPath, true);
                }
                catch
                {
                    // The folder may still be locked; it is emptied again before the next report.
                }
            };
        }

        string GetExecutingAssemblyFolderPath()
        {
            // CodeBase is a file URI, so its path is unescaped (e.g. "%20" back to a space) before
            // the folder is taken; a null folder becomes an empty string.
            UriBuilder codeBaseUri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(codeBaseUri.Path)) ?? string.Empty;
        }

        /// <summary>
        /// Returns the folder only after it has been deleted and recreated empty; null or empty
        /// input, or three failed attempts, give an empty string. Each failure blocks the calling
        /// thread for 500 ms, about 1.5 s at worst.
        /// </summary>
        string GetCleanFolder(string folder)
        {
            string path = string.Empty;
            if (!string.IsNullOrEmpty(folder))
            {
                //after a reboot the folder handle may be still blocked by the Support Provider, so we try several times
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                            path = folder;
                            break;
                        }
                    }
                    catch
                    {
                        Thread.Sleep(500); //we give 0.5 seconds for the os to unlock the folder for our access
                    }
                }
            }
            return path;
        }

        string InitPathOfSupportAssistant()
        {
            // The 32-bit registry view is read, and a missing key leaves rkey null, handled by the
            // null-conditional below.
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Vector\Support Assistant");
            string path = string.Empty;

            // A missing key or value yields an empty path, which sends CreateSupportReport to its
            // save-dialog branch.
            object supportAssistantPath = rkey?.GetValue("Path");
            if (supportAssistantPath != null)
            {
                path = supportAssistantPath.ToString();
            }
            return path;
        }

        string InitPathOfSupportProvider()
        {
            return Path.Combine(GetExecutingAssemblyFolderPath(), "Vector.VTP.SupportProvider.dll");
        }

        string InitPathOfSupportFileCollection()
        {
            return Path.Combine(GetExecutingAssemblyFolderPath(), "SupportFileCollection");
        }

        string mSupportFileCollectionPath;
        private void CollectSupportFiles(ControlPlugin plugin)
        {
            bool deleteZip = true;
            // The collection folder is wiped again here, so files left from an earlier report are
            // gone before the new zip is written into it.
            string tempFolder = GetCleanFolder(SupportFileCollectionPath);
            string zipFileName = Path.Combine(SupportFileCollectionPath, "VtpReport.zip");

            // Exceptions from SaveReport are not caught in this method; they leave the task and
            // skip the extraction.
            plugin.SaveReport(zipFileName);
            try
            {
                FileInfo fi = new FileInfo(zipFileName);
                // The zip's last write time is applied to every extracted file as both write and
                // creation time, so the files carry the report's time, not the time of extraction.
                DateTime creationTime = fi.LastWriteTime;
                // The second argument makes the check test the archive's integrity. A file that
                // fails this check raises nothing, so it is still deleted below.
                if (ZipFile.IsZipFile(zipFileName, true))
                {
                    using (var zip = new ZipFile(zipFileName))
                    {
                        foreach (ZipEntry e in zip)
                        {
                            e.Extract(tempFolder);
                            var extractPath = Path.Combine(tempFolder, e.FileName);
                            File.SetLastWriteTime(extractPath, creationTime);
                            File.SetCreationTime(extractPath, creationTime);
                        }
                    }
                }
            }
            catch
            {
                // Any extraction error keeps the zip in the folder, so the report itself is not
                // lost.
                deleteZip = false;
            }

            if (deleteZip)
            {
                File.Delete(zipFileName);
            }
        }

        public void CreateSupportReport(ControlPlugin plugin)
        {
            // Captured before Task.Run, so this method must be called on the UI thread for the
            // worker to reach the view through it.
            var dispatcher = Dispatcher.CurrentDispatcher;
            ShowSupportProgress = true;
            Task.Run(() =>
            {
                 try
                {
                    // If any of the three paths is unusable, the external tool cannot run, so the
                    // user only gets to save the raw zip.
                    if (string.IsNullOrEmpty(SupportAssistantPath) ||
                        string.IsNullOrEmpty(SupportFileCollectionPath) ||
                        !File.Exists(SupportProviderPath))
                    {
                        var dialog = new SaveFileDialog();
                        dialog.FileName = "VtpReport";
                        dialog.DefaultExt = ".zip";
                        dialog.Filter = "VTP report (.zip)|*.zip";

                        // Invoke blocks the worker until the dialog closes; only an explicit true
                        // result (OK) saves, and cancel or null does nothing.
                        if (dispatcher.Invoke<bool?>(() => dialog.ShowDialog()) == true)
                        {
                            plugin.SaveReport(dialog.FileName);
                        }
                        // Returning here still runs the finally block, so the progress indicator
                        // is cleared on this path too.
                        return;
                    }

                    // Files are unpacked before the tool is started, and the tool's exit handler
                    // deletes them, so this order keeps them present while it runs.
                    CollectSupportFiles(plugin);
                    CallSupportProvider();
                }
                finally
                {
                    // BeginInvoke queues the reset without making the worker wait, and it runs
                    // after success, early return or an exception.
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowSupportProgress = false;
                    }));
                }
            });
        }
    }
}
