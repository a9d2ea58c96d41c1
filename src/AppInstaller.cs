/*
 * Checks and installs one MSIX/Appx package from a CDN. The constructor starts an async download
 * of the server XML and looks for an installed package with the given name; the XML handler stores
 * the server version and the dependency URIs for this machine's architecture, then raises
 * OnServerInfoGained. IsActualVersionWasInstalled compares the two versions and only answers true
 * once that handler has run. Install either deploys through an .appinstaller file or downloads the
 * package to the temp folder and adds it with the collected dependencies, reporting one 0–100
 * progress scale and a completion message that is null on success.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using Windows.Foundation;
using Windows.Storage;
using Windows.Management.Deployment;
using Windows.ApplicationModel;

namespace GameSetup
{
	public enum EInstallType
	{
		GAME_ONLY = 0,
		GAME_NORMAL_LAUNCHER_NORMAL = 1,
		GAME_NORMAL_LAUNCHER_SILENT = 2,
	};

	// =============================================================================================
	public delegate void OnServerInfoGained(bool _IsSuccess);
	/// <summary>
	/// Receives a percentage for the whole install; on the download path it is 0–75 while
	/// downloading and 75–100 while deploying.
	/// </summary>
	public delegate void OnInstallProgress(uint _Progress);
	/// <summary>
	/// Receives null on success, otherwise an error or cancel message.
	/// </summary>
	public delegate void OnInstallCompleted(string _Error);

	// =============================================================================================
	class AppInstaller
	{
		private string m_CDNRoot;
		private string m_AppFileName;
		private string m_PackageName;
		/// <summary>
		/// Stays null when no package for the current user has the name in m_PackageName.
		/// </summary>
		private Package m_Installed;
		private string m_XPromoId;

		private string m_XMLFileName;
		/// <summary>
		/// Holds this placeholder until the XML is read; split on '.', it gives four empty parts,
		/// so the version check rejects it as unparsable.
		/// </summary>
		private string m_ServerVersion = "...";
		/// <summary>
		/// Set after the XML attempt whether or not it succeeded, so it means "answer arrived", not
		/// "answer valid".
		/// </summary>
		private bool m_ServerInfoGained;
		private OnServerInfoGained m_OnServerInfoGained;

		private OnInstallProgress m_OnInstallProgress;
		private OnInstallCompleted m_OnInstallCompleted;
		/// <summary>
		/// Filled once by the server info handler and passed to AddPackageAsync on the download
		/// path.
		/// </summary>
		private List<Uri> m_Dependencies = new List<Uri>();

		// =========================================================================================
		private static Dictionary<string, string[]> ARCH_DEPENDENCIES = new Dictionary<string, string[]>
		{
			{"ARM", 	new string[] { "ARM" } },
			{"ARM64", 	new string[] { "ARM64", "ARM", "x86" }},
			{"x64", 	new string[] { "x64", "x86" }},
			{"x86", 	new string[] { "x86" }}
		};

		// -----------------------------------------------------------------------------------------
		public AppInstaller(string _CDNRoot, string _AppFileName, string _XPromoId, string _PackageName, string _XMLFileName, OnServerInfoGained _OnServerInfoGained)
		{
			m_CDNRoot = _CDNRoot;
			m_AppFileName = _AppFileName;
			m_XPromoId = _XPromoId;
			m_PackageName = _PackageName;
			// With no name given, the server info is read from game.xml under the CDN root.
			m_XMLFileName = _XMLFileName == null ? "game.xml" : _XMLFileName;
			m_OnServerInfoGained = _OnServerInfoGained;

			Trace.WriteLine("[G5INSTALLER] Info: CDN - " + m_CDNRoot);

			string xmlUrl = m_CDNRoot + "/" + m_XMLFileName;
			WebClient client = new WebClient();
			client.DownloadStringCompleted += OnDownloadServerInfoCompleted;
			// Returns at once; the constructor doesn't wait, and the result arrives in
			// OnDownloadServerInfoCompleted.
			client.DownloadStringAsync(new Uri(xmlUrl));

			Trace.WriteLine("[G5INSTALLER] Info: download server info from '" + xmlUrl + "'");

			PackageManager packageManager = new PackageManager();
			// The first package whose Name matches exactly is kept; the loop stops there.
			foreach (Package package in packageManager.FindPackagesForUser(""))
			{
				if (package.Id.Name == m_PackageName)
				{
					m_Installed = package;
					break;
				}
			}

			if (m_Installed != null)
			{
				Trace.WriteLine("[G5INSTALLER] Info: " + m_PackageName + " is installed, version - " + GetInstalledVersion());
			}
			else
			{
				Trace.WriteLine("[G5INSTALLER] Info: " + m_PackageName + " is not installed");
			}
		}

		// -----------------------------------------------------------------------------------------
		public string GetServerVersion()
		{
			return m_ServerVersion;
		}

		// -----------------------------------------------------------------------------------------
		public string GetInstalledVersion()
		{
			if (m_Installed == null)
			{
				return null;
			}

			return m_Installed.Id.Version.Major + "." + m_Installed.Id.Version.Minor + "." + m_Installed.Id.Version.Build + "." + m_Installed.Id.Version.Revision;
		}

		// -----------------------------------------------------------------------------------------
		public bool IsAppWasInstalled()
		{
			return m_Installed != null;
		}

		// -----------------------------------------------------------------------------------------
		public bool IsActualVersionWasInstalled()
		{
			if (m_Installed == null)
			{
				return false;
			}

			// Before the XML handler has run, the server version is unknown, so the answer is
			// false rather than a guess.
			if (!m_ServerInfoGained)
			{
				Trace.WriteLine("[G5INSTALLER] Info: server info is not gained yet for " + m_PackageName);
				return false;
			}

			string[] serverVersions = m_ServerVersion.Split('.');
			// A version needs exactly four non-empty parts; "1.2.3" or "1..3.4" is rejected here.
			if (serverVersions.Length != 4 || String.IsNullOrEmpty(serverVersions[0]) || String.IsNullOrEmpty(serverVersions[1]) || String.IsNullOrEmpty(serverVersions[2]) || String.IsNullOrEmpty(serverVersions[3]))
			{
				Trace.WriteLine("[G5INSTALLER] Error: can't parse server version of " + m_PackageName);
				return false;
			}

			// Non-numeric parts or values above 65535 make Convert.ToUInt16 throw out of this
			// method.
			PackageVersion serverVersion = new PackageVersion()
			{
				Major = System.Convert.ToUInt16(serverVersions[0]),
				Minor = System.Convert.ToUInt16(serverVersions[1]),
				Build = System.Convert.ToUInt16(serverVersions[2]),
				Revision = System.Convert.ToUInt16(serverVersions[3])
			};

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

			// With the first three parts equal, an installed Revision equal to or above the
			// server's counts as current.
			return serverVersion.Revision <= m_Installed.Id.Version.Revision;
		}

		// -----------------------------------------------------------------------------------------
		public void Install(OnInstallProgress _OnInstallProgress, OnInstallCompleted _OnInstallCompleted)
		{
			m_OnInstallProgress = _OnInstallProgress;
			m_OnInstallCompleted = _OnInstallCompleted;

			// Any file name without the .appinstaller suffix is treated as a package file to
			// download and add directly.
			if (!m_AppFileName.EndsWith(".appinstaller"))
			{
				StartAppxDownload();
				return;
			}

			try
			{
				PackageManager packageManager = new PackageManager();
				// ForceTargetAppShutdown lets the deployment close the app if it is running.
				var operation = packageManager.AddPackageByAppInstallerFileAsync(new Uri(m_CDNRoot + "/" + m_AppFileName), AddPackageByAppInstallerOptions.ForceTargetAppShutdown, packageManager.GetDefaultPackageVolume());
				operation.Progress = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, DeploymentProgress progress)
				{
					if (m_OnInstallProgress != null)
					{
						m_OnInstallProgress(progress.percentage);
					}
				};

				operation.Completed = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, AsyncStatus asyncStatus)
				{
					if (m_OnInstallCompleted != null)
					{
						// A failed deployment passes its ErrorText to the callback, a canceled one a
						// message of its own; only success passes null.
						m_OnInstallCompleted(operation.Status == AsyncStatus.Error ? operation.GetResults().ErrorText : operation.Status == AsyncStatus.Canceled ? "Installation was canceled by the OS" : null);
					}
				};
			}
			catch (Exception exception)
			{
				if (m_OnInstallCompleted != null)
				{
					// Exceptions thrown while starting the deployment reach the caller through the
					// same completion callback as deployment errors.
					m_OnInstallCompleted(exception.Message);
				}
			}
		}

		// -----------------------------------------------------------------------------------------
		private void StartAppxDownload()
		{
			String gameUrl = m_CDNRoot + "/" + m_AppFileName;

			// "%TEMP%"
			String tempFolder = System.IO.Path.GetTempPath();
			String installerFolder = tempFolder + @"G5Installer";
			String xpromoFolder =  installerFolder + @"\" + m_XPromoId;

			String appxLocalPath = xpromoFolder + @"\" + m_AppFileName;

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
					// Removes a leftover file of the same name before downloading again; failures
					// to create folders or delete are ignored here and surface later as a download
					// error.
					File.Delete(appxLocalPath);
				}
			}
			catch
			{
			}

			Trace.WriteLine("[G5INSTALLER] Info: download appx from '" + gameUrl + "'");

			// DownloadFileAsync itself returns at once; the progress and completion events come
			// back through the two handlers below.
			Thread thread = new Thread(() => 
			{
				WebClient client = new WebClient();
				client.DownloadProgressChanged += OnAppxDownloadChanged;
				client.DownloadFileCompleted += OnAppxDownloadCompleted;
				client.DownloadFileAsync(new Uri(gameUrl), appxLocalPath);
			});
			thread.Start();
		}

		// -----------------------------------------------------------------------------------------
		private void OnAppxDownloadChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			if (m_OnInstallProgress != null)
			{
				// Maps the download onto the first three quarters of the scale: 40% downloaded
				// reports 30.
				m_OnInstallProgress(System.Convert.ToUInt32(e.ProgressPercentage * 0.75));
			}
		}

		// -----------------------------------------------------------------------------------------
		private void OnAppxDownloadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Trace.WriteLine("[G5INSTALLER] Error: download failed - " + e.Error.Message);

				if (m_OnInstallCompleted != null)
				{
					m_OnInstallCompleted(e.Error.Message);
				}

				return;
			}

			Trace.WriteLine("[G5INSTALLER] Info: download completed");

			String tempFolder = System.IO.Path.GetTempPath();
			String installerFolder = tempFolder + @"G5Installer";
			String xpromoFolder =  installerFolder + @"\" + m_XPromoId;

			String appxLocalPath = xpromoFolder + @"\" + m_AppFileName;

			PackageManager packageManager = new PackageManager();
			Trace.WriteLine("[G5INSTALLER] Info: install appx from '" + appxLocalPath + "'");
			// The dependency URIs come from the server XML, so calling Install before
			// OnServerInfoGained fires deploys without them.
			var operation = packageManager.AddPackageAsync(
															new Uri(appxLocalPath),
															m_Dependencies,
															DeploymentOptions.ForceApplicationShutdown
															);
			operation.Progress = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, DeploymentProgress progress)
			{
				if (m_OnInstallProgress != null)
				{
					// Maps deployment onto the last quarter: 60% deployed reports 75 + 15 = 90.
					m_OnInstallProgress(75 + System.Convert.ToUInt32(progress.percentage * 0.25));
				}
			};

			operation.Completed = delegate (IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> asyncOperation, AsyncStatus asyncStatus)
			{
				// The downloaded file is deleted before the callback, whatever the outcome.
				File.Delete(appxLocalPath);
				if (m_OnInstallCompleted != null)
				{
					// Same result mapping as the .appinstaller branch, so both paths report alike.
					m_OnInstallCompleted(operation.Status == AsyncStatus.Error ? operation.GetResults().ErrorText : operation.Status == AsyncStatus.Canceled ? "Installation was canceled by the OS" : null);
				}
			};

			// This checks the status synchronously, right after the call returns, and only logs an
			// operation that has already failed or been canceled: the Completed handler, which runs
			// at once when set on an ended operation, reports it to m_OnInstallCompleted.
			string errorText = null;
			if (operation.Status == AsyncStatus.Error)
			{
				errorText = operation.GetResults().ErrorText;
			}
			else if (operation.Status == AsyncStatus.Canceled)
			{
				errorText = "Installation was canceled by the OS";
			}

			if (errorText != null)
			{
				Trace.WriteLine("[G5INSTALLER] Error: install failed - " + errorText);
			}
		}

		// -----------------------------------------------------------------------------------------
		private void OnDownloadServerInfoCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			bool isSuccess = true;

			try
			{
				XmlDocument document = new XmlDocument();
				// Reading e.Result rethrows a download error, which the catch below turns into a
				// failed result.
				document.LoadXml(e.Result);

				if (document.DocumentElement.Name != "Application")
				{
					// A root element other than Application is treated as a bad file and sent to
					// the catch.
					throw new Exception();
				}

				// A missing Version attribute throws and lands in the catch, with the server
				// version left unchanged.
				m_ServerVersion = document.DocumentElement.Attributes["Version"].Value;

				bool isARM = false;
				// Read from the machine environment; any value containing ARM, in any case, marks
				// the machine as ARM.
				String envArchitecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
				if (!String.IsNullOrEmpty(envArchitecture))
				{
					Trace.WriteLine("[G5INSTALLER] Info: PROCESSOR_ARCHITECTURE=" + envArchitecture);
					isARM = envArchitecture.ToUpper().Contains("ARM");
				}

				// Bitness and ARM pick one of four keys. Example: a 64-bit OS reporting ARM64
				// selects ARM64, which accepts ARM64, ARM and x86 packages; a 64-bit non-ARM OS
				// accepts x64 and x86.
				String selectedArch = Environment.Is64BitOperatingSystem ? (isARM ? "ARM64" : "x64") : (isARM ? "ARM" : "x86");
				Trace.WriteLine("[G5INSTALLER] Info: Selected arch - '" + selectedArch + "'");

				var selectedDependencies = new HashSet<String>(ARCH_DEPENDENCIES[selectedArch]);
				var fileDependencies = new HashSet<String>();

				var dependenciesRoot = document.DocumentElement.GetElementsByTagName("Dependencies");
				if (dependenciesRoot.Count > 0)
				{
					// Only the first Dependencies element is read, and only its Package children
					// count.
					foreach (XmlNode dependencyNode in dependenciesRoot[0])
					{
						if (dependencyNode.Name != "Package")
						{
							continue;
						}

						// A Package without an Architecture or Uri attribute throws, which fails
						// the whole load.
						if (!selectedDependencies.Contains(dependencyNode.Attributes["Architecture"].Value))
						{
							continue;
						}

						String fullName = m_CDNRoot + "/" + dependencyNode.Attributes["Uri"].Value;
						// The set keeps each full URL once, so a package listed twice is logged
						// and added once.
						if (fileDependencies.Add(fullName))
						{
							Trace.WriteLine("[G5INSTALLER] Info: Dependency - '" + fullName + "'");
						}
					}
				}

				// URIs are copied only after the whole list parsed, so a failure partway leaves
				// m_Dependencies empty.
				foreach (var dependency in fileDependencies)
				{
					m_Dependencies.Add(new Uri(dependency));
				}
			}
			catch (Exception exception)
			{
				isSuccess = false;
				Trace.WriteLine("[G5INSTALLER] Error: " + m_CDNRoot + "/" + m_XMLFileName + " - " + exception.Message);
			}

			// Set before the callback so IsActualVersionWasInstalled already works inside the
			// handler.
			m_ServerInfoGained = true;

			if (m_OnServerInfoGained != null)
			{
				m_OnServerInfoGained(isSuccess);
			}
		}
	};
}
