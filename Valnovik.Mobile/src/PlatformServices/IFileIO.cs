/*
 * Platform file-system access: streams, object serialization to and from files in sync and async
 * pairs, existence checks, deletion, directories, path helpers, metadata and file search. Methods
 * with an optional filePath accept null there.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Valnovik.Mobile.PlatformServices
{
    public interface IFileIO
    {
        Stream GetStreamFromFile(string fileName, string filePath = null);
        Task<string> WriteStreamToFileAsync(Stream stream, string fileName, string filePath = null);
        Task SerializeToFileAsync(object obj, string fileName, string filePath = null);
        Task<T> DeserializeFromFileAsync<T>(string fileName, string filePath = null);
        void SerializeToFile(object obj, string fileName, string filePath = null);
        T DeserializeFromFile<T>(string fileName, string filePath = null);
        bool FileExists(string path);
        void DeleteFile(string path);
        void DeleteDirectory(string path, bool recursive);
        void CreateDirectoryIfNotExists(string path);
        string GetAppDataPath();
        string GetDefaultFilePath(string fileName);
        string GetPath(string filePath);
        string GetFileName(string filePath);
        long GetFileLength(string filePath);
        string CombinePaths(params string[] paths);
        /// <summary>
        /// The return type is nullable, so a missing timestamp can come back as null.
        /// </summary>
        DateTime? GetLastModifiedUtc(string filePath);
        string[] FindFiles(string path, string pattern, bool recursive);
    }
}
