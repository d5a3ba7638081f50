namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// One row of the low stock alert list: an item whose stock is at or below its alert quantity.
    /// </summary>
    public class StockAlert
    {
        #region Constructors

        public StockAlert(ref Item item)
        {
            this.Item = item;
        }

        #endregion

        #region Properties

        public Item Item { get; set; }

        #endregion
    }
}
