/*
 * Copies directory trees between the local file system and Azure blob containers, and lists or
 * deletes blob folders. Uploads and downloads take each specification in turn, filter its relative
 * paths through the same pattern rules, then run that specification's copies concurrently through
 * one routine that records a result and raises an event per file. A failed copy becomes a Faulted
 * result rather than an exception, so one bad file does not stop the rest.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using MELVENIX.One.Compute.Core.DataTransfer;
using MELVENIX.One.Compute.Core.FlowModel.DataTransfer;
using MELVENIX.One.Compute.Core.Scheduling;

namespace MELVENIX.One.Compute.StorageLibrary.Azure.FileTransfer
{
    /// <summary>
    /// Copies files between a local directory and a blob directory (a container URL with its SAS),
    /// over Azure.Storage.Blobs; reports each file as transferred, failed or skipped.
    /// </summary>
    public class BlobStorageFileTransferService
    {
        public event EventHandler<DataTransferEventArgs> FileTransferred;

        public event EventHandler<DataTransferEventArgs> FileFailed;

        public event EventHandler<DataTransferEventArgs> FileSkipped;

        /// <summary>
        /// Asked for each file to download, with its local target path; false skips it.
        /// </summary>
        public event Func<object, object, bool> ShouldTransfer;

        public async Task<IEnumerable<FileTransferResult>> UploadFilesAsync(IEnumerable<FileTransferSpecification> specifications)
        {
            // Concurrent copies each add their own result, hence a thread-safe bag; the results
            // come back in no set order.
            var results = new ConcurrentBag<FileTransferResult>();
            foreach (var specification in specifications)
            {
                // The casts fix the direction: an upload needs a local source and a blob
                // destination, and any other pairing throws InvalidCastException.
                var source = (FileSystemDirectorySpecification)specification.SourceSpecification;
                var destination = (BlobDirectorySpecification)specification.DestinationSpecification;
                var container = new BlobContainerClient(new Uri(destination.ContainerUrl));
                // Every file under the source at any depth, as a path relative to it with '/'
                // separators, so patterns and blob names match alike on every OS.
                var files = Directory.EnumerateFiles(source.Directory, "*", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(source.Directory, f).Replace('\\', '/'))
                    .Where(f => Selected(f, specification));
                // All selected files of one specification upload at once; the next specification
                // starts only after every copy here has finished.
                await Task.WhenAll(files.Select(async relative =>
                {
                    var localPath = Path.Combine(source.Directory, relative);
                    var blobName = BlobName(destination.Directory, relative);
                    await TransferAsync(localPath, blobName, results,
                        () => container.GetBlobClient(blobName).UploadAsync(localPath, overwrite: true));
                }));
            }
            return results;
        }

        public async Task<IEnumerable<FileTransferResult>> DownloadFilesAsync(IEnumerable<FileTransferSpecification> specifications)
        {
            var results = new ConcurrentBag<FileTransferResult>();
            foreach (var specification in specifications)
            {
                var source = (BlobDirectorySpecification)specification.SourceSpecification;
                var destination = (FileSystemDirectorySpecification)specification.DestinationSpecification;
                var container = new BlobContainerClient(new Uri(source.ContainerUrl));
                // The trailing '/' stops folder "run1" from also matching blobs under "run10/"; an
                // empty directory lists the whole container.
                var prefix = string.IsNullOrEmpty(source.Directory) ? null : source.Directory.TrimEnd('/') + "/";
                var transfers = new List<Task>();
                await foreach (var blob in container.GetBlobsAsync(BlobTraits.None, BlobStates.None, prefix, default))
                {
                    // Example: directory "out" and blob "out/case1/res.txt" give prefix "out/" and
                    // relative path "case1/res.txt".
                    var relative = prefix == null ? blob.Name : blob.Name[prefix.Length..];
                    if (!Selected(relative, specification))
                        continue;
                    // '/' becomes the local separator, and with no destination directory the files
                    // land under the current directory.
                    var localPath = Path.Combine(destination.Directory ?? ".", relative.Replace('/', Path.DirectorySeparatorChar));
                    // A skipped file raises FileSkipped but adds no result.
                    if (ShouldTransfer != null && !ShouldTransfer(blob.Name, localPath))
                    {
                        FileSkipped?.Invoke(this, new DataTransferEventArgs(blob.Name, localPath));
                        continue;
                    }
                    transfers.Add(TransferAsync(blob.Name, localPath, results, () =>
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
                        return container.GetBlobClient(blob.Name).DownloadToAsync(localPath);
                    }));
                }
                // Downloads start while the listing goes on; this waits for all of them before the
                // next specification.
                await Task.WhenAll(transfers);
            }
            return results;
        }

        private async Task TransferAsync(string source, string destination, ConcurrentBag<FileTransferResult> results, Func<Task> transfer)
        {
            var result = new FileTransferResult { SourceFile = source, DestinationFile = destination };
            try
            {
                // Any exception from the copy is caught here, so the result becomes Faulted with
                // the exception's message, FileFailed fires, and the callers' WhenAll never sees
                // it.
                await transfer();
                result.TransferStatus = JobStatus.Completed;
                FileTransferred?.Invoke(this, new DataTransferEventArgs(source, destination));
            }
            catch (Exception e)
            {
                result.TransferStatus = JobStatus.Faulted;
                result.Message = e.Message;
                FileFailed?.Invoke(this, new DataTransferEventArgs(source, destination, e));
            }
            results.Add(result);
        }

        private static string BlobName(string directory, string relative)
        {
            // Joins with exactly one '/': "jobs/" or "jobs" with "a.txt" both give "jobs/a.txt".
            return string.IsNullOrEmpty(directory) ? relative : directory.TrimEnd('/') + "/" + relative;
        }

        /// <summary>
        /// Whether the relative path matches a selected pattern (all when none) and no excluded
        /// one; in a pattern "**/" is any folders, "*" any name part.
        /// </summary>
        private static bool Selected(string relativePath, FileTransferSpecification specification)
        {
            static bool Matches(string path, string pattern)
            {
                var regex = "^" + Regex.Escape(pattern.Replace('\\', '/'))
                    .Replace(@"\*\*/", "(.*/)?").Replace(@"\*", "[^/]*").Replace(@"\?", "[^/]") + "$";
                return Regex.IsMatch(path, regex, RegexOptions.IgnoreCase);
            }

            // No selected patterns selects every file, and an excluded match always wins over a
            // selected one.
            var selected = specification.SelectedFiles == null || specification.SelectedFiles.Length == 0
                || specification.SelectedFiles.Any(p => Matches(relativePath, p));
            return selected && !(specification.ExcludedFiles ?? Array.Empty<string>()).Any(p => Matches(relativePath, p));
        }
    }
}

