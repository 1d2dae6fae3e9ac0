/*
 * Rates the running Android device by fuzzy-matching its model name, then its GPU name, against
 * two text lists of "name,rating" lines, and maps the rating to a quality level. Detect runs
 * DetectByModel first and falls back to DetectByGPU only when that returns null. Both searches
 * pick the entry with the smallest Levenshtein distance and reject it if that distance exceeds
 * MatchThreshold. Model matching also narrows candidates by a guessed vendor and compares guessed
 * model ids. Both lists must be assigned before Detect is called, and Detect returns null if
 * neither search matches.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace AndroidDeviceDetection
{
    public class AndroidDeviceDetector : MonoBehaviour
    {
        public TextAsset DeviceList;
        public TextAsset GPUList;
        /// <summary>
        /// LevelForRating tests these from VeryHighThreshold down and returns the first one the
        /// rating reaches, so the levels only separate as intended when the values rise from Low to
        /// VeryHigh.
        /// </summary>
        public int LowThreshold;
        public int MediumThreshold;
        public int HighThreshold;
        public int VeryHighThreshold;
        /// <summary>
        /// Largest edit distance still accepted in either search; a best distance above it yields
        /// null.
        /// </summary>
        public int MatchThreshold = 25;
        /// <summary>
        /// Captures a run of the class's characters that holds at least one digit, used to pull a
        /// model id out of a name.
        /// </summary>
        private Regex ModelPattern = new Regex("([A-Za-z0-9-_.]*[0-9]+[A-Za-z0-9-_.]*)");
        /// <summary>
        /// Like ModelPattern, but the match also takes a preceding word and spaces, for ids whose
        /// digit part alone is too short.
        /// </summary>
        private Regex ModelExpandedPattern = new Regex("([A-Za-z0-9-_.]+[ ]+[A-Za-z0-9-_.]*[0-9]+[A-Za-z0-9-_.]*)");
        /// <summary>
        /// The leading letters of the name, taken as the vendor.
        /// </summary>
        private Regex VendorPattern = new Regex("^([A-Za-z]+)");

        public AndroidDevice Detect()
        {
            AndroidDevice newDevice = DetectByModel();
            // The GPU list is consulted only when no model entry was close enough.
            if (newDevice == null)
            {
                newDevice = DetectByGPU();
            }
            return newDevice;
        }

        private AndroidDevice DetectByModel()
        {
            string[] lines = DeviceList.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            string deviceName = SystemInfo.deviceModel;
            string deviceNameSub = deviceName.ToLower();
            string deviceModelId = GuessModelId(deviceName);
            // GuessModelId and GuessVendor return empty strings when nothing usable is found,
            // which turns off the id comparison and the vendor filter below.
            bool deviceHasModelId = (deviceModelId != string.Empty);
            string deviceVendor = GuessVendor(deviceName);
            bool deviceHasVendor = (deviceVendor != string.Empty);

            // Clear the device vendor from the device name if there are multiple occurences
            if (deviceHasVendor)
            {
                // For example "acme acme x12" becomes "acme x12", so the repeated vendor no longer
                // adds to the edit distance.
                deviceNameSub = RemoveDuplicateVendors(deviceNameSub, deviceVendor);
            }

            // Go through the list checking for the best match
            int best = int.MaxValue;
            // Stays empty if the vendor filter skips every entry or the list has no lines, which
            // the threshold check below treats as no match.
            string bestMatch = string.Empty;
            foreach (string deviceEntry in lines)
            {
                // The entry name is the text before the first comma; the vendor check is a
                // substring test on its lowered form.
                string entryName = deviceEntry.Substring(0, deviceEntry.IndexOf(','));
                string entryNameSub = entryName.ToLower();

                // Don't compare if the vendors are different
                if (deviceHasVendor && entryNameSub.IndexOf(deviceVendor) < 0)
                {
                    continue;
                }

                // The lower of the whole-name and model-id distances counts, so differently worded
                // names with the same id can win. For example, "acme phone x12" against "acme x12"
                // is 6 apart, but both ids are "x12", giving 0.
                int dist = Levenshtein.Distance(deviceNameSub, entryNameSub);
                if (deviceHasModelId)
                {
                    string entryModelId = GuessModelId(entryName);
                    if (entryModelId != string.Empty)
                    {
                        int distId = Levenshtein.Distance(deviceModelId, entryModelId);
                        dist = (distId < dist) ? distId : dist;
                    }
                }

                // Strict less-than keeps the earliest entry on ties.
                if (dist < best)
                {
                    bestMatch = deviceEntry;
                    best = dist;
                }
            }

            // Are we within the thresholds?
            if (best > MatchThreshold || bestMatch.Length == 0)
            {
                Debug.Log("DetectByModel(): Couldn't find a matching device in list. (closest = " + bestMatch + ", similarity: " + best + ")");
                return null;
            }

            // We have a match
            string[] values = bestMatch.Split(',');
            AndroidDevice match = new AndroidDevice();
            match.Name = values[0];
            // The rating is the second comma-separated field; int.Parse throws if it is not an
            // integer.
            match.Rating = int.Parse(values[1]);
            match.Level = LevelForRating(match.Rating);
            Debug.Log("DetectByModel(): detected device: " + match);
            return match;
        }

        /// <summary>
        /// Takes the longest digit-bearing token if it has more than 2 characters, otherwise the
        /// expanded form. For example, "Tab 7" yields only "7" from ModelPattern, so the expanded
        /// pattern returns "tab 7".
        /// </summary>
        private string GuessModelId(string model)
        {
            string id = LongestMatch(model, ModelPattern);
            if (id.Length > 2)
            {
                return id.ToLower();
            }
            id = LongestMatch(model, ModelExpandedPattern);
            if (id.Length > 2)
            {
                return id.ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the lowered leading letters, or empty when fewer than two; "X12" gives empty
        /// because only "X" precedes the digit.
        /// </summary>
        private string GuessVendor(string model)
        {
            string vendor = LongestMatch(model, VendorPattern);
            if (vendor.Length > 1)
            {
                return vendor.ToLower();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the trimmed last capture group of the longest match, keeping the earliest on
        /// ties, or empty when nothing matches.
        /// </summary>
        private string LongestMatch(string text, Regex pattern)
        {
            MatchCollection matches = pattern.Matches(text);
            if (matches.Count == 0)
            {
                return string.Empty;
            }
            string longest = string.Empty;
            foreach (Match m in matches)
            {
                int groupCount = m.Groups.Count;
                string match = m.Groups[groupCount - 1].Value.Trim();
                if (match.Length > longest.Length)
                {
                    longest = match;
                }
            }
            return longest;
        }

        /// <summary>
        /// Cuts everything up to and including the first vendor occurrence only when the vendor
        /// appears exactly twice. Any exception from building or running the regex leaves the model
        /// unchanged.
        /// </summary>
        private string RemoveDuplicateVendors(string model, string vendor)
        {
            try
            {
                Regex re = new Regex(vendor);
                MatchCollection matches = re.Matches(model);
                if (matches.Count == 2)
                {
                    Match m = matches[0];
                    model = model.Substring(m.Index + m.Length).Trim();
                }
                return model;
            }
            catch (System.Exception)
            {
                return model;
            }
        }

        /// <summary>
        /// Scores only the lowered GPU name, with no vendor or id handling, and reports the device
        /// model as the name with the GPU entry's rating; an empty GPU name gives null.
        /// </summary>
        private AndroidDevice DetectByGPU()
        {
            string[] lines = GPUList.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            string gpuName = SystemInfo.graphicsDeviceName.ToLower();
            if (gpuName == string.Empty)
            {
                return null;
            }

            // Go through the list checking for the best match
            int best = int.MaxValue;
            string bestMatch = string.Empty;
            foreach (string deviceEntry in lines)
            {
                string entryName = deviceEntry.Substring(0, deviceEntry.IndexOf(',')).ToLower();
                int dist = Levenshtein.Distance(gpuName, entryName);
                if (dist < best)
                {
                    bestMatch = deviceEntry;
                    best = dist;
                }
            }

            // Are we within the thresholds?
            if (best > MatchThreshold || bestMatch.Length == 0)
            {
                Debug.Log("DetectByGPU(): Couldn't find a matching device in list. (closest = " + bestMatch + ", similarity: " + best + ")");
                return null;
            }

            // We have a match
            string[] values = bestMatch.Split(',');
            AndroidDevice match = new AndroidDevice();
            match.Name = SystemInfo.deviceModel;
            match.Rating = int.Parse(values[1]);
            match.Level = LevelForRating(match.Rating);
            Debug.Log("DetectByGPU(): detected device: " + match);
            return match;
        }

        /// <summary>
        /// With thresholds Low 10, Medium 20, High 30 and VeryHigh 40, a rating of 25 gives Medium
        /// and 5 gives VeryLow.
        /// </summary>
        private Quality.Level LevelForRating(int rating)
        {
            if (rating >= VeryHighThreshold)
            {
                return Quality.Level.VeryHigh;
            }
            if (rating >= HighThreshold)
            {
                return Quality.Level.High;
            }
            if (rating >= MediumThreshold)
            {
                return Quality.Level.Medium;
            }
            if (rating >= LowThreshold)
            {
                return Quality.Level.Low;
            }
            return Quality.Level.VeryLow;
        }

    }
}
