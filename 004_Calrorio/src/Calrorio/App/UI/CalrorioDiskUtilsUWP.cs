/*
 * Returns zero for free, total and used space on this platform, so the used figure is also zero.
 */
namespace Calrorio.App.UI
{
    public class CalrorioDiskUtilsUWP
    {
        public static int CheckAvailableSpace()
        {
            return 0;
        }

        public static int CheckTotalSpace()
        {
            return 0;
        }

        public static int CheckBusySpace()
        {
            return CheckTotalSpace() - CheckAvailableSpace();
        }
    }
}
