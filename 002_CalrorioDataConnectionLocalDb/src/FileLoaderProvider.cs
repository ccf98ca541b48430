/*
 * Holds the shared IFileLoader, a LocalFileLoader until SetFileLoader replaces it for every later
 * caller.
 */
using UnityEngine;
using UnityEngine.Networking;
using Calrorio.DataConnection.Model;

namespace Calrorio.DataConnection.LocalDb
{
    public class FileLoaderProvider
    {
        public static IFileLoader FileLoader { get; private set; } = new LocalFileLoader();

        public static void SetFileLoader(IFileLoader fileLoader)
        {
            FileLoader = fileLoader;
        }
    }
}
