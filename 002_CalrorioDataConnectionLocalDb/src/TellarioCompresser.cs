/*
 * Packs a directory tree into one gzip file and unpacks it again, using its own record format
 * inside the gzip stream. Each file becomes one record: an int32 character count, the relative
 * path as 2-byte chars, an int32 byte count, then the raw bytes. All numbers are written with
 * BitConverter in the machine's byte order. CompressDirectory writes one record for each file
 * found recursively. DecompressToDirectory calls DecompressFile in a loop until no further record
 * starts.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Calrorio.DataConnection.LocalDb
{
    public static class TellarioCompresser
    {
        public delegate void FinishedDelegate();
        public delegate void ProgressDelegate(string sMessage);

        public static void CompressFile(string sDir, string sRelativePath, GZipStream zipStream)
        {
            //Compress file name
            char[] chars = sRelativePath.ToCharArray();
            // For example, the record for a/b.txt starts with the count 7 in 4 bytes, followed by
            // 14 bytes of characters, then the content length and the content.
            zipStream.Write(BitConverter.GetBytes(chars.Length), 0, sizeof(int));
            foreach (char c in chars)
            {
                zipStream.Write(BitConverter.GetBytes(c), 0, sizeof(char));
            }

            //Compress file content
            byte[] bytes = File.ReadAllBytes(Path.Combine(sDir, sRelativePath));
            zipStream.Write(BitConverter.GetBytes(bytes.Length), 0, sizeof(int));
            zipStream.Write(bytes, 0, bytes.Length);
        }


        public static bool DecompressFile(string sDir, GZipStream zipStream, ProgressDelegate progress)
        {
            //Decompress file name
            byte[] bytes = new byte[sizeof(int)];
            // A short read here marks the end of the archive; it is the only condition that stops
            // the loop in DecompressToDirectory.
            int Readsize = ReadFully(zipStream, bytes, sizeof(int));
            if (Readsize < sizeof(int))
            {
                return false;
            }
            int fileNameLength = BitConverter.ToInt32(bytes, 0);

            bytes = new byte[sizeof(char)];
            var sb = new StringBuilder();
            for (int i = 0; i < fileNameLength; ++i)
            {
                ReadFully(zipStream, bytes, sizeof(char));
                char c = BitConverter.ToChar(bytes, 0);
                sb.Append(c);
            }
            string sRelativePath = sb.ToString();
            if (progress != null) { progress(sRelativePath); }
            //Decompress file content
            bytes = new byte[sizeof(int)];
            ReadFully(zipStream, bytes, sizeof(int));
            int fileLength = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[fileLength];
            ReadFully(zipStream, bytes, bytes.Length);

            string sFilePath = Path.Combine(sDir, sRelativePath);
            // An entry whose path resolves outside sDir, such as one containing ../ segments, is
            // still read in full so the stream sits at the next record. It is not written, and
            // returning true keeps the loop going.
            if (!IsInsideDirectory(sDir, sFilePath))
            {
                return true;
            }
            string sFileDir = Path.GetDirectoryName(sFilePath);
            if (!Directory.Exists(sFileDir))
            {
                Directory.CreateDirectory(sFileDir);
            }

            using (FileStream fs = new FileStream(sFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(bytes, 0, fileLength);
            }
            return true;
        }

        private static int ReadFully(Stream stream, byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                // Read on a GZipStream may return fewer bytes than requested, so this loops until
                // count bytes have arrived or Read returns 0 at the end of the data.
                int read = stream.Read(buffer, total, count - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            return total;
        }

        private static bool IsInsideDirectory(string sDir, string sFilePath)
        {
            string sBaseDir = Path.GetFullPath(string.IsNullOrEmpty(sDir) ? "." : sDir);
            // The trailing separator stops a sibling folder such as /out2 from counting as inside
            // /out.
            if (!sBaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sBaseDir += Path.DirectorySeparatorChar;
            }
            string sFullPath = Path.GetFullPath(sFilePath);
            return sFullPath.StartsWith(sBaseDir, StringComparison.Ordinal);
        }


        public static void CompressDirectory(string sInDir, string sOutFile, ProgressDelegate progress, FinishedDelegate finished)
        {
            string[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
            // This is the number of characters to cut from each full path, including one
            // separator. For sInDir /in (3 characters) it is 4, so /in/x/y.png becomes x/y.png.
            int iDirLen = (sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar) ? sInDir.Length : sInDir.Length + 1;

            using (FileStream outFileStream = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (GZipStream outZipStream = new GZipStream(outFileStream, CompressionMode.Compress))
                {
                    foreach (string sFilePath in sFiles)
                    {
                        string sRelativePath = sFilePath.Substring(iDirLen);
                        if (progress != null) { progress(sRelativePath); }
                        CompressFile(sInDir, sRelativePath, outZipStream);
                    }
                }
            }
            // Runs after the gzip and file streams are closed, so the output file is complete when
            // finished is called.
            if (finished != null) { finished(); }
        }


        public static void DecompressToDirectory(string sCompressedFile, string sDir, ProgressDelegate progress, FinishedDelegate finished)
        {
            using (FileStream inFileStream = new FileStream(sCompressedFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // leaveOpen keeps the FileStream open when the GZipStream is disposed; the outer
                // using block then closes it.
                using (GZipStream zipStream = new GZipStream(inFileStream, CompressionMode.Decompress, true))
                {
                    while (DecompressFile(sDir, zipStream, progress)) { }
                }
            }
            if (finished != null) { finished(); }
        }
    }
}
