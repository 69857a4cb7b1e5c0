using System;
using System.IO;

// The program's singletons (VariablesManager, FilesManager, the settings) are not made for threads.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PELVAVAN.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder, removed on Dispose.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelvavan_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        /// <summary>
        /// Writes a file of the given size and returns its path.
        /// </summary>
        public string File(string name, int size = 10)
        {
            string path = System.IO.Path.Combine(Path, name);
            System.IO.File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public string Copy(string dataFile, string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", dataFile), path);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
