/*
 * Holds one variety feature, the values offered for it, and the value currently chosen, for
 * binding in a selection list. Each property only reads or writes its public backing field, so the
 * fields and the properties can be used interchangeably. CompareTo orders instances by feature
 * name, so a list of them can be sorted alphabetically by feature.
 */
using System;
using System.Collections.ObjectModel;

namespace BelraRix.StoreAssistant.Core.Helper
{
    public class VarietyFeatureValueSelection : IComparable
    {
        public Model.VarietyFeature _varietyFeature;
        public Model.VarietyValue _selectedVarietyValue;
        public ObservableCollection<Model.VarietyValue> _varietyValues = new ObservableCollection<Model.VarietyValue>();

        public VarietyFeatureValueSelection()
        {
        }

        public string VarietyFeatureName
        {
            get
            {
                // Null-safe: the name is null until a feature is assigned.
                if (_varietyFeature != null)
                    return _varietyFeature.VarietyFeatureName;
                else
                    return null;
            }
        }

        public Model.VarietyFeature VarietyFeature
        {
            get
            {
                return _varietyFeature;
            }
            set
            {
                _varietyFeature = value;
            }
        }

        public ObservableCollection<Model.VarietyValue> VarietyValueList
        {
            get
            {
                return _varietyValues;
            }
            set {
                _varietyValues = value;
            }
        }

        public Model.VarietyValue SelectedVarietyValue
        {
            get
            {
                return _selectedVarietyValue;
            }
            set 
            {
                _selectedVarietyValue = value;
            }
        }

        public ObservableCollection<Model.VarietyValue> GetVarietyValues()
        {
            // Returns the same collection instance that VarietyValueList exposes, not a copy.
            return _varietyValues;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // A null argument or any other type ends in the ArgumentException below. If either
            // side has a null VarietyFeature or a null name, the comparison throws
            // NullReferenceException.
            VarietyFeatureValueSelection varFeat = obj as VarietyFeatureValueSelection;
            if(varFeat==null)
                throw new ArgumentException("Object is not of type VarietyFeatureValueSelection");
            return this.VarietyFeature.VarietyFeatureName.CompareTo(varFeat.VarietyFeature.VarietyFeatureName);
        }

        #endregion
    }
}
