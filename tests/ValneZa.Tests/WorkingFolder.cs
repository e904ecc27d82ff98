using System;
using System.IO;
using Xunit;

namespace ValneZa.Tests
{
    /// <summary>
    /// Config keeps its files in the working directory off Windows, so tests that touch it run one
    /// at a time, each in a new temp folder made the working directory.
    /// </summary>
    [CollectionDefinition("WorkingFolder", DisableParallelization = true)]
    public class WorkingFolderCollection { }

    public sealed class WorkingFolder : IDisposable
    {
        private readonly string sOld = Directory.GetCurrentDirectory();
        public string Path { get; } = Directory.CreateTempSubdirectory("valneza-").FullName;

        public WorkingFolder()
        {
            Directory.SetCurrentDirectory(Path);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(sOld);
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
