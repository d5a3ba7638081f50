/*
 * Maps a row of the VarietyFeatures table to a LINQ to SQL entity that belongs to one Category and
 * owns a set of VarietyValue rows. Setters raise PropertyChanging and PropertyChanged only on real
 * changes, and the two associations keep both sides of each link in step. Only the name is
 * validated: GetValidationError checks it and IsValid collects the message.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
   [Table(Name = "dbo.VarietyFeatures")]
   public class VarietyFeature : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<VarietyFeature>
   {
      #region Constants to define properties domain requirements such as size, type and length

      public const int MinVarietyFeatureNameLength = 1;
      /// <summary>
      /// Equals the VarChar(16) size of the VarietyFeatureName column.
      /// </summary>
      public const int MaxVarietyFeatureNameLength = 16;

      #endregion

      #region Private Members

      private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

      private long _VarietyFeatureId;
      private string _VarietyFeatureName;
      private long _CategoryId;

      private EntitySet<VarietyValue> _VarietyValues;

      private EntityRef<Category> _Category;

      #endregion

      #region Constructor

      public VarietyFeature()
      {
         // The callbacks run when a value is added to or removed from the set, so each
         // VarietyValue.VarietyFeature back-reference follows the collection.
         _VarietyValues = new EntitySet<VarietyValue>(attach_VarietyValues, detach_VarietyValues);
         _Category = default(EntityRef<Category>);
      }

      #endregion

      #region ORM Associations

      /// <summary>
      /// The database identity column generates the key, and AutoSync.OnInsert copies it into the
      /// entity after insert.
      /// </summary>
      [Column(Storage = "_VarietyFeatureId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY",
         IsPrimaryKey = true, IsDbGenerated = true)]
      public long VarietyFeatureId
      {
         get { return _VarietyFeatureId; }
         set
         {
            if(_VarietyFeatureId != value)
            {
               SendPropertyChanging();
               _VarietyFeatureId = value;
               SendPropertyChanged("VarietyFeatureId");
            }
         }
      }

      [Column(Storage = "_VarietyFeatureName", DbType = "VarChar(16) NOT NULL", CanBeNull = false)]
      public string VarietyFeatureName
      {
         get { return _VarietyFeatureName; }
         set
         {
            if(_VarietyFeatureName != value)
            {
               SendPropertyChanging();
               _VarietyFeatureName = value;
               SendPropertyChanged("VarietyFeatureName");
            }
         }
      }

      [Column(Storage = "_CategoryId", DbType = "BigInt NOT NULL")]
      public long CategoryId
      {
         get { return _CategoryId; }
         set
         {
            if(_CategoryId != value)
            {
               // Once Category is loaded or assigned, setting CategoryId directly throws
               // ForeignKeyReferenceAlreadyHasValueException, so the key can only change through
               // the Category property.
               if(_Category.HasLoadedOrAssignedValue)
                  throw new ForeignKeyReferenceAlreadyHasValueException();
               SendPropertyChanging();
               _CategoryId = value;
               SendPropertyChanged("CategoryId");
            }
         }
      }

      #endregion

      #region Table Relationships

      [Association(Name = "VarietyFeature_VarietyValue", Storage = "_VarietyValues", ThisKey = "VarietyFeatureId",
         OtherKey = "VarietyFeatureId")]
      public EntitySet<VarietyValue> VarietyValues
      {
         get { return _VarietyValues; }
         set { _VarietyValues.Assign(value); }
      }

      /// <summary>
      /// DeleteOnNull makes LINQ to SQL delete this row on submit when its Category is set to null,
      /// for example when it is removed from the category's VarietyFeatures.
      /// </summary>
      [Association(Name = "Category_VarietyFeature", Storage = "_Category", ThisKey = "CategoryId",
         OtherKey = "CategoryId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
      public Category Category
      {
         get { return _Category.Entity; }
         set
         {
            Category tempCategory = _Category.Entity;
            if((tempCategory != value) || (_Category.HasLoadedOrAssignedValue == false))
            {
               SendPropertyChanging();
               if(tempCategory != null)
               {
                  // The reference is cleared before the removal. If the category's callback sets
                  // Category back to null here, the setter sees no change and does not re-enter.
                  _Category.Entity = null;
                  tempCategory.VarietyFeatures.Remove(this);
               }
               _Category.Entity = value;
               if(value != null)
               {
                  value.VarietyFeatures.Add(this);
                  // The key is written to the field, since the CategoryId setter would throw now
                  // that _Category is assigned; null resets the key to 0.
                  _CategoryId = value.CategoryId;
               }
               else
                  _CategoryId = default(long);
               SendPropertyChanged("Category");
            }
         }
      }

      #endregion

      #region INotifyPropertyChanging Members

      [field: NonSerialized]
      public event PropertyChangingEventHandler PropertyChanging;

      protected virtual void SendPropertyChanging()
      {
         if((PropertyChanging != null))
         {
            PropertyChanging(this, emptyChangingEventArgs);
         }
      }

      protected virtual void SendPropertyChanged(String propertyName)
      {
         if((PropertyChanged != null))
         {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
      }

      #endregion

      #region INotifyPropertyChanged Members

      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      private void attach_VarietyValues(VarietyValue entity)
      {
         SendPropertyChanging();
         // Called by the VarietyValues set on add, so the new value points back to this feature.
         entity.VarietyFeature = this;
      }

      private void detach_VarietyValues(VarietyValue entity)
      {
         SendPropertyChanging();
         entity.VarietyFeature = null;
      }

      #endregion Table Relationships

      #region Clone Method

      /// <summary>
      /// Copies the id, the name and CategoryId only, not the Category reference or the
      /// VarietyValues. Setting CategoryId throws if this feature's Category is already loaded or
      /// assigned and the ids differ.
      /// </summary>
      public void CloneFrom(ref VarietyFeature srcVarietyFeature)
      {
         VarietyFeatureId = srcVarietyFeature.VarietyFeatureId;
         VarietyFeatureName = srcVarietyFeature.VarietyFeatureName;
         CategoryId = srcVarietyFeature.CategoryId;
      }

      #endregion

      #region Validation Region

      /// <summary>
      /// Only the name is checked, so IsValid returns at most one message.
      /// </summary>
      private static readonly string[] ValidatedProperties = {"VarietyFeatureName",};

      private string ValidateVarietyFeatureName()
      {
         // An empty name has its own message. Next the length must fall within 1 to 16, and then a
         // space is rejected, so "Shoe Size" fails while "ShoeSize" passes.
         if(VarietyFeatureName.IsEmpty())
         {
            return StringResource.Error_VarietyFeature_VarietyFeatureName_Empty;
         }
         string result = ValidateLength(StringResource.Name, VarietyFeatureName.Length, MinVarietyFeatureNameLength,
            MaxVarietyFeatureNameLength);
         if(result == null)
         {
            List<char> symbols = new List<char>();
            symbols.Add(GlobalUtilities.Space);
            if(VarietyFeatureName.ContainsSymbol(symbols))
               return StringResource.Error_VarietyFeature_VarietyFeatureName_SymbolsPresent;
            else
               return null;
         }
         return result;
      }

      protected override string GetValidationError(string propertyName)
      {
         // Names not in ValidatedProperties return null, so every other property counts as valid.
         if(Array.IndexOf(ValidatedProperties, propertyName) < 0)
            return null;

         string result = null;

         switch(propertyName)
         {
               #region switch propertyName

            case "VarietyFeatureName":
               result = ValidateVarietyFeatureName();
               break;

            #endregion

            default:
               break;
         }

         return result;
      }

      #endregion

      #region Public Methods

      public void SetDefaultValues()
      {
      }

      public override bool IsValid(ref List<string> errors)
      {
         // The caller's list is cleared first, so only this call's message remains.
         errors.Clear();
         string error = null;
         foreach(string propertyName in ValidatedProperties)
         {
            error = GetValidationError(propertyName);
            if(error != null)
               errors.Add(error);
         }

         if(errors.Count != 0)
            return false;
         else
            return true;
      }

      public override string ToString()
      {
         return VarietyFeatureName;
      }

      public int CompareTo(object obj)
      {
         // Null or a non-VarietyFeature argument throws ArgumentException; ordering is by name
         // using culture-sensitive string comparison.
         VarietyFeature feature = obj as VarietyFeature;
         if(feature == null)
            throw new ArgumentException("Object is not VarietyFeature");
         return VarietyFeatureName.CompareTo(feature.VarietyFeatureName);
      }

      public bool Equals(VarietyFeature other)
      {
         // Equality rests on VarietyFeatureId alone, so two unsaved features with id 0 compare
         // equal.
         if(VarietyFeatureId == other.VarietyFeatureId)
            return true;
         return false;
      }

      public void OnDispose()
      {
      }

      #endregion
   }
}
