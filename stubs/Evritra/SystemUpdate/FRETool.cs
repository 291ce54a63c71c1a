// Stand-in for the vendor's system update host service: downloads an app's installer from a local catalogue folder and runs it.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.SystemOptimization.SystemUpdate;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.SystemUpdatePlugin;
using Evritra.Modern.Utilities.Services.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evritra.WelcomeApp.Shared.Services
{
    /// <summary>
    /// The catalogue entry of an app is the folder &lt;CatalogFolder&gt;/&lt;appId&gt;/ holding one
    /// installer file. Download copies it to &lt;DownloadFolder&gt;/&lt;appId&gt;/; install runs that copy
    /// (a token from CreateJsonWithToken is handed to it in the INSTALLER_TOKEN environment variable).
    /// </summary>
    public class FRETool
    {
        private const string TokenVariable = "INSTALLER_TOKEN";
        private const int ChunkSize = 64 * 1024;
        private static readonly FRETool instance = new FRETool();

        public static FRETool GetInstance()
        {
            return instance;
        }

        public string CreateJsonWithToken(string token)
        {
            return new JObject { ["Token"] = token ?? string.Empty }.ToString(Formatting.None);
        }

        public Task<DownloadAndInstallAppComponentResponse> DownloadApplication(Guid taskId, string appId, string json, Func<BrokerResponseTask, bool> progress, CancellationToken ct)
        {
            return RunAsync(taskId, appId, json, progress, ct, true, false);
        }

        public Task<DownloadAndInstallAppComponentResponse> InstallApplication(Guid taskId, string appId, string json, Func<BrokerResponseTask, bool> progress, CancellationToken ct)
        {
            return RunAsync(taskId, appId, json, progress, ct, false, true);
        }

        public Task<DownloadAndInstallAppComponentResponse> DownloadAndInstallApplication(Guid taskId, string appId, string json, Func<BrokerResponseTask, bool> progress, CancellationToken ct)
        {
            return RunAsync(taskId, appId, json, progress, ct, true, true);
        }

        private async Task<DownloadAndInstallAppComponentResponse> RunAsync(Guid taskId, string appId, string json, Func<BrokerResponseTask, bool> progress, CancellationToken ct, bool download, bool install)
        {
            var response = new DownloadAndInstallAppComponentResponse { AppID = appId };
            using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // Registered before the first await, so CancelTask reaches the task at once.
                if (!TaskManager.GetInstance().TryStart(taskId, appId, cancellation))
                {
                    Logger.Log(Logger.LogSeverity.Warning, "FRETool: a task for app {0} is already running", appId);
                    response.ResultStatus = DoDownloadAndInstallResultStatus.Inprogress;
                    return response;
                }
                try
                {
                    response.ResultStatus = await Task.Run(() => Run(response, json, progress, cancellation.Token, download, install)).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Logger.Log(ex, "FRETool: app {0} failed", appId);
                    response.ResultStatus = download ? DoDownloadAndInstallResultStatus.DownloadFailed : DoDownloadAndInstallResultStatus.InstallFailed;
                }
                finally
                {
                    TaskManager.GetInstance().Finish(taskId);
                }
            }
            Logger.Log(Logger.LogSeverity.Info, "FRETool: app {0} ended with {1}, exit code {2}", appId, response.ResultStatus, response.ExitCode);
            return response;
        }

        private DoDownloadAndInstallResultStatus Run(DownloadAndInstallAppComponentResponse response, string json, Func<BrokerResponseTask, bool> progress, CancellationToken ct, bool download, bool install)
        {
            string appId = response.AppID;
            string token = null;
            if (string.IsNullOrWhiteSpace(appId) || appId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || appId.Trim('.').Length == 0)
            {
                return DoDownloadAndInstallResultStatus.GetInstallerInfoInputErr;
            }
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    token = (string)JObject.Parse(json)["Token"];
                }
                catch (Exception ex) when (ex is JsonException || ex is InvalidCastException || ex is ArgumentException)
                {
                    Logger.Log(Logger.LogSeverity.Error, "FRETool: bad task json for app {0}", appId);
                    return DoDownloadAndInstallResultStatus.GetInstallerInfoInputErr;
                }
            }

            string catalogSetting = GetSetting("CatalogFolder");
            if (catalogSetting.Length == 0)
            {
                Logger.Log(Logger.LogSeverity.Error, "FRETool: the setting CatalogFolder is not set");
                return DoDownloadAndInstallResultStatus.GetInstallerInfoFailed;
            }
            string entry = Path.Combine(ConfigurationAgent.ResolvePath(catalogSetting), appId);
            if (!Directory.Exists(entry))
            {
                Logger.Log(Logger.LogSeverity.Error, "FRETool: no catalogue entry {0}", entry);
                return DoDownloadAndInstallResultStatus.GetInstallerInfoFailed;
            }
            string[] installers = Directory.GetFiles(entry);
            if (installers.Length == 0)
            {
                return DoDownloadAndInstallResultStatus.InstallerInfoEmpty;
            }
            if (installers.Length > 1)
            {
                Logger.Log(Logger.LogSeverity.Error, "FRETool: catalogue entry {0} holds more than one file", entry);
                return DoDownloadAndInstallResultStatus.GetInstallerInfoFailed;
            }

            string downloadSetting = GetSetting("DownloadFolder");
            string downloadFolder = downloadSetting.Length == 0
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroNia", "Downloads")
                : ConfigurationAgent.ResolvePath(downloadSetting);
            string downloaded = Path.Combine(downloadFolder, appId, Path.GetFileName(installers[0]));

            Report(progress, response, ProgressStatus.StartToDoTask, 0);
            if (download)
            {
                var status = Download(installers[0], downloaded, progress, response, ct);
                if (status != DoDownloadAndInstallResultStatus.DownloadSuccessed)
                {
                    return status;
                }
            }
            if (install)
            {
                var status = Install(downloaded, token, progress, response, ct);
                if (status != DoDownloadAndInstallResultStatus.InstallSuccessed)
                {
                    return status;
                }
            }
            Report(progress, response, ProgressStatus.Completed, 1);
            if (!install)
            {
                return DoDownloadAndInstallResultStatus.DownloadSuccessed;
            }
            if (!download)
            {
                // The caller judges the exit code.
                return DoDownloadAndInstallResultStatus.InstallSuccessed;
            }
            return response.ExitCode == 0 ? DoDownloadAndInstallResultStatus.Success : DoDownloadAndInstallResultStatus.InstallFailed;
        }

        private DoDownloadAndInstallResultStatus Download(string installer, string target, Func<BrokerResponseTask, bool> progress, DownloadAndInstallAppComponentResponse response, CancellationToken ct)
        {
            string part = target + ".part";
            try
            {
                if (ct.IsCancellationRequested)
                {
                    return DoDownloadAndInstallResultStatus.DownloadCanceled;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                Report(progress, response, ProgressStatus.StartDownload, 0);
                using (var source = new FileStream(installer, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var copy = new FileStream(part, FileMode.Create, FileAccess.Write))
                {
                    long total = source.Length;
                    long done = 0;
                    byte[] buffer = new byte[ChunkSize];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }
                        copy.Write(buffer, 0, read);
                        done += read;
                        Report(progress, response, ProgressStatus.Downloading, (double)done / total);
                    }
                    if (total == 0)
                    {
                        Report(progress, response, ProgressStatus.Downloading, 1);
                    }
                }
                if (ct.IsCancellationRequested)
                {
                    File.Delete(part);
                    return DoDownloadAndInstallResultStatus.DownloadCanceled;
                }
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Move(part, target);
                return DoDownloadAndInstallResultStatus.DownloadSuccessed;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Log(ex, "FRETool: download of {0} failed", installer);
                try
                {
                    File.Delete(part);
                }
                catch (Exception cleanup) when (cleanup is IOException || cleanup is UnauthorizedAccessException)
                {
                    // The partial copy stays; the next download overwrites it.
                }
                return DoDownloadAndInstallResultStatus.DownloadFailed;
            }
        }

        private DoDownloadAndInstallResultStatus Install(string installer, string token, Func<BrokerResponseTask, bool> progress, DownloadAndInstallAppComponentResponse response, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return DoDownloadAndInstallResultStatus.InstallCanceled;
            }
            if (!File.Exists(installer))
            {
                Logger.Log(Logger.LogSeverity.Error, "FRETool: {0} has not been downloaded", installer);
                return DoDownloadAndInstallResultStatus.InstallFailed;
            }
            ProcessStartInfo startInfo = CreateStartInfo(installer);
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = Path.GetDirectoryName(installer);
            if (!string.IsNullOrEmpty(token))
            {
                startInfo.EnvironmentVariables[TokenVariable] = token;
            }
            Report(progress, response, ProgressStatus.StartInstall, 0);
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    while (!process.WaitForExit(200))
                    {
                        if (ct.IsCancellationRequested)
                        {
                            try
                            {
                                process.Kill();
                            }
                            catch (InvalidOperationException)
                            {
                                // It has just exited.
                            }
                            process.WaitForExit();
                            return DoDownloadAndInstallResultStatus.InstallCanceled;
                        }
                    }
                    response.ExitCode = process.ExitCode;
                    return DoDownloadAndInstallResultStatus.InstallSuccessed;
                }
            }
            catch (Win32Exception ex)
            {
                // The file could not be started: not a kind of installer this system runs.
                Logger.Log(ex, "FRETool: cannot run {0}", installer);
                return DoDownloadAndInstallResultStatus.InstallerUnknown;
            }
        }

        private static ProcessStartInfo CreateStartInfo(string installer)
        {
            // A copy loses its executable bit, so a shell script runs through the shell.
            if (IsUnix() && Path.GetExtension(installer).ToLowerInvariant() == ".sh")
            {
                return new ProcessStartInfo("/bin/sh", "\"" + installer + "\"");
            }
            return new ProcessStartInfo(installer);
        }

        private static void Report(Func<BrokerResponseTask, bool> progress, DownloadAndInstallAppComponentResponse response, ProgressStatus status, double fraction)
        {
            if (progress == null)
            {
                return;
            }
            var report = new DownloadAndInstallAppComponentResponse
            {
                AppID = response.AppID,
                ResultStatus = DoDownloadAndInstallResultStatus.Inprogress,
                ExitCode = response.ExitCode,
                Progress = fraction,
                CurrentStatus = status,
            };
            try
            {
                progress(new BrokerResponseTask
                {
                    ContractResponse = new BrokerContractResponse
                    {
                        Response = new BrokerResponseData { Data = JsonConvert.SerializeObject(report) }
                    }
                });
            }
            catch (Exception ex)
            {
                // A failing listener must not stop the task.
                Logger.Log(ex, "FRETool: progress callback failed");
            }
        }

        private static string GetSetting(string key)
        {
            return ConfigurationAgent.GetInstance().GetStringSettingAsync(key).Result;
        }

        private static bool IsUnix()
        {
            return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
        }
    }
}
