using System;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Filter for the values of one variety feature.
    /// </summary>
    public class VarietyValueFilter : ModelBase
    {
        #region Properties

        /// <summary>
        /// Variety feature whose values are selected.
        /// </summary>
        public long VarietyFeatureId { get; set; }

        /// <summary>
        /// True leaves the default variety value out of the results.
        /// </summary>
        public bool? ExcludDefaultVarietyValue { get; set; }

        #endregion

        #region Predicate

        /// <summary>
        /// Always limits the values to VarietyFeatureId. The default value is recognised by its name
        /// from StringResource, as VarietyValue.IsDefault does.
        /// </summary>
        public Expression<Func<VarietyValue, bool>> Predicate
        {
            get
            {
                Expression<Func<VarietyValue, bool>> predicate = PredicateBuilder.Make<VarietyValue>(v => v.VarietyFeatureId == VarietyFeatureId);

                if (ExcludDefaultVarietyValue == true)
                {
                    predicate = predicate.And(v => v.VarietyValueName != StringResource.DefaultVarietyValue);
                }

                return predicate;
            }
        }

        #endregion
    }
}
