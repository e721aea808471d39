/*
 * Implements IFileIO with System.IO, rooted at the app data folder, and registers it with
 * DependencyService. The writers create the target folder first, but the readers do not, so
 * reading a missing file throws. JSON goes through Json.NET, and the async variants run the
 * synchronous ones on the thread pool. The remaining helpers wrap Path, File and Directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileIO))]

namespace Valnovik.Mobile.PlatformServices
{
    /// <summary>
    /// Files in the app's data folder: VALNOVIK_DATA when set, else the user's local application
    /// data folder. A null filePath means that folder.
    /// </summary>
    public class FileIO : IFileIO
    {
        public string GetAppDataPath()
        {
            // The environment variable, when set, replaces the whole path; otherwise a Valnovik
            // subfolder of the local application data folder is used.
            return Environment.GetEnvironmentVariable("VALNOVIK_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valnovik");
        }

        public string GetDefaultFilePath(string fileName) => Path.Combine(GetAppDataPath(), fileName);

        public Stream GetStreamFromFile(string fileName, string filePath = null)
        {
            // A missing file throws FileNotFoundException. The caller owns the returned stream and
            // must dispose it.
            return File.OpenRead(Path.Combine(filePath ?? GetAppDataPath(), fileName));
        }

        public async Task<string> WriteStreamToFileAsync(Stream stream, string fileName, string filePath = null)
        {
            var directory = filePath ?? GetAppDataPath();
            CreateDirectoryIfNotExists(directory);

            var path = Path.Combine(directory, fileName);
            // File.Create overwrites an existing file. Copying starts at the stream's current
            // position, so a stream already read to its end writes an empty file.
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }

            return path;
        }

        public Task SerializeToFileAsync(object obj, string fileName, string filePath = null)
        {
            // Task.Run keeps the blocking file and JSON work off the caller's thread, and
            // exceptions surface when the task is awaited.
            return Task.Run(() => SerializeToFile(obj, fileName, filePath));
        }

        public Task<T> DeserializeFromFileAsync<T>(string fileName, string filePath = null)
        {
            return Task.Run(() => DeserializeFromFile<T>(fileName, filePath));
        }

        public void SerializeToFile(object obj, string fileName, string filePath = null)
        {
            var directory = filePath ?? GetAppDataPath();
            CreateDirectoryIfNotExists(directory);
            // Each call replaces the whole file with the new JSON.
            File.WriteAllText(Path.Combine(directory, fileName), JsonConvert.SerializeObject(obj));
        }

        public T DeserializeFromFile<T>(string fileName, string filePath = null)
        {
            // A file holding only null deserializes to default(T).
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(filePath ?? GetAppDataPath(), fileName)));
        }

        public bool FileExists(string path) => File.Exists(path);

        public void DeleteFile(string path) => File.Delete(path);

        public void DeleteDirectory(string path, bool recursive) => Directory.Delete(path, recursive);

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder already exists.
        /// </summary>
        public void CreateDirectoryIfNotExists(string path) => Directory.CreateDirectory(path);

        public string GetPath(string filePath) => Path.GetDirectoryName(filePath);

        public string GetFileName(string filePath) => Path.GetFileName(filePath);

        public long GetFileLength(string filePath) => new FileInfo(filePath).Length;

        public string CombinePaths(params string[] paths) => Path.Combine(paths);

        public DateTime? GetLastModifiedUtc(string filePath)
        {
            // Null for a missing file, instead of the fixed placeholder time that
            // GetLastWriteTimeUtc returns in that case.
            return File.Exists(filePath) ? File.GetLastWriteTimeUtc(filePath) : (DateTime?)null;
        }

        public string[] FindFiles(string path, string pattern, bool recursive)
        {
            // A missing folder gives an empty array rather than a DirectoryNotFoundException.
            return Directory.Exists(path)
                ? Directory.GetFiles(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                : new string[0];
        }
    }
}
