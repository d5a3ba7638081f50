using System.Collections.Generic;

using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for the low stock alerts of one firm. RepositoryBase.GetStockAlertList turns it into
    /// an ItemFilter.
    /// </summary>
    public class StockAlertFilter : ModelBase
    {
        #region Public Methods

        /// <summary>
        /// The category list is assigned, not copied, so both filters share one list, as
        /// ItemFilter.CloneFrom does.
        /// </summary>
        public void CloneFrom(ref StockAlertFilter srcStockAlertFilter)
        {
            this.Firm = srcStockAlertFilter.Firm;
            this.CategoryIds = srcStockAlertFilter.CategoryIds;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Firm whose items are checked. It must be set before the list is read.
        /// </summary>
        public Firm Firm { get; set; }

        /// <summary>
        /// Categories whose items are checked. An empty list means every category.
        /// </summary>
        public List<long> CategoryIds
        {
            get { return _categoryIds; }
            set { _categoryIds = value; }
        }

        #endregion

        #region Private Variables

        private List<long> _categoryIds = new List<long>();

        #endregion
    }
}
