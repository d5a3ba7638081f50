/*
 * Event argument types that pass a single VarietyFeature to handlers of added, updated and deleted
 * events; the constructor assigns the only property, and its private setter keeps it fixed
 * afterwards.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class VarietyFeatureAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The feature is stored without a null check; the Updated and Deleted types follow the
        /// same pattern with their own property names.
        /// </summary>
        public VarietyFeatureAddedEventArgs(VarietyFeature newVarietyFeature)
        {
            this.NewVarietyFeature = newVarietyFeature;
        }

        public VarietyFeature NewVarietyFeature
        {
            get;
            private set;
        }
    }

    public class VarietyFeatureUpdatedEventArgs : EventArgs
    {
        public VarietyFeatureUpdatedEventArgs(VarietyFeature updatedVarietyFeature)
        {
            this.UpdatedVarietyFeature = updatedVarietyFeature;
        }

        public VarietyFeature UpdatedVarietyFeature
        {
            get;
            private set;
        }
    }

    public class VarietyFeatureDeletedEventArgs : EventArgs
    {
        public VarietyFeatureDeletedEventArgs(VarietyFeature deletedVarietyFeature)
        {
            this.DeletedVarietyFeature = deletedVarietyFeature;
        }

        public VarietyFeature DeletedVarietyFeature
        {
            get;
            private set;
        }
    }
}
