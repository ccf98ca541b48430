/*
 * Packs per-platform font AssetBundles into one JSON file and loads the matching font back at
 * runtime. AddAssetBundle stores a bundle file's bytes as Base64 in the slot for its Platform, and
 * SaveToFile serialises the instance with JsonUtility. LoadFont reads that file, picks the slot
 * for the running platform, decodes it, loads the bundle from memory and returns the Font at
 * assetPath. Loaded bundles are kept in a static list shared by all instances. Reloading a path
 * unloads the earlier bundle first, and UnloadAssetBundles releases them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Calrorio
{
    [Serializable]
    public class FontBundle
    {

        public enum Platform
        {
            Android = 0,
            iOS = 1,
            Mac = 2,
            Windows32 = 3,
            Windows64 = 4,
            UWP = 5
        }

        public string assetPath;
        /// <summary>
        /// Six slots, indexed by the Platform values; a null or empty slot means no bundle for that
        /// platform.
        /// </summary>
        public string[] assetBundles = new string[6];

        /// <summary>
        /// Static, so the list is shared by every FontBundle and kept across calls.
        /// </summary>
        static List<AssetBundle> loadedBundles = new List<AssetBundle>();

        public void AddAssetBundle(string assetBundleFilePath, Platform platform)
        {
            // Reads the whole bundle file into memory and overwrites any earlier bundle in that
            // slot.
            assetBundles[(int)platform] = Convert.ToBase64String(File.ReadAllBytes(assetBundleFilePath));
        }


        public void SaveToFile(string filePath)
        {
            string json = JsonUtility.ToJson(this);
            File.WriteAllText(filePath, json);
        }

        public byte[] LoadAssetBundleFromFile(string filePath)
        {
            // Used for any platform not matched below, such as Linux.
            Platform bundlePlatform = Platform.Windows64;

            // The slot matching the running platform is read here; others keep the default.
            switch (Application.platform)
            {
                case RuntimePlatform.Android: bundlePlatform = Platform.Android; break;
                case RuntimePlatform.IPhonePlayer: bundlePlatform = Platform.iOS; break;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor: bundlePlatform = Platform.Mac; break;
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM: bundlePlatform = Platform.UWP; break;
                case RuntimePlatform.WindowsPlayer:
                // IntPtr.Size is 8 in a 64-bit process, which selects Windows64; any other size
                // selects Windows32.
                case RuntimePlatform.WindowsEditor: bundlePlatform = IntPtr.Size == 8 ? Platform.Windows64 : Platform.Windows32; break;
            }

            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                FontBundle assetBundleContent = JsonUtility.FromJson<FontBundle>(json);

                // Loading overwrites this instance's fields with the file's contents, so LoadFont
                // afterwards uses the assetPath stored in the file.
                assetPath = assetBundleContent.assetPath;
                assetBundles = assetBundleContent.assetBundles;

                if (assetBundles != null && (int)bundlePlatform < assetBundles.Length && assetBundles[(int)bundlePlatform] != null && assetBundles[(int)bundlePlatform].Length > 0)
                {
                    byte[] result = null;
                    try
                    {
                        // Invalid Base64 throws FormatException, which is caught, leaving the
                        // result null.
                        result = Convert.FromBase64String(assetBundles[(int)bundlePlatform]);
                    }
                    catch
                    {


                    }
                    return result;
                }
            }

            return null;
        }


        /// <summary>
        /// Get font located in the specified path, which was exported as AssetBundle
        /// from a FontBundle instance.
        /// </summary>
        public Font LoadFont(string fileName)
        {
            byte[] fileData = LoadAssetBundleFromFile(fileName);
            if (fileData == null)
            {
                return null;
            }
            //* Remove the bundle from the list if it was loaded in a previous run.

            AssetBundle bundleToRemove = null;

            // Every loaded bundle is checked, and the last one that contains assetPath is the one
            // removed.
            foreach (AssetBundle assetBundle in loadedBundles)
            {
                if (assetBundle.Contains(assetPath))
                {
                    bundleToRemove = assetBundle;
                }
            }

            if (bundleToRemove != null)
            {
                loadedBundles.RemoveAll(item => item == bundleToRemove);
                // Unload(true) also destroys assets loaded from the bundle, so a Font returned
                // earlier for this path stops being usable.
                bundleToRemove.Unload(true);
            }




            // LoadFromMemory returns null when the bytes are not a loadable bundle.
            AssetBundle assetBundle_new = AssetBundle.LoadFromMemory(fileData);

            if (assetBundle_new == null)
            {
                return null;
            }
            loadedBundles.Add(assetBundle_new);
            return assetBundle_new.LoadAsset<Font>(assetPath); ;
        }

        public static void UnloadAssetBundles()
        {
            foreach (AssetBundle assetBundle in loadedBundles)
            {
                // Passing true here also destroys every asset loaded from each bundle.
                assetBundle.Unload(true);
            }
            loadedBundles.Clear();

        }
    }

}
