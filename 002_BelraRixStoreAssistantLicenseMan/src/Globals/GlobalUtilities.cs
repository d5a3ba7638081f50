/*
 * Constants only: each licence field has a start and end tag that differ only by the slash. Being
 * const, these values are copied into each calling assembly at compile time, so changing one means
 * rebuilding those assemblies.
 */
namespace BelraRix.StoreAssistant.LicenseManager.Globals {
    /// <summary>
    /// The tags that enclose each field of a licence file, and the details shown for the
    /// evaluation (demo) licence.
    /// </summary>
    public static class GlobalUtilities {
        public const string StartTagId = "<Id>";
        public const string EndTagId = "</Id>";
        public const string StartTagKey = "<Key>";
        public const string EndTagKey = "</Key>";
        public const string StartTagName = "<Name>";
        public const string EndTagName = "</Name>";
        public const string StartTagPhone = "<Phone>";
        public const string EndTagPhone = "</Phone>";
        public const string StartTagAddress = "<Address>";
        public const string EndTagAddress = "</Address>";
        public const string StartTagUsers = "<Users>";
        public const string EndTagUsers = "</Users>";
        public const string StartTagEmail = "<Email>";
        public const string EndTagEmail = "</Email>";

        /// <summary>
        /// Every tagged field except Id has a demo value here, and Users alone takes a number
        /// rather than text.
        /// </summary>
        public const string DemoKey = "EVALUATION";
        public const string DemoName = "Evaluation User";
        public const string DemoPhone = "Not Available";
        public const string DemoAddress = "Not Available";
        public const string DemoEmail = "Not Available";
        public const int DemoUsers = 1;
    }
}
