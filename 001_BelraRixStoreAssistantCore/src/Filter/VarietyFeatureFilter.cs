using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for variety feature.
    /// </summary>
    public class VarietyFeatureFilter
    {
        #region 1) Properties
        /// <summary>
        /// Category Id of category filter.
        /// </summary>
        public long? CategoryId { get; set; }

        /// <summary>
        /// Exclude records of default variety feature,
        /// </summary>
        public bool? ExcludDefaultVarietyFeature { get; set; }
        #endregion

        #region 2) Predicate
        /// <summary>
        /// Predicate
        /// </summary>
        public Expression<Func<VarietyFeature, bool>> Predicate
        {
            get
            {
                // A new expression is built on every read, so changes to CategoryId or
                // ExcludDefaultVarietyFeature apply to the next query that uses it.
                Expression<Func<VarietyFeature, bool>> basePredicate = PredicateBuilder.Make<VarietyFeature>();

                #region 1) CategoryId
                if (CategoryId.HasValue) //Specific category
                {
                    basePredicate = basePredicate.And(
                        variety => variety.CategoryId == CategoryId
                        );
                }
                else //Common variety feature
                {
                    // Without a category, only features with CategoryId 0 match; the code treats
                    // these as the common ones.
                    basePredicate = basePredicate.And(
                        variety => variety.CategoryId == 0
                        );
                }
                #endregion

                #region 2) ExcludDefaultVarietyFeature
                // Any value turns on the exclusion, including false; only null keeps the default
                // feature in the results.
                if (ExcludDefaultVarietyFeature.HasValue)
                {
                    basePredicate = basePredicate.And(
                        v => (v.VarietyFeatureName != StringResource.DefaultVarietyFeature) //To prevent default feature from being loaded
                        );
                }
                #endregion

                return basePredicate;
            }
        }
        #endregion

        #region 3) Other Public Methods
        /// <summary>
        /// Clones the values of supplied varietyfeature filter.
        /// </summary>
        /// <param name="srcVarietyFeatureFilter"></param>
        public void CloneFrom(ref VarietyFeatureFilter srcVarietyFeatureFilter)
        {
            //1) Copy properties
            this.CategoryId = srcVarietyFeatureFilter.CategoryId;
            this.ExcludDefaultVarietyFeature = srcVarietyFeatureFilter.ExcludDefaultVarietyFeature;

            //2) Copy members
            //2.1) _nonEditableProperties
            this._nonEditableProperties = srcVarietyFeatureFilter._nonEditableProperties;
        }
        #endregion

        #region 4) Non-public members
        /// <summary>
        /// CloneFrom shares this list by reference with the source filter, so changes made through
        /// either filter show up in both.
        /// </summary>
        private List<String> _nonEditableProperties = new List<string>();

        #endregion
    }
}
