/*
 * Holds a matched device's name, rating and quality level; ToString formats them for logging.
 */
namespace AndroidDeviceDetection
{
    public class AndroidDevice
    {
        public string Name;
        public int Rating;
        public Quality.Level Level;

        public override string ToString()
        {
            return Name + "(rating = " + Rating + ", quality = " + Level + ")";
        }
    }
}
