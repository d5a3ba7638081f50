/*
 * Wraps LINQ to SQL access to the Firms table. Each public method opens its own
 * StoreAssistantDataContext from the inherited ConnectionString, runs one query or submit, and
 * passes any failure to HandleException, so callers get a false, zero or null result instead of an
 * exception. Add, update and delete raise their matching event only after SubmitChanges has
 * succeeded. HandleException is overridden to turn a duplicate firm name and a creation/edition
 * time constraint violation into specific messages before falling back to the base handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Properties;
using System.Data.Linq;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
  public class FirmRepository : RepositoryBase
    {
      #region Constructor(s)
      public FirmRepository()
      {
      }
      #endregion

      #region Events
      public event EventHandler<FirmAddedEventArgs> FirmAdded;
      public event EventHandler<FirmUpdatedEventArgs> FirmUpdated;
      public event EventHandler<FirmDeletedEventArgs> FirmDeleted;
      #endregion

      #region Creational Functions
      /// <summary>
      /// Inserts a copy of the caller's firm rather than the instance itself, then copies the
      /// submitted copy back through ref so the caller ends up holding the values the submit
      /// produced; returns true only when the submit succeeded.
      /// </summary>
      public bool AddFirm(ref Firm firm)
      {
        bool addResult = false;

        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          // The stamps are set on the caller's object before cloning, so the inserted copy carries
          // them.
          firm.CreationDateTime = DateTime.Now;
          firm.EditionDateTime = DateTime.Now;

          Firm clone = new Firm();
          clone.CloneFrom(ref firm);

          dataContext.Firms.InsertOnSubmit(clone);
          dataContext.SubmitChanges();

          firm.CloneFrom(ref clone);

          addResult = true;
          if (FirmAdded != null)
          {
            // Listeners receive the inserted clone, not the caller's instance.
            FirmAdded(this, new FirmAddedEventArgs(clone));
          }
        }
        catch (Exception exception)
        {
          HandleException(exception);
        }
        return addResult;
      }
        #endregion

      #region Updational Function
      /// <summary>
      /// Loads the stored row with the same FirmId, overwrites it with the caller's values and
      /// submits; when no row matches it returns false and raises no event. A null argument throws
      /// before any database work.
      /// </summary>
      public bool UpdateFirm(Firm firm)
      {
        bool updateResult = false;

        if (firm == null)
        {
          throw new ArgumentNullException("firm");
        }

        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          // SingleOrDefault yields null when the id is absent; more than one match throws and is
          // handled by the outer catch.
          Firm updatedFirm = dataContext.Firms.Where(f => f.FirmId == firm.FirmId).SingleOrDefault();
          if (updatedFirm != null)
          {
            try
            {
              // EditionDateTime is refreshed before copying; if the database rejects it against
              // CreationDateTime, HandleException reports the
              // Firms_CK_CreationDateTime_EditionDateTime case.
              firm.EditionDateTime = DateTime.Now;
              updatedFirm.CloneFrom(ref firm);
              dataContext.SubmitChanges();

              // Copying back keeps the caller's object in step with what was submitted.
              firm.CloneFrom(ref updatedFirm);

              updateResult = true;
              if (FirmUpdated != null)
              {
                FirmUpdated(this, new FirmUpdatedEventArgs(firm));
              }
            }
            catch (Exception exception)
            {
              HandleException(exception);
            }
          }
        }
        catch (Exception exception)
        {
          HandleException(exception);
        }

        return updateResult;
      }
        #endregion

      #region Deletional Function
      /// <summary>
      /// Deletes the row whose FirmId matches the argument; the event carries the caller's object,
      /// not the loaded entity.
      /// </summary>
      public bool DeleteFirm(Firm firm)
      {
        bool deleteResult = false;

        if (firm == null)
        {
          throw new ArgumentNullException("firm");
        }

        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          Firm deletedFirm = dataContext.Firms.Where(f => f.FirmId == firm.FirmId).SingleOrDefault();
          if (deletedFirm != null)
          {
            try
            {
              dataContext.Firms.DeleteOnSubmit(deletedFirm);
              dataContext.SubmitChanges();

              deleteResult = true;
              if (FirmDeleted != null)
              {
                FirmDeleted(this, new FirmDeletedEventArgs(firm));
              }
            }
            catch (Exception exception)
            {
              HandleException(exception);
            }
          }
        }
        catch (Exception exception)
        {
          HandleException(exception);
        }
        return deleteResult;
      }
        #endregion

      #region Exist Functions
      /// <summary>
      /// True only when exactly one row has the id; query failures leave the result false.
      /// </summary>
      public bool FirmExists(long firmId)
      {
        bool exists = false;

        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          Firm searchedFirm = dataContext.Firms.Where(f => f.FirmId == firmId).SingleOrDefault();
          if (searchedFirm != null)
          {
            exists = true;
          }
        }
        catch (Exception exception)
        {
          HandleException(exception);
        }
        return exists;
      }
        #endregion

      #region Requisitional Functions
      /// <summary>
      /// Single throws when nothing matches; the catch recognizes that case by its message text and
      /// returns null without reporting it, while other failures are handled and also end in null.
      /// </summary>
      public Firm GetFirm(long firmId)
        {
        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          Firm firm = dataContext.Firms.Where(u => u.FirmId == firmId).Single();
          return firm;
        }
        catch (Exception exception)
        {
          if (exception.Message == "Sequence contains no elements")
          {
            return null;
          }
          else
          {
            HandleException(exception);
          }
        }
        return null;
      }

      /// <summary>
      /// Same lookup by name; more than one firm with the name throws a different message, which is
      /// handled and returns null.
      /// </summary>
      public Firm GetFirm(string firmName)
      {
        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          Firm firm = dataContext.Firms.Where(u => u.FirmName == firmName).Single();
          return firm;
        }
        catch (Exception exception)
        {
          if (exception.Message == "Sequence contains no elements")
          {
            return null;
          }
          else
          {
            HandleException(exception);
          }
        }
        return null;
      }

      /// <summary>
      /// A handled failure returns 0, the same value as an empty table.
      /// </summary>
      public long GetCount()
      {
        long count = 0;

        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          count = dataContext.Firms.Count();
        }
        catch (Exception exception)
        {
          HandleException(exception);
        }

        return count;
      }

      /// <summary>
      /// An empty table yields an empty list; null is returned only after a failure.
      /// </summary>
      public IList<long> GetAllFirmIds()
      {
        StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
        try
        {
          List<long> firmIds = dataContext.Firms.Select(f => f.FirmId).ToList();
          return firmIds;
        }
        catch (Exception exception)
        {
          if (exception.Message == "Sequence contains no elements")
          {
            return null;
          }
          else
          {
            HandleException(exception);
          }
        }
        return null;
      }
        /// <summary>
        /// SingleOrDefault returns null when no firm has the id, so callers get null both for a
        /// missing firm and after a handled failure.
        /// </summary>
        public string GetFirmName(long firmId)
        {
          string firmName = "";

          StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
          try
          {
            firmName = dataContext.Firms.Where(f => f.FirmId == firmId).Select(f => f.FirmName).SingleOrDefault();
            return firmName;
          }
          catch (Exception exception)
          {
            if (exception.Message == "Sequence contains no elements")
            {
              return null;
            }
            else
            {
              HandleException(exception);
            }
          }
          return null;
        }
        /// <summary>
        /// Applies the filter's predicate as the query's Where clause; a filter matching nothing
        /// gives an empty list, and the identity Select does not change the rows.
        /// </summary>
        public IList<Firm> GetFirms(FirmFilter filter)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                List<Firm> firm = dataContext.Firms.Where(filter.Predicate).Select(f => f).ToList();
                  return firm;
                }
                catch (Exception exception)
                {
                    if (exception.Message == "Sequence contains no elements")
                    {
                        return null;
                    }
                    else
                    {
                        HandleException(exception);
                    }
                }
                return null;
            }
      #endregion

      #region Overridden functions
      /// <summary>
      /// Matches on the database error text: the unique key on FirmName shows an error box with a
      /// close button, the creation/edition time check builds a message from string resources, and
      /// anything else goes to the base handler.
      /// </summary>
      protected override void HandleException(Exception ex)
      {
        if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Firms_FirmName'"))
        {
          MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_FirmName_AlreadyExists, StringResource.Close);
        }
        else if (ex.Message.Contains("Firms_CK_CreationDateTime_EditionDateTime"))
        {
          ExceptionExtension.ReportException(ex, StringResource.Firm + GlobalUtilities.Space + StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
        }
        else
        {
          base.HandleException(ex);
        }
      }
        #endregion

      #region OnDispose
      /// <summary>
      /// Holds nothing to release, since every method creates its own data context.
      /// </summary>
      public void OnDispose()
      {
      }
      #endregion

    }
}