namespace MELVENIX.One.Compute.StorageLibrary.Azure.Utilities
{
    /// <summary>
    /// Lists the blobs of a container given by its URL (with its SAS), one folder level at a time.
    /// </summary>
    public class BlobContainerHelper
    {
        private readonly BlobContainerClient container;

        public BlobContainerHelper(BlobClientOptions options, Uri containerUri)
        {
            container = new BlobContainerClient(containerUri, options);
        }

        /// <summary>
        /// The blobs and folders (prefixes) directly under the folder (the container's root when null).
        /// </summary>
        public async Task<IEnumerable<BlobHierarchyItem>> GetBlobHierarchyItemsAsync(string directoryPath = null)
        {
            var items = new List<BlobHierarchyItem>();
            // The path is used as the raw name prefix with '/' as delimiter. "runs/" lists what is
            // inside runs, while "runs" lists entries whose names start with runs, such as the
            // folder "runs/". All pages are read before returning.
            await foreach (var item in container.GetBlobsByHierarchyAsync(BlobTraits.None, BlobStates.None, "/", directoryPath, default))
                items.Add(item);
            return items;
        }

        /// <summary>
        /// Deletes every blob under the folder.
        /// </summary>
        public async Task DeleteDirectoryAsync(string directoryPath)
        {
            // The listing is flat, so blobs in subfolders go too, one call at a time. The added
            // '/' spares a sibling such as "runs2", and the if-exists delete ignores a blob
            // already gone.
            await foreach (var blob in container.GetBlobsAsync(BlobTraits.None, BlobStates.None, directoryPath.TrimEnd('/') + "/", default))
                await container.DeleteBlobIfExistsAsync(blob.Name);
        }
    }
}
