// Stand-in for EasyStorage (ISaveDevice, FileAction, PCSaveDevice, IAsyncSaveDevice): files kept
// under one folder in the user's local application data ($XDG_DATA_HOME or ~/.local/share).
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes one file through its stream.
    /// </summary>
    public delegate void FileAction(Stream stream);

    public interface ISaveDevice
    {
        void Save(string container, string file, FileAction action);
        void Load(string container, string file, FileAction action);
        bool FileExists(string container, string file);
    }

    public interface IAsyncSaveDevice : ISaveDevice
    {
        bool IsReady { get; }
    }

    /// <summary>
    /// Keeps each container as a folder under RootPath.
    /// </summary>
    public class PCSaveDevice : ISaveDevice
    {
        public string RootPath { get; private set; }

        public PCSaveDevice(string gameName)
        {
            RootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify), gameName);
        }

        public void Save(string container, string file, FileAction action)
        {
            Directory.CreateDirectory(Path.Combine(RootPath, container));
            using (Stream stream = File.Create(Path.Combine(RootPath, container, file)))
                action(stream);
        }

        public void Load(string container, string file, FileAction action)
        {
            using (Stream stream = File.OpenRead(Path.Combine(RootPath, container, file)))
                action(stream);
        }

        public bool FileExists(string container, string file)
        {
            return File.Exists(Path.Combine(RootPath, container, file));
        }
    }
}
