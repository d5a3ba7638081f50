/*
 * VarietyValue is a LINQ to SQL entity for one row of dbo.VarietyValues: a short name that belongs
 * to one VarietyFeature. Each property setter acts only on a real change, raising PropertyChanging
 * before the field is written and PropertyChanged after, so a change tracker can see old and new
 * values. The VarietyFeature setter keeps the parent reference, the parent's VarietyValues
 * collection and the VarietyFeatureId key in step. IsValid runs every name in ValidatedProperties
 * through GetValidationError and collects the messages. Instances compare equal by id and sort by
 * name.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

using System.Collections.Generic;

namespace BelraRix.StoreAssistant.Core.Model
{
    [Table(Name = "dbo.VarietyValues")]    
    public class VarietyValue : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<VarietyValue>
    {
        /// <summary>
        /// One shared instance with an empty property name serves every changing event, so
        /// PropertyChanging listeners are not told which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        public const int MinVarietyValueNameLength = 1;
        /// <summary>
        /// The upper bound matches the VarChar(16) width of the VarietyValueName column.
        /// </summary>
        public const int MaxVarietyValueNameLength = 16;

        #region Data Members

        private long _VarietyValueId;
        
        private string _VarietyValueName;
        
        private long _VarietyFeatureId;
        
        /// <summary>
        /// The EntityRef holds the parent feature once it is loaded or assigned; its
        /// HasLoadedOrAssignedValue flag decides whether the raw key may still be set directly.
        /// </summary>
        private EntityRef<VarietyFeature> _VarietyFeature;        

        #endregion

        public VarietyValue()
        {            
            this._VarietyFeature = default(EntityRef<VarietyFeature>);
        }        

        /// <summary>
        /// The database identity generates the id, and AutoSync.OnInsert copies the generated value
        /// back into this property after the insert.
        /// </summary>
        [Column(Storage = "_VarietyValueId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long VarietyValueId
        {
            get
            {
                return this._VarietyValueId;
            }
            set
            {
                // Assigning the same value raises no events, so the entity is not marked as
                // changed.
                if ((this._VarietyValueId != value))
                {
                    this.SendPropertyChanging();
                    this._VarietyValueId = value;
                    this.SendPropertyChanged("VarietyValueId");
                }
            }
        }

        [Column(Storage = "_VarietyValueName", DbType = "VarChar(16) NOT NULL", CanBeNull = false)]
        public string VarietyValueName
        {
            get
            {
                return this._VarietyValueName;
            }
            set
            {
                if ((this._VarietyValueName != value))
                {
                    this.SendPropertyChanging();
                    this._VarietyValueName = value;
                    this.SendPropertyChanged("VarietyValueName");
                }
            }
        }

        #region Association

        [Column(Storage = "_VarietyFeatureId", DbType = "BigInt NOT NULL")]
        public long VarietyFeatureId
        {
            get
            {
                return this._VarietyFeatureId;
            }
            set
            {
                if ((this._VarietyFeatureId != value))
                {
                    // Once the parent reference is loaded or assigned, the key can change only
                    // through the VarietyFeature property; setting it directly would leave the key
                    // and the reference disagreeing, so the setter throws instead.
                    if (this._VarietyFeature.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._VarietyFeatureId = value;
                    this.SendPropertyChanged("VarietyFeatureId");
                }
            }
        }

        [Association(Name = "VarietyFeature_VarietyValue", Storage = "_VarietyFeature", ThisKey = "VarietyFeatureId", OtherKey = "VarietyFeatureId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public VarietyFeature VarietyFeature
        {
            get
            {
                return this._VarietyFeature.Entity;
            }
            set
            {
                VarietyFeature previousValue = this._VarietyFeature.Entity;
                // The block also runs when the same entity is assigned before the reference has
                // been loaded or assigned, so that first assignment still links both sides.
                if (((previousValue != value)
                            || (this._VarietyFeature.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before this value leaves the old parent's
                        // collection, so it no longer points at that parent while the collection
                        // changes.
                        this._VarietyFeature.Entity = null;
                        previousValue.VarietyValues.Remove(this);
                    }
                    this._VarietyFeature.Entity = value;
                    if ((value != null))
                    {
                        value.VarietyValues.Add(this);
                        // The backing field is written directly because the VarietyFeatureId
                        // setter would throw now that the reference is assigned.
                        this._VarietyFeatureId = value.VarietyFeatureId;
                    }
                    else
                    {
                        // A null parent resets the key to 0. With DeleteOnNull in the mapping,
                        // LINQ to SQL deletes the orphaned row on submit.
                        this._VarietyFeatureId = default(long);
                    }
                    this.SendPropertyChanged("VarietyFeature");
                }
            }
        }

        #endregion

        #region Notify Property Changing | Changed

        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        #endregion

        #region CloneFrom

        /// <summary>
        /// The id, name and feature id are copied through the setters, so each raises its
        /// notifications. The VarietyFeatureId setter throws if this instance's feature reference
        /// is already loaded or assigned. The VarietyFeature reference itself is not copied.
        /// </summary>
        public void CloneFrom(ref VarietyValue srcVarietyValue)
        {
            VarietyValueId = srcVarietyValue.VarietyValueId;
            VarietyValueName = srcVarietyValue.VarietyValueName;
            VarietyFeatureId = srcVarietyValue.VarietyFeatureId;
        }

        #endregion

        #region IllegalState

        public bool IsDefault
        {
            get
            {
                // A value is the default when its name equals the default resource string.
                if (VarietyValueName.Equals(StringResource.DefaultVarietyValue))
                    return true;
                return false;
            }

            // Setting false does nothing, so the default flag cannot be cleared this way. Setting
            // true renames the value to the default name.
            set
            {
                //Can't Set Default for already Default.
                if (!value || VarietyValueName.Equals(StringResource.DefaultVarietyValue))
                    return;
                VarietyValueName = StringResource.DefaultVarietyValue;
            }
        }

        #endregion

        #region - Validation -

        /// <summary>
        /// A property is validated only if it is listed here and also handled in the switch of
        /// GetValidationError.
        /// </summary>
        private static readonly string[] ValidatedProperties =
            {
                "VarietyValueName"
            };

        /// <summary>
        /// Name should not be empty.
        /// Name should not contain spaces.
        /// </summary>
        /// <returns></returns>
        private string ValidateVarietyValueName()
        {
            // Checks run in order: empty, then length, then spaces. For example, "" gives the
            // empty message, a 17-character name gives the length message, and "Dry Red" (7
            // characters) passes the length check but fails on its space.
            if (VarietyValueName.IsEmpty())
                return StringResource.Error_VarietyValue_VarietyValueName_Empty;

            string errorMessage = ValidateLength(StringResource.Name, VarietyValueName.Length, MinVarietyValueNameLength,
                                                 MaxVarietyValueNameLength);

            // A null from ValidateLength means the length is within 1 to 16, so only then is the
            // space check made.
            if (errorMessage == null)
            {
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                if (VarietyValueName.ContainsSymbol(symbols))
                    return StringResource.Error_VarietyValue_VarietyValueName_SymbolsPresent;
                return null;
            }
            return errorMessage;
        }

        #region - Validation -

        /// <summary>
        /// Provides error messages for all the business Constraints.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected override string GetValidationError(string propertyName)
        {
            // Property names that are not listed return null at once, so any other property counts
            // as valid.
            if (Array.IndexOf((Array)ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "VarietyValueName":
                    {
                        error = ValidateVarietyValueName();
                        break;
                    }
            }
            return error;
        }
        #endregion
        #endregion
        #region - SetDefaultValues -

        /// <summary>
        /// Has no body; calling it changes nothing.
        /// </summary>
        public void SetDefaultValues()
        {
        }

        #endregion

        /// <summary>
        /// The caller's list is cleared first, so afterwards it holds only this run's messages. The
        /// result is false exactly when at least one message was added.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            //Checking All the Properties which contains Validation.
            errors.Clear();
            string error = null;
            foreach (string propertyName in ValidatedProperties)
            {
                error = GetValidationError(propertyName);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0)
            {
                return false;
            }
            return true;
        }

        #region ToString

        public override string ToString()
        {
            // The name is returned, so bound lists show the value by its name.
            return VarietyValueName;
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Any argument that is null or not a VarietyValue throws ArgumentException. Otherwise the
        /// result comes from string.CompareTo on the two names, which is culture-sensitive.
        /// </summary>
        public int CompareTo(object obj)
        {
            VarietyValue customer = obj as VarietyValue;

            if (customer == null)
                throw new ArgumentException("Object is not VarietyValue");
            
            //Compare them by VarietyValue Name.
            return VarietyValueName.CompareTo(customer.VarietyValueName);
        }

        #endregion

        #region IEquatable<VarietyValue> Members

        /// <summary>
        /// Only the ids are compared; name and feature are ignored. Two values not yet inserted,
        /// both with id 0, are therefore equal.
        /// </summary>
        public bool Equals(VarietyValue other)
        {
            if (other != null && VarietyValueId == other.VarietyValueId)
                return true;
            return false;
        }

        #endregion

        /// <summary>
        /// Has an empty body, so calling it does nothing.
        /// </summary>
        public void OnDispose()
        {
        
        }               
    }
}
