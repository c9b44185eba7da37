// Stand-in for PCLStorage (not served here): the app's local storage as real folders and files
// under the phone's data folder ($DEVICE_DATA_DIR/files).
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { ReplaceExisting, OpenIfExists }

    public enum FileAccess { Read, ReadAndWrite }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFile
    {
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                // Local storage is DEVICE_DATA_DIR/files, or device-data/files under the working
                // directory when that variable is unset, and it is created on each read.
                // PCLStorage instead uses the app's own data folder, which it gets from the
                // platform.
                var root = System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? "device-data");
                return new Folder(Directory.CreateDirectory(System.IO.Path.Combine(root, "files")).FullName);
            }
        }
    }

    internal sealed class Folder : IFolder
    {
        public Folder(string path) => Path = path;

        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path)) Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new Folder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path)) File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }

    internal sealed class LocalFile : IFile
    {
        public LocalFile(string path) => Path = path;

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => Task.FromResult<Stream>(fileAccess == FileAccess.Read
            ? File.OpenRead(Path)
            : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
    }
}
