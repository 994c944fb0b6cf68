using System.Threading.Tasks;

namespace Valbedor
{
    /// <summary>
    /// Platform file storage for text, addressed by file name only.
    /// </summary>
    public interface ISaveAndLoad
	{
		Task SaveTextAsync(string filename, string text);
		Task<string> LoadTextAsync(string filename);

		bool FileExists(string filename);
	}
}
