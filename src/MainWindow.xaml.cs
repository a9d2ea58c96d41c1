/*
 * Installs, updates or launches one packaged game from a single window. The constructor picks the
 * production or test CDN, reads a tracking ID from the executable's file name and looks up the
 * installed package for the current user. It then fetches game.xml asynchronously. When that
 * arrives, OnDownloadServerInfoCompleted records the server version and the dependency URLs for
 * this CPU, refreshes the texts and enables the action button. A click either launches the game
 * through its protocol URI and exits, or installs. The install uses an .appinstaller file
 * directly, or downloads the package to a temp folder and adds it with the collected dependencies.
 * Download progress fills 0–75 of the bar and deployment fills 75–100.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using Windows.Foundation;
using Windows.Management.Deployment;
using Windows.System;
using Windows.ApplicationModel;
using System.ComponentModel;

namespace GameSetup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Maps the architecture chosen for this machine to the package architectures whose
        /// dependencies are accepted. For example, an x64 machine takes both x64 and x86 entries,
        /// and ARM64 takes ARM64, ARM and x86. Every value that arch can take in
        /// OnDownloadServerInfoCompleted must be a key here, or the lookup throws into that
        /// method's catch.
        /// </summary>
        private static Dictionary<string, string[]> ARCH_DEPENDENCIES = new Dictionary<string, string[]>
        {
            {"ARM", new string[]{"ARM"}},
            {"ARM64", new string[]{"ARM64", "ARM", "x86"}},
            {"x64", new string[]{"x64", "x86"}},
            {"x86", new string[]{"x86"}},
        };
        /// <summary>
        /// Base URLs only: the constructor appends XPROMO_ID, and later code appends "/game.xml" or
        /// "/" plus the file name.
        /// </summary>
        private const string CDN_URL_PROD = "https://cdn.store.example/games/";

        private const string CDN_URL_TEST = "https://cdn.test.store.example/games/";

        /// <summary>
        /// Upper bound on the tracking ID's length; longer suffixes are cut to this length in
        /// InitTrackingID.
        /// </summary>
        private const int TRACKING_ID_LENGTH = 36;

        /// <summary>
        /// Null means no package named Config.PACKAGE_NAME exists for the current user. This
        /// decides between install and update texts, whether a desktop shortcut is made, and which
        /// progress template is used.
        /// </summary>
        private Package m_Installed = null;

        /// <summary>
        /// Begins as the production base. The constructor may switch it to test, then appends
        /// XPROMO_ID exactly once, and every later URL is built from it.
        /// </summary>
        private string CDN_URL = CDN_URL_PROD;

        /// <summary>
        /// Stays empty when the executable name has no underscore; the launch URI then carries an
        /// empty value.
        /// </summary>
        private string TRACKING_ID = "";

        private string m_GameName = "";

        /// <summary>
        /// Format string whose {0} receives the percentage; chosen once in InitInterface.
        /// </summary>
        private string m_TextProgressTemplate = "";

        /// <summary>
        /// Name of the file on the CDN and in the temp folder. Its ".appinstaller" ending selects
        /// the install path in InstallGame.
        /// </summary>
        private string m_FileName = Config.CDN_PROD_FILE_NAME;

        /// <summary>
        /// The "..." placeholder doesn't split into four parts, so IsActualVersion reports false
        /// until game.xml has been parsed.
        /// </summary>
        private string m_ServerVersion = "...";

        /// <summary>
        /// Filled only at the end of a successful parse of game.xml, and passed to AddPackageAsync.
        /// </summary>
        private List<Uri> m_Dependencies = new List<Uri>();

        /// <summary>
        /// Order matters here: URL, tracking ID and installed state are set before the request and
        /// the first text update read them. InitializeComponent must run before InitInterface
        /// because InitInterface looks controls up by name.
        /// </summary>
        public MainWindow()
        {
            bool isTestMode = false;
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // Index 0 is the executable path, so the scan starts at 1; the argument must match
            // exactly, including case.
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                if (commandLineArgs[i] == "G5_TEST")
                {
                    Trace.WriteLine("[G5INSTALLER] Info: Test mode forced");
                    isTestMode = true;
                    break;
                }
            }
            Trace.WriteLine("[G5INSTALLER] Info: ComputerName=" + Environment.MachineName);
            // Machine names with any of these prefixes also force test mode. StartsWith is
            // case-sensitive, so the upper- and lower-case forms are listed separately.
            isTestMode = (isTestMode || Environment.MachineName.StartsWith("G5_TEST") || Environment.MachineName.StartsWith("g5-test") || Environment.MachineName.StartsWith("ELNOLOR-TEST"));
            if (isTestMode)
            {
                m_FileName = Config.CDN_TEST_FILE_NAME;
                CDN_URL = CDN_URL_TEST;
            }
            CDN_URL += Config.XPROMO_ID;
            m_GameName = GetTextForCurrentLanguage(Config.GAME_NAME);
            Trace.WriteLine("[G5INSTALLER] Info: UICulture - '" + CultureInfo.CurrentUICulture.ToString() + "'");
            Trace.WriteLine("[G5INSTALLER] Info: CDN - '" + CDN_URL + "'");
            InitTrackingID();
            InitInstalledGameInfo();
            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += OnDownloadServerInfoCompleted;
            // Asynchronous: the window is built and shown while game.xml is still downloading.
            webClient.DownloadStringAsync(new Uri(CDN_URL + "/game.xml"));
            InitializeComponent();
            InitInterface();
        }

        /// <summary>
        /// Walks from the current UI culture up through its parents, e.g. "de-AT", then "de", then
        /// the invariant culture. The invariant culture's empty name ends the loop, and the lookup
        /// falls back to "en". The dictionary must hold an "en" entry, or the final lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private string GetTextForCurrentLanguage(Dictionary<string, string> _Dictionary)
        {
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            while (!string.IsNullOrEmpty(cultureInfo.ToString()))
            {
                if (_Dictionary.ContainsKey(cultureInfo.ToString()))
                {
                    return _Dictionary[cultureInfo.ToString()];
                }
                if (cultureInfo.Parent == null)
                {
                    break;
                }
                cultureInfo = cultureInfo.Parent;
            }
            return _Dictionary["en"];
        }

        /// <summary>
        /// Takes the text between the last underscore and the last dot of the executable's name.
        /// For example, "Setup_abc123.exe" yields "abc123".
        /// </summary>
        private void InitTrackingID()
        {
            int underscoreIndex = AppDomain.CurrentDomain.FriendlyName.LastIndexOf("_");
            if (underscoreIndex == -1)
            {
                Trace.WriteLine("[G5INSTALLER] Error: No tracking ID. File name - '" + AppDomain.CurrentDomain.FriendlyName + "'");
                return;
            }
            int dotIndex = AppDomain.CurrentDomain.FriendlyName.LastIndexOf(".");
            TRACKING_ID = AppDomain.CurrentDomain.FriendlyName.Substring(underscoreIndex + 1, dotIndex - (underscoreIndex + 1));
            if (TRACKING_ID.Length > TRACKING_ID_LENGTH)
            {
                TRACKING_ID = TRACKING_ID.Remove(TRACKING_ID_LENGTH);
            }
        }

        /// <summary>
        /// An empty user SID makes FindPackagesForUser search the current user's packages. The
        /// first package whose name matches exactly is kept.
        /// </summary>
        private void InitInstalledGameInfo()
        {
            PackageManager packageManager = new PackageManager();
            foreach (Package package in packageManager.FindPackagesForUser(""))
            {
                if (package.Id.Name == Config.PACKAGE_NAME)
                {
                    m_Installed = package;
                    break;
                }
            }
        }

        /// <summary>
        /// If the download failed, reading e.Result throws. A wrong root element, a missing
        /// attribute or a missing Dependencies element also throws. All of these are logged.
        /// m_Dependencies is filled only after the whole loop, so a failure part-way adds no
        /// dependencies. The button is enabled in every case.
        /// </summary>
        private void OnDownloadServerInfoCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the downloaded XML
                // are not fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(e.Result);
                if (xmlDocument.DocumentElement.Name != "Application")
                {
                    throw new Exception();
                }
                // Stored before UpdateSituationalText so the refreshed texts compare against, and
                // show, the server version.
                m_ServerVersion = xmlDocument.DocumentElement.Attributes["Version"].Value;
                UpdateSituationalText();
                bool isARM = false;
                // Read from the machine-level environment; any value containing "ARM", in any
                // case, marks the CPU as ARM.
                string processorArchitecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
                if (!string.IsNullOrEmpty(processorArchitecture))
                {
                    Trace.WriteLine("[G5INSTALLER] Info: PROCESSOR_ARCHITECTURE=" + processorArchitecture);
                    isARM = processorArchitecture.ToUpper().Contains("ARM");
                }
                // Combines OS bitness with the ARM flag: a 64-bit OS on ARM gives "ARM64", a
                // 64-bit OS otherwise gives "x64", and a 32-bit OS gives "ARM" or "x86".
                string arch = Environment.Is64BitOperatingSystem ? (isARM ? "ARM64" : "x64") : (isARM ? "ARM" : "x86");
                Trace.WriteLine("[G5INSTALLER] Info: Selected arch - '" + arch + "'");
                HashSet<string> selectedDependencies = new HashSet<string>(ARCH_DEPENDENCIES[arch]);
                HashSet<string> fileDependencies = new HashSet<string>();
                // Only the first Dependencies element is read, and only its Package children with
                // an accepted Architecture are used.
                foreach (XmlNode xmlNode in xmlDocument.DocumentElement.GetElementsByTagName("Dependencies")[0])
                {
                    if (xmlNode.Name == "Package" && selectedDependencies.Contains(xmlNode.Attributes["Architecture"].Value))
                    {
                        string dependencyUrl = CDN_URL + "/" + xmlNode.Attributes["Uri"].Value;
                        // The set drops repeated URLs, so a dependency listed twice, or under two
                        // accepted architectures with the same Uri, is added and logged once.
                        if (fileDependencies.Add(dependencyUrl))
                        {
                            Trace.WriteLine("[G5INSTALLER] Info: Dependency - '" + dependencyUrl + "'");
                        }
                    }
                }
                foreach (string dependencyUrl in fileDependencies)
                {
                    m_Dependencies.Add(new Uri(dependencyUrl));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[G5INSTALLER] Error: unknown xml structure. " + ex.ToString());
            }
            Button button = (Button)FindName("ACTION_BUTTON");
            button.IsEnabled = true;
        }

        private bool IsActualVersion()
        {
            if (m_Installed == null)
            {
                return false;
            }
            string[] serverVersions = m_ServerVersion.Split('.');
            if (serverVersions.Length != 4 || string.IsNullOrEmpty(serverVersions[0]) || string.IsNullOrEmpty(serverVersions[1]) || string.IsNullOrEmpty(serverVersions[2]) || string.IsNullOrEmpty(serverVersions[3]))
            {
                Trace.WriteLine("[G5INSTALLER] Error: can't parse server version of game.");
                return false;
            }
            PackageVersion serverVersion;
            serverVersion.Major = Convert.ToUInt16(serverVersions[0]);
            serverVersion.Minor = Convert.ToUInt16(serverVersions[1]);
            serverVersion.Build = Convert.ToUInt16(serverVersions[2]);
            serverVersion.Revision = Convert.ToUInt16(serverVersions[3]);
            if (serverVersion.Major > m_Installed.Id.Version.Major)
            {
                return false;
            }
            if (serverVersion.Major < m_Installed.Id.Version.Major)
            {
                return true;
            }
            if (serverVersion.Minor > m_Installed.Id.Version.Minor)
            {
                return false;
            }
            if (serverVersion.Minor < m_Installed.Id.Version.Minor)
            {
                return true;
            }
            if (serverVersion.Build > m_Installed.Id.Version.Build)
            {
                return false;
            }
            if (serverVersion.Build < m_Installed.Id.Version.Build)
            {
                return true;
            }
            // Equal versions count as current, so the game is launched rather than reinstalled.
            return serverVersion.Revision <= m_Installed.Id.Version.Revision;
        }

        /// <summary>
        /// Chooses the texts by state: not installed gives install texts, installed but older gives
        /// update texts, and current gives launch texts. The launch case shows the installed
        /// version instead of the server version.
        /// </summary>
        private void UpdateSituationalText()
        {
            string gameNameKey;
            string buttonKey;
            string versionText = m_ServerVersion;
            if (m_Installed == null)
            {
                gameNameKey = Localization.TEXT_INSTALL_GAME;
                buttonKey = Localization.TEXT_INSTALL;
            }
            else
            {
                if (!IsActualVersion())
                {
                    gameNameKey = Localization.TEXT_UPDATE_GAME;
                    buttonKey = Localization.TEXT_UPDATE;
                }
                else
                {
                    gameNameKey = Localization.TEXT_LAUNCH_GAME;
                    buttonKey = Localization.TEXT_LAUNCH;
                    versionText = string.Format("{0}.{1}.{2}.{3}", m_Installed.Id.Version.Major, m_Installed.Id.Version.Minor,
                        m_Installed.Id.Version.Build, m_Installed.Id.Version.Revision);
                }
            }
            // The localized title is a format string that receives the game name as {0}.
            TryInitTextControl(Localization.GAME_NAME_CONTROL, string.Format(Localization.GetString(gameNameKey), m_GameName));
            TryInitTextControl(Localization.GAME_VERSION_CONTROL, versionText);
            Button button = (Button)FindName("ACTION_BUTTON");
            string buttonText = Localization.GetString(buttonKey);
            // Keeps the button's content from the XAML when no localized text exists.
            button.Content = (string.IsNullOrEmpty(buttonText) ? button.Content : buttonText);
        }

        /// <summary>
        /// Hides the window at once, then opens the protocol URI carrying the tracking ID. Shutdown
        /// waits for the launch to complete, whatever its result. It is posted to the dispatcher
        /// because the Completed handler may run off the UI thread.
        /// </summary>
        private void LaunchGameAndShutdown()
        {
            string requestUri = Config.PGPL_PROTOCOL + ":?g5tid=" + TRACKING_ID;
            Hide();
            Launcher.LaunchUriAsync(new Uri(requestUri)).Completed = new AsyncOperationCompletedHandler<bool>((asyncOperation, asyncStatus) =>
            {
                Application.Current.Dispatcher.InvokeAsync(new Action(delegate
                {
                    Application.Current.Shutdown();
                }));
            });
        }

        /// <summary>
        /// Looks up localized text by the control's own name and falls back to the control's
        /// current text. When _Param is given, that text is used as a format string with _Param as
        /// {0}.
        /// </summary>
        private void TryInitTextControl(string _ControlName, string _Param = "")
        {
            TextBlock textBlock = (TextBlock)FindName(_ControlName);
            string localizedText = Localization.GetString(_ControlName);
            if (string.IsNullOrEmpty(_Param))
            {
                textBlock.Text = (string.IsNullOrEmpty(localizedText) ? textBlock.Text : localizedText);
                return;
            }
            textBlock.Text = string.Format(string.IsNullOrEmpty(localizedText) ? textBlock.Text : localizedText, _Param);
        }

        /// <summary>
        /// Any failure loading the embedded logo leaves the image as the XAML set it.
        /// </summary>
        private void InitInterface()
        {
            try
            {
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = executingAssembly.GetManifestResourceStream("GameSetup." + Config.LOGO_ICON);
                // OnLoad reads the whole stream during EndInit, so the bitmap doesn't depend on
                // the resource stream afterwards.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                Image image = (Image)FindName("IMG_LOGO");
                image.Source = bitmapImage;
            }
            catch
            {
            }
            // Chosen from the installed state at startup, before any install runs.
            m_TextProgressTemplate = Localization.GetString((m_Installed == null) ? Localization.TEXT_INSTALLING : Localization.TEXT_UPDATING);
            // If game.xml hasn't arrived yet, this shows "..." as the version or the installed
            // state's texts; the download callback repeats it.
            UpdateSituationalText();
            TryInitTextControl(Localization.CAPABILITIES_CONTROL, "");
            TryInitTextControl(Localization.CAPABILITIES_LIST_CONTROL, "");
        }

        /// <summary>
        /// Called from download and deployment callbacks on other threads, so the control updates
        /// are posted to the dispatcher. Failures there are ignored.
        /// </summary>
        private void UpdateProgress(uint _Progress)
        {
            Application.Current.Dispatcher.InvokeAsync(new Action(delegate
            {
                try
                {
                    TextBlock textBlock = (TextBlock)FindName("PROGRESS_TEXT");
                    textBlock.Text = string.Format(m_TextProgressTemplate, _Progress.ToString());
                    ProgressBar progressBar = (ProgressBar)FindName("PROGRESS_BAR");
                    progressBar.Value = _Progress;
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// On success, a desktop shortcut is made only for a first install, then the game is
        /// launched and the installer exits. An error shows the deployment's ErrorText; other
        /// statuses do nothing here.
        /// </summary>
        private void OnInstallComplete(IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> operation)
        {
            Application.Current.Dispatcher.InvokeAsync(new Action(delegate
            {
                if (operation.Status == AsyncStatus.Completed)
                {
                    if (m_Installed == null)
                    {
                        CreateShortcut();
                    }
                    LaunchGameAndShutdown();
                }
                else
                {
                    if (operation.Status == AsyncStatus.Error)
                    {
                        ShowError(operation.GetResults().ErrorText);
                    }
                }
            }));
        }

        /// <summary>
        /// Writes an Internet shortcut file to the desktop that opens the game's protocol URI. A
        /// file of the same name is overwritten, and failures are only logged.
        /// </summary>
        private void CreateShortcut()
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string path = folderPath + "\\" + GetTextForCurrentLanguage(Config.DESKTOP_SHORTCUT_NAME) + ".url";
                using (StreamWriter streamWriter = new StreamWriter(path))
                {
                    streamWriter.WriteLine("[InternetShortcut]");
                    streamWriter.WriteLine("URL=" + Config.PGPL_PROTOCOL + ":?");
                }
            }
            catch
            {
                Trace.WriteLine("[G5INSTALLER] Error: can't create shortcut - '" + GetTextForCurrentLanguage(Config.DESKTOP_SHORTCUT_NAME) + "'");
            }
        }

        private void ShowError(string _ErrorText)
        {
            Trace.WriteLine("[G5INSTALLER] Error: " + _ErrorText);
            TextBox textBox = (TextBox)FindName("ERROR_TEXT");
            textBox.Visibility = Visibility.Visible;
            textBox.Text = _ErrorText;
        }

        private string GetGameUrl()
        {
            return CDN_URL + "/" + m_FileName;
        }

        /// <summary>
        /// Example layout: the temp folder, then G5Installer, then XPROMO_ID, then m_FileName.
        /// StartAppxDownload creates the same folders.
        /// </summary>
        private string GetAppxLocalPath()
        {
            return Path.GetTempPath() + "G5Installer\\" + Config.XPROMO_ID + "\\" + m_FileName;
        }

        /// <summary>
        /// A file name ending in ".appinstaller" is handed to the package manager as a URL; any
        /// other name is downloaded first.
        /// </summary>
        private void InstallGame()
        {
            if (!m_FileName.EndsWith(".appinstaller"))
            {
                StartAppxDownload();
                return;
            }
            try
            {
                PackageManager packageManager = new PackageManager();
                IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> operation = packageManager.AddPackageByAppInstallerFileAsync(new Uri(GetGameUrl()), AddPackageByAppInstallerOptions.ForceTargetAppShutdown, packageManager.GetDefaultPackageVolume());
                operation.Progress = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, DeploymentProgress progress)
                {
                    // Deployment percentage maps straight onto the bar here, since there is no
                    // separate download phase.
                    UpdateProgress(progress.percentage);
                };
                operation.Completed = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, AsyncStatus asyncStatus)
                {
                    OnInstallComplete(operation);
                };
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ensures the temp folders exist and removes a stale file from an earlier run before
        /// downloading. Folder or file errors are ignored, and the download is then attempted
        /// anyway.
        /// </summary>
        private void StartAppxDownload()
        {
            string gameUrl = GetGameUrl();
            string appxLocalPath = GetAppxLocalPath();
            string installerFolder = Path.GetTempPath() + "G5Installer";
            string xpromoFolder = installerFolder + "\\" + Config.XPROMO_ID;
            try
            {
                if (!Directory.Exists(installerFolder))
                {
                    Directory.CreateDirectory(installerFolder);
                }
                if (!Directory.Exists(xpromoFolder))
                {
                    Directory.CreateDirectory(xpromoFolder);
                }
                if (File.Exists(appxLocalPath))
                {
                    File.Delete(appxLocalPath);
                }
            }
            catch
            {
            }
            Thread thread = new Thread(delegate ()
            {
                WebClient webClient = new WebClient();
                webClient.DownloadProgressChanged += OnAppxDownloadChanged;
                webClient.DownloadFileCompleted += OnAppxDownloadCompleted;
                webClient.DownloadFileAsync(new Uri(gameUrl), appxLocalPath);
            });
            thread.Start();
        }

        private void OnAppxDownloadChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Scales the download to the first 75 points of the bar, e.g. 40% downloaded shows 30.
            uint progress = Convert.ToUInt32(e.ProgressPercentage * 0.75);
            UpdateProgress(progress);
        }

        /// <summary>
        /// Runs off the UI thread, so error display is posted to the dispatcher. On success the
        /// downloaded file is added together with the dependency URLs from game.xml.
        /// </summary>
        private void OnAppxDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Application.Current.Dispatcher.InvokeAsync(new Action(delegate
                {
                    ShowError(Localization.GetString(Localization.TEXT_INTERNET_ERROR));
                }));
                return;
            }
            Trace.WriteLine("[G5INSTALLER] Info: download completed");
            PackageManager packageManager = new PackageManager();
            string appxLocalPath = GetAppxLocalPath();
            IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> operation = packageManager.AddPackageAsync(new Uri(appxLocalPath), m_Dependencies, DeploymentOptions.ForceApplicationShutdown);
            operation.Progress = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, DeploymentProgress progress)
            {
                // Deployment fills the last 25 points, e.g. 60% deployed shows 75 + 15 = 90.
                UpdateProgress(75u + Convert.ToUInt32(progress.percentage * 0.25));
            };
            operation.Completed = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, AsyncStatus asyncStatus)
            {
                OnInstallComplete(operation);
                // The temp package is deleted after the completion handler has been posted.
                File.Delete(appxLocalPath);
            };
            string errorText = null;
            // Checks the status right after starting, so an operation that has already failed or
            // been canceled is reported here as well as through Completed.
            if (operation.Status == AsyncStatus.Error)
            {
                errorText = operation.GetResults().ErrorText;
            }
            else
            {
                if (operation.Status == AsyncStatus.Canceled)
                {
                    errorText = "Installation was canceled by the OS";
                }
            }
            if (errorText != null)
            {
                Application.Current.Dispatcher.InvokeAsync(new Action(delegate
                {
                    ShowError(errorText);
                }));
            }
        }

        /// <summary>
        /// A current install launches immediately. Otherwise the progress controls are shown and
        /// the button is disabled so a second click can't start another install while this one
        /// runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (IsActualVersion())
            {
                LaunchGameAndShutdown();
                return;
            }
            TextBlock textBlock = (TextBlock)FindName("PROGRESS_TEXT");
            textBlock.Visibility = Visibility.Visible;
            ProgressBar progressBar = (ProgressBar)FindName("PROGRESS_BAR");
            progressBar.Visibility = Visibility.Visible;
            Button button = (Button)FindName("ACTION_BUTTON");
            button.IsEnabled = false;
            UpdateProgress(0u);
            InstallGame();
        }
    }
}
