/*
 * Turns a single decimal digit held in a byte into its word form, read from the string resources,
 * so 7 gives the Seven resource text.
 */
namespace BelraRix.StoreAssistant.Core.BLL
{
    using BelraRix.StoreAssistant.Core.Properties;

    public static class ByteExtension
    {
        public static string ToWord(this byte number)
        {
            switch (number)
            {
                case 0:
                    return StringResource.Zero;
                case 1:
                    return StringResource.One;
                case 2:
                    return StringResource.Two;
                case 3:
                    return StringResource.Three;
                case 4:
                    return StringResource.Four;
                case 5:
                    return StringResource.Five;
                case 6:
                    return StringResource.Six;
                case 7:
                    return StringResource.Seven;
                case 8:
                    return StringResource.Eight;
                case 9:
                    return StringResource.Nine;
            }

            // Only the values 0 through 9 have a case, so any other byte, such as 10 or 255, falls
            // out of the switch and yields an empty string rather than an exception.
            return string.Empty;
        }
    }
}
