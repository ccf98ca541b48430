/*
 * Reports disk space, in millions of bytes, for the volume holding the current working directory,
 * and returns 0 when the drive cannot be queried.
 */
using System;
using System.IO;
using UnityEngine;

namespace Calrorio.App.UI
{
    public class CalrorioDiskUtilsOSX
    {
        public static int CheckAvailableSpace()
        {
            string drive = Path.GetPathRoot(Environment.CurrentDirectory);
            Debug.Log("drive: " + drive);
            try
            {
                DriveInfo dinfo = new DriveInfo(drive);
                // Integer division by 1,000,000 gives decimal megabytes, so 5,500,000,000 free
                // bytes becomes 5500.
                long space = dinfo.AvailableFreeSpace / 1000000;
                return (int)space;
            }
            catch
            {
                return 0;
            }
        }

        public static int CheckTotalSpace()
        {
            string drive = Path.GetPathRoot(Environment.CurrentDirectory);
            Debug.Log("drive: " + drive);
            try
            {
                DriveInfo dinfo = new DriveInfo(drive);
                long space = dinfo.TotalSize / 1000000;
                return (int)space;
            }
            catch
            {
                return 0;
            }
        }

        public static int CheckBusySpace()
        {
            // Each call queries and logs the drive again; if only the total query fails, this
            // returns the free space negated.
            return CheckTotalSpace() - CheckAvailableSpace();
        }
    }
}
