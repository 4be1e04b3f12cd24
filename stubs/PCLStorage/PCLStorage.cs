// Stand-in for the PCLStorage package (not served here): the members the project calls, on System.IO.
// LocalStorage is the app's Personal folder, as PCLStorage gives on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public enum FileAccess { Read, ReadAndWrite }

    public interface IFile
    {
        string Name { get; }
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        string Name { get; }
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> GetFolderAsync(string name);
        Task<IList<IFolder>> GetFoldersAsync();
        Task DeleteAsync();
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                return new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
            }
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) { Path = path; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<string> ReadAllTextAsync() => File.ReadAllTextAsync(Path);

        public Task WriteAllTextAsync(string contents) => File.WriteAllTextAsync(Path, contents);

        public Task<Stream> OpenAsync(FileAccess fileAccess) =>
            Task.FromResult<Stream>(fileAccess == FileAccess.Read ? File.OpenRead(Path) : File.Open(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path) { Path = path; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        string Resolve(string desiredName, CreationCollisionOption option, Func<string, bool> exists)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (!exists(path))
                return path;
            if (option == CreationCollisionOption.FailIfExists)
                throw new IOException("Already exists: " + path);
            if (option != CreationCollisionOption.GenerateUniqueName)
                return path;
            // The counter goes after the whole name, so a taken "notes.txt" becomes "notes.txt
            // (2)", then "notes.txt (3)". PCLStorage puts the counter before a file's extension
            // instead, giving "notes (2).txt", though it also appends it to the end of a folder
            // name, as here.
            for (int i = 2; ; i++)
            {
                var unique = System.IO.Path.Combine(Path, desiredName + " (" + i + ")");
                if (!exists(unique))
                    return unique;
            }
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Resolve(desiredName, option, File.Exists);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("No such file: " + path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Resolve(desiredName, option, Directory.Exists);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("No such folder: " + path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IList<IFolder>> GetFoldersAsync() =>
            Task.FromResult<IList<IFolder>>(Directory.GetDirectories(Path).Select(d => (IFolder)new LocalFolder(d)).ToList());

        /// <summary>
        /// This deletes whatever folder it is called on, including the LocalStorage root.
        /// PCLStorage instead refuses to delete its root storage folder and throws IOException.
        /// </summary>
        public Task DeleteAsync() { Directory.Delete(Path, true); return Task.CompletedTask; }
    }
}
