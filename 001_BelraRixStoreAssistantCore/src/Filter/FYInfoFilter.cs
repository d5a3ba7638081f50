using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for the financial years of one firm. FYInfoRepository.GetFYInfos reads FirmId
    /// directly.
    /// </summary>
    public class FYInfoFilter : ModelBase
    {
        #region Properties

        public long FirmId { get; set; }

        #endregion
    }
}
