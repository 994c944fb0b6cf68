using System.Threading.Tasks;

namespace Valbedor
{
    /// <summary>
    /// Stores and reads plain text files by name. The implementation decides which folder is used.
    /// Platform file storage for text, addressed by file name only.
    /// </summary>
    public interface ISaveAndLoad
    {
        Task SaveTextAsync(string filename, string text);
        Task<string> LoadTextAsync(string filename);
        /// <summary>
        /// Returns true if the file exists.
        /// </summary>
        /// <returns>The file exists.</returns>
        /// <param name="filename">Filename.</param>
        bool FileExists(string filename);
    }
}
