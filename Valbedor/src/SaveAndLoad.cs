/*
 * File-based implementation of ISaveAndLoad, registered with the Xamarin.Forms DependencyService
 * by the assembly attribute. Every method resolves the file name to a file inside the documents
 * folder through CreatePathToFile.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Valbedor;
using Xamarin.Forms;

[assembly: Dependency(typeof(SaveAndLoad))]
namespace Valbedor
{
    public class SaveAndLoad : ISaveAndLoad
    {
        public async Task SaveTextAsync(string filename, string text)
        {
            string pathToNewFolder = CreatePathToFile(filename);

            // File.CreateText creates the file, or overwrites it if it already exists.
            using (StreamWriter sw = File.CreateText(pathToNewFolder))
            {
                await sw.WriteAsync(text);
            }
        }

        public async Task<string> LoadTextAsync(string filename)
        {
            string pathToNewFolder = CreatePathToFile(filename);

            // File.OpenText throws if the file is missing, so callers can check FileExists first.
            using (StreamReader sr = File.OpenText(pathToNewFolder))
            {
                return await sr.ReadToEndAsync();
            }
        }

        public bool FileExists(string filename)
        {
            return File.Exists(CreatePathToFile(filename));
        }

        public static string CreatePathToFile(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
        }
    }
}
