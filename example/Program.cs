/*
 * Runs the patch runtime end to end against a server. It builds a context, checks the network and
 * fetches the build, patch and self-update manifests. It then downloads every build file into the
 * work folder, lists what landed there and loads a language. Only the build manifest is required:
 * its failure exits with code 1, while the other manifests and each download just print their
 * error. All services come from the one context, which shares the metrics object that counts
 * transferred bytes.
 */
using CalviTor.Patch.Core.IO.Directories;
using CalviTor.Patch.Core.IO.Downloads;
using CalviTor.Patch.Core.IO.Files;
using CalviTor.Patch.Core.IO.Manifests;
using CalviTor.Patch.Core.IO.Networks;
using CalviTor.Patch.Core.IO.Paths;
using CalviTor.Patch.Core.Localization;
using CalviTor.Patch.Core.Versioning;
using CalviTor.Patch.Example;

// Usage: <server url> <work folder> [version] [next version] [language] [localization key]
if (args.Length < 2)
{
    Console.Error.WriteLine("Usage: <server url> <work folder> [version] [next version] [language] [localization key]");
    return 1;
}

// Missing optional arguments fall back to defaults, so a two-argument run goes from 1.0 to 1.1 in
// language en and looks up the key welcome.
var version = new VersionText(args.Length > 2 ? args[2] : "1.0");
var nextVersion = new VersionText(args.Length > 3 ? args[3] : "1.1");
var languageId = args.Length > 4 ? args[4] : "en";
var localizationKey = args.Length > 5 ? args[5] : "welcome";

var metrics = new DownloadMetrics();
// The work folder is made absolute here, so the base doesn't follow later changes of the current
// directory.
var context = PatchRuntime.Create(args[0], Path.GetFullPath(args[1]), metrics);
var downloadService = context.GetService<IDownloadService>();
var fileService = context.GetService<IFileService>();
var manifestFetcher = context.GetService<IManifestFetcher>();

Console.WriteLine($"Network available: {await context.GetService<INetworkChecker>().IsNetworkAvailableAsync(CancellationToken.None)}");

var buildManifest = await manifestFetcher.FetchBuildManifestAsync(version, CancellationToken.None);
if (buildManifest.IsError)
{
    Console.WriteLine($"Build manifest {version}: {buildManifest.Error}");
    return 1;
}
Console.WriteLine($"Build manifest {buildManifest.Ok.Version}: {buildManifest.Ok.Files.Count} files");

var patchManifest = await manifestFetcher.FetchPatchManifestAsync(version, nextVersion, CancellationToken.None);
Console.WriteLine(patchManifest.IsOk ? $"Patch manifest {patchManifest.Ok.From} -> {patchManifest.Ok.To}: {patchManifest.Ok.Files.Count} files" : $"Patch manifest: {patchManifest.Error}");

var selfUpdateManifest = await manifestFetcher.FetchSelfUpdateManifestAsync(CancellationToken.None);
Console.WriteLine(selfUpdateManifest.IsOk ? $"Self-update manifest {selfUpdateManifest.Ok.Version}: {selfUpdateManifest.Ok.Files.Count} files" : $"Self-update manifest: {selfUpdateManifest.Error}");

// Reading Ok is valid here because the error case returned above.
foreach (var file in buildManifest.Ok.Files)
{
    // The remote path is the builds folder, then the version, then the file's relative path. For
    // file data/a.bin at version 1.0 that gives builds folder/1.0/data/a.bin, which converts
    // implicitly to a relative URL.
    var remoteFile = PathConstants.BuildsFolderName + "/" + version + "/" + file.RelativePath;
    // The header size is only printed and never compared with the bytes that were written.
    var header = await downloadService.DownloadHeaderAsync(remoteFile, DownloadOptions.Default, CancellationToken.None);
    Console.WriteLine(header.IsOk ? $"{file.RelativePath}: header size {header.Ok.ContentSize}" : $"{file.RelativePath}: header {header.Error}");

    // The handle is disposed before the next file, so the written file is closed even when the
    // download fails.
    await using (var handle = fileService.Create(file.RelativePath))
    {
        var download = await downloadService.DownloadAsync(remoteFile, handle.Stream, DownloadOptions.Default, CancellationToken.None);
        Console.WriteLine(download.IsOk ? $"{file.RelativePath}: {download.Ok.DownloadedBytes} bytes written" : $"{file.RelativePath}: download {download.Error}");
    }
}
Console.WriteLine($"Total bytes transferred: {metrics.TotalBytesTransferred}");

var workFolder = context.GetService<IPathService>().GetBasePath();
foreach (var info in fileService.CollectFromDirectoryWithInfo(workFolder))
{
    Console.WriteLine($"Work folder file: {info.RelativePath} ({info.Size} bytes)");
}
Console.WriteLine($"Work folder is empty: {context.GetService<IDirectoryService>().IsEmpty(workFolder).Ok}");

var localizationService = context.GetService<ILocalizationService>();
// Prints whether the load succeeded and which language is current after it.
Console.WriteLine($"Language [{languageId}] loaded: {await localizationService.LoadLanguageAsync(languageId)} (now {localizationService.CurrentlyLoadedLanguage})");
Console.WriteLine($"Localized [{localizationKey}]: {localizationService.Localize(localizationKey)}");

return 0;
