/*
 * Downloads and validates an XML update manifest, picks versions from it, and downloads and starts
 * an installer. The constructor fetches the manifest at once, and getLatestVersion and
 * updateToVersion then query that in-memory document by product name, file name and branch.
 * Progress and cancellation go through the two callbacks supplied by the caller, and both must be
 * ready before construction.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Windows.Forms;

namespace RemoteUpdate
{
	public class RemoteUpdate
	{
		public enum Branch { stable }
		
		public const string LATEST_VERSION = "Latest";		
		/// <summary>
		/// Only a manifest whose version attribute equals this exactly is accepted; older and newer
		/// versions are both rejected.
		/// </summary>
		public static readonly Version MANIFEST_VERSION = new Version("1.1");
		public delegate bool IsCancellingCallback();		
		public delegate void StatusCallback(string currentStatus);		
		public event IsCancellingCallback isCancellingCallback;		
		public event StatusCallback statusCallback;
		private string productName;
		private string fileName;
		private string targetDirectory;
		private Version currentVersion;
		private Uri manifestUrl;		
		private XmlDocument manifestXml;

		public RemoteUpdate(
			StatusCallback statusCallback,
			IsCancellingCallback isCancellingCallback,
			string productName,
			string fileName,
			Version currentVersion,
			Uri manifestUrl,
			string targetDirectory
		)
		{
			this.statusCallback = statusCallback;
			this.isCancellingCallback = isCancellingCallback;
			this.productName = productName;
			this.fileName = fileName;
			this.currentVersion = currentVersion;
			this.manifestUrl = manifestUrl;
			this.targetDirectory = targetDirectory;
			// Runs during construction, so a fetch, XML or version error makes the constructor
			// throw.
			readHttpConfiguration(manifestUrl);
		}
		
		private XmlElement readHttpConfiguration(Uri manifestUrl)		
		{
			statusCallback("Reading available versions...");
			// Fetches the manifest over HTTP with a 20-second timeout.
			string manifestXmlText = Shared.Net.Http.httpGet(manifestUrl.ToString(), null, null, new TimeSpan(0, 0, 20), 3);
			statusCallback("Parsing...");
			manifestXml = new XmlDocument();
			manifestXml.LoadXml(manifestXmlText);			
			Version version = new Version(manifestXml.DocumentElement.Attributes["version"].Value);
					
			if (version < MANIFEST_VERSION) 
			{
				throw new Exception("Product Manifest version (" + version + ") obsolete, the current utility can understand (" + MANIFEST_VERSION + "), please manually update");
			}
			else if (version > MANIFEST_VERSION) 
			{
				throw new Exception("Product Manifest version (" + version + ") higher than the current utility can understand (" + MANIFEST_VERSION + "), please manually update");
			}
			statusCallback("Ready");
			return manifestXml.DocumentElement;
		}

		/// <summary>
		/// Scans every matching file entry and keeps the highest version released on or before
		/// maintenanceEndDate. For example, if 1.2 was released before the end date and 1.3 after
		/// it, the result is 1.2. With no qualifying entry the result stays 0.0.0. Any parse
		/// failure is rethrown as a generic manifest error.
		/// </summary>
		public Version getLatestVersion(string branch, DateTime maintenanceEndDate)
		{
			Version latestVersion = new Version("0.0.0");

			try 
			{
				foreach (XmlElement m in manifestXml.SelectNodes(string.Format("manifest/product[@name='{0}']/file[@name='{1}'][@branch='{2}']", productName, fileName, branch)))
				{				
					Version availableVersion = new Version(m.Attributes["version"].Value);
					DateTime availableReleaseDate = DateTime.Parse(m.Attributes["releaseDate"].Value, new System.Globalization.CultureInfo("en-US").DateTimeFormat);

					if (availableVersion >= latestVersion && availableReleaseDate <= maintenanceEndDate)
					{
						latestVersion = availableVersion;
					}			
				}
			}
			catch (Exception ) 
			{						
				throw new Exception("Unable to parse product manifest");
			}
			return latestVersion;
		}

		public void updateToVersion(string branch, Version targetVersion)
		{						
			// Matches the version attribute by exact string, so "1.2" and "1.2.0" are different
			// entries.
			XmlNode manifestElement = manifestXml.SelectSingleNode(string.Format("manifest/product[@name='{0}']/file[@name='{1}'][@branch='{2}'][@version='{3}']", productName, fileName, branch, targetVersion.ToString()));
			
			string newVersionSource = manifestElement.Attributes["url"].Value;
			string newVersionDownloadUrl;
			// An absolute http(s) url is downloaded as given and saved under its last path
			// segment. Otherwise the url is resolved against the manifest's folder, so a manifest
			// at .../dir/manifest.xml with url setup.exe downloads .../dir/setup.exe.
			if (newVersionSource.ToLower().StartsWith("http://") || newVersionSource.ToLower().StartsWith("https://"))
			{
				newVersionDownloadUrl = newVersionSource;
				newVersionSource = Path.GetFileName(new Uri(newVersionSource).LocalPath);
			}
			else {
				newVersionDownloadUrl = manifestUrl.ToString().Substring(0, manifestUrl.ToString().LastIndexOf("/")) + "/" + newVersionSource;
			}
			string newVersionLocalFile = targetDirectory + "/" + newVersionSource;			
			// Rejects a name such as "..\x.exe" that would resolve outside targetDirectory.
			if (!isInsideDirectory(targetDirectory, newVersionLocalFile))
			{
				throw new Exception("Product manifest contains an invalid file location: " + newVersionSource);
			}
		
			downloadFile(newVersionDownloadUrl, newVersionLocalFile);
			// A cancelled download leaves a partial file, so it is deleted and nothing is run.
			if (isCancellingCallback())
			{
				File.Delete(newVersionLocalFile);
				return;
			}
			
			statusCallback("Applying patch...");
			applyPatch(newVersionLocalFile, PatchAction.Run);				
		}

		private static bool isInsideDirectory(string baseDirectory, string path)
		{
			// The trailing separator stops a sibling folder like "TEMP2" from matching the prefix
			// "TEMP".
			string basePath = Path.GetFullPath(baseDirectory + "/");
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private void downloadFile(string url, string targetFile)
		{
			string format = "Downloaded {0} KB of {1} KB";
			int currentPos = 0;

			statusCallback("Contacting web site...");

			WebRequest webrequest = WebRequest.Create(url);
			using WebResponse webresponse = webrequest.GetResponse();
			
			Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

			using (FileStream fileWriter = new FileStream(targetFile, FileMode.Create))
			{
				BinaryWriter binaryWriter = new BinaryWriter(fileWriter);
		
				using (Stream responseStream = webresponse.GetResponseStream())
				{
					int bytesRead;
					byte[] buffer = new byte[4096];
					// Cancellation is checked before each 4 KB read, so the loop stops at the next
					// chunk boundary.
					while (!isCancellingCallback() && (bytesRead = responseStream.Read(buffer, 0, 4096)) > 0)
					{
						binaryWriter.Write(buffer, 0, bytesRead);
						currentPos += bytesRead;
						// Sizes use integer division, so a 3,000-byte total shows as 2 KB. An
						// unknown length (-1) shows as 0 KB.
						statusCallback(string.Format(format, currentPos / 1024, webresponse.ContentLength / 1024));
					}
					fileWriter.Flush();
				}
			}
		}

		private enum PatchAction { Run, Unzip }

		/// <summary>
		/// Only Run has an effect: it starts the downloaded file through the shell. Unzip does
		/// nothing.
		/// </summary>
		private void applyPatch(string targetFile, PatchAction action)
		{
			if (action == PatchAction.Run)
			{
				System.Diagnostics.Process.Start(targetFile);
			}
		}

	}
}
