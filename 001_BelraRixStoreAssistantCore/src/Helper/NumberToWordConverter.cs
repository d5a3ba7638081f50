/*
 * Declares an internal class that, as written, has no members or behavior.
 */
namespace BelraRix.StoreAssistant.Core.Helper
{
    class NumberToWordConverter
    {
    }
}
