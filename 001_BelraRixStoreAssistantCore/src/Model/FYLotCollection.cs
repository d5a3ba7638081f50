/*
 * Presents every lot of a single item within one FYInfo as one combined Lot. The constructor
 * narrows the given FYInfo's Lots collection in place to the lots of that item. The overridden
 * properties then aggregate over that narrowed collection: quantities are summed, and purchase and
 * selling prices are simple averages rounded to two decimals. The display text comes from the
 * FYInfo's own ToString.
 */
using System.Linq;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Represents Lot of all FY
    /// 
    /// It displays the Lots of the FY for one item combined.
    /// </summary>
    public class FYLotCollection : Lot
    {
        /// <summary>
        /// This is the caller's FYInfo object itself, so the filtering below changes the Lots
        /// collection the caller still sees.
        /// </summary>
        private FYInfo _fYInfo;

        /// <summary>
        /// Keeps only the lots of the given item in the FY info
        /// </summary>
        /// <param name="fyInfo"></param>
        public FYLotCollection(long itemId, ref FYInfo fyInfo)
        {
            if (fyInfo == null)
                throw new System.ArgumentNullException("fyInfo");
            _fYInfo = fyInfo;            
            // ToList materialises the matches before Clear. A deferred Where would otherwise be
            // enumerated after the collection had been emptied and yield nothing.
            var lots = _fYInfo.Lots.Where( l => l.ItemId.Equals(itemId)).ToList();
            _fYInfo.Lots.Clear();
            foreach (Lot lot in lots)
            {
                _fYInfo.Lots.Add(lot);
            }
        }

        public override double QuantitySold
        {
            get
            {
                // Sums QuantitySold across the item's lots. It returns 0 when the item has no lots
                // in this FYInfo.
                double quantitySold=0;

                foreach (Lot l in _fYInfo.Lots)
                {
                    quantitySold = quantitySold + l.QuantitySold;
                }
                return quantitySold;
            }
        }
        public override double QuantityOrderedTemp
        {
            get
            {
                double quantityOrdered = 0;

                foreach (Lot l in _fYInfo.Lots)
                {
                    // The total is built from each lot's QuantityOrdered, not from
                    // QuantityOrderedTemp.
                    quantityOrdered = quantityOrdered + l.QuantityOrdered;
                }
                return quantityOrdered;
            }
        }
        public override double QuantityInStock
        {
            get
            {
                double quantityInStock = 0;
                foreach (Lot l in _fYInfo.Lots)
                {
                    quantityInStock = quantityInStock + l.QuantityInStock;
                }
                return quantityInStock;
            }
        }
        public override double PurchasePriceTemp
        {
            get
            {
                // This is an unweighted mean per lot that ignores quantities. For example, prices
                // 10, 12.5 and 13 give 35.5 / 3 = 11.8333, which rounds to 11.83.
                double purchasePrice = 0;
                int count = 0;

                foreach (Lot l in _fYInfo.Lots)
                {
                    purchasePrice = purchasePrice + (l.PurchasePrice);
                    count += 1;
                }
                // The count guard avoids dividing by zero and returns 0 when there are no lots.
                if (count > 0)
                    return System.Math.Round(purchasePrice/count, 2);
                else
                    return purchasePrice;
            }
        }
        public override double SellingPriceTemp
        {
            get
            {
                double sellingPrice = 0;
                int count = 0;
                foreach (Lot l in _fYInfo.Lots)
                {
                    sellingPrice = sellingPrice + (l.SellingPrice);
                    count += 1;
                }
                if (count > 0)
                    return System.Math.Round(sellingPrice / count, 2);
                else
                    return sellingPrice;
            }
        }
        public override string ToString()
        {
            return _fYInfo.ToString();
        }
        public override string LotDateText
        {
            get
            {
                return this.ToString();
            }
        }
    }
}
