/*
 * Database access for variety values: add, update, delete, an existence check, and fetching one
 * value by id or a list by filter. Each call uses a fresh StoreAssistantDataContext, hands
 * exceptions to HandleException, and reports failure through a false or null result. The
 * HandleException override turns one unique key violation into an error message box. As a result,
 * an add or update that breaks that key returns false after the user has been shown the
 * already-exists message.
 */
#region NameSpaces

using System;
using System.Linq;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Properties;

#endregion

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    public class VarietyValueRepository : RepositoryBase
    {
        public VarietyValueRepository()
        {
        }

        #region Event Handlers

        public event EventHandler<VarietyValueAddedEventArgs> VarietyValueAdded;

        public event EventHandler<VarietyValueUpdatedEventArgs> VarietyValueUpdated;

        public event EventHandler<VarietyValueDeletedEventArgs> VarietyValueDeleted;

        #endregion

        #region Public Methods

        /// <summary>
        /// Works on a copy: the caller's value is cloned into a new entity, which is inserted and
        /// submitted, then cloned back through ref so the caller holds the saved state. A unique
        /// key violation on submit lands in the override below and gives false.
        /// </summary>
        public bool AddVarietyValue(ref VarietyValue varietyValue)
        {
            bool ret = false;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                VarietyValue sVarietyValue = new VarietyValue(); sVarietyValue.CloneFrom(ref varietyValue);
                dataContext.VarietyValues.InsertOnSubmit(sVarietyValue);
                dataContext.SubmitChanges();
                varietyValue.CloneFrom( ref sVarietyValue );
                ret = true;
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public bool UpdateVarietyValue(VarietyValue varietyValue)
        {
            bool ret = false;

            if (varietyValue == null)
                throw new System.ArgumentNullException("varietyValue");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // With no row for this id the method returns false and shows nothing. The inner
                // catch handles copy or submit failures such as the unique key violation, and the
                // outer catch handles lookup failures.
                VarietyValue sVarietyValue = dataContext.VarietyValues.Where(f => (f.VarietyValueId == varietyValue.VarietyValueId)).SingleOrDefault();

                if (sVarietyValue != null)
                {
                    try
                    {
                        sVarietyValue.CloneFrom(ref varietyValue);
                        dataContext.SubmitChanges();
                        varietyValue.CloneFrom(ref sVarietyValue);

                        ret = true;
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }

                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public bool DeleteVarietyValue(VarietyValue varietyValue)
        {
            bool ret = false;

            if (varietyValue == null)
                throw new System.ArgumentNullException("varietyValue");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // If the row is already gone, nothing is submitted and the result is false.
                VarietyValue sVarietyValue = dataContext.VarietyValues.Where(f => (f.VarietyValueId == varietyValue.VarietyValueId)).SingleOrDefault();

                if (sVarietyValue != null)
                {
                    try
                    {
                        dataContext.VarietyValues.DeleteOnSubmit(sVarietyValue);
                        dataContext.SubmitChanges();
                        ret = true;
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public bool VarietyValueExists(long varietyValueId)
        {
            bool ret = false;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // The row is fetched and only its presence is kept. More than one match makes
                // SingleOrDefault throw, which is handled and answered with false.
                VarietyValue varietyValue = dataContext.VarietyValues.Where(f => (f.VarietyValueId == varietyValueId)).SingleOrDefault();

                if (varietyValue != null)
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public VarietyValue GetVarietyValue(long varietyValueId)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // A missing row is detected by the message of the exception Single throws and
                // returned as null without calling HandleException.
                VarietyValue varietyValue = dataContext.VarietyValues.Where(u => u.VarietyValueId == varietyValueId).Single();

                return varietyValue;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;

                this.HandleException(ex);
            }
            return null;
        }

        public IList<VarietyValue> GetVarietyValues(VarietyValueFilter varietyValueFilter)
        {
            if (varietyValueFilter == null)
                throw new ArgumentNullException("varietyValueFilter");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // ToList runs the query inside the try, so query errors are caught here. No match
                // gives an empty list, while a handled failure gives null.
                List<VarietyValue> varietyValues = (from v in dataContext.VarietyValues.Where(varietyValueFilter.Predicate) select v).ToList();
                return varietyValues;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;

                this.HandleException(ex);
            }
            return null;
        }

        #endregion

        #region Internal Implementation

        protected override void HandleException(Exception ex)
        {
            // Exceptions whose message starts with this unique key violation text are shown to the
            // user as the already-exists error and are not passed on to the base handler; all
            // other exceptions are.
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_VarietyValues_VarietyValueName_VarietyFeatureId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyValue_VarietyValueName_AlreadyExists, StringResource.Close);
                return;
            }

            base.HandleException(ex);
        }

        public void OnDispose()
        {
        }

        #endregion
    }

}
