/*
 * Maps one row of dbo.Users onto a LINQ to SQL entity that reports its own changes. Each column
 * setter compares first and, only when the value differs, raises PropertyChanging, stores the
 * field and then raises PropertyChanged with the property name, so a DataContext's change tracker
 * and any bound view see the edit while setting an equal value raises nothing. CloneFrom copies
 * the columns through those same setters, so a tracked target records the copy as edits. Equals
 * and ToString rest on UserId and UserName alone.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class User
    /// <summary>
    /// User row in dbo.Users: the log-on name and password, the rights, and what the user last
    /// worked with (firm and working mode).
    /// </summary>
    [Table(Name = "dbo.Users")]
    public class User : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<User>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        #endregion

        #region Fields
        /// <summary>
        /// These are the Storage fields named in the Column attributes; LINQ to SQL fills them
        /// directly when it reads a row, so loading raises no change events.
        /// </summary>
        private long _UserId;
        private string _UserName;
        private string _Password;
        private bool _IsAdministrator;
        private long? _LastUsedFirmId;
        private string _LastUsedWorkingMode;
        private DateTime _CreationDateTime;
        private DateTime _EditionDateTime;
        #endregion

        #region Properties
        /// <summary>
        /// User Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_UserId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long UserId
        {
            get { return _UserId; }
            // On a new user this stays 0 until SubmitChanges inserts the row; AutoSync.OnInsert
            // then reads the database identity back into the field.
            set
            {
                if (_UserId != value)
                {
                    // Raised before the field changes so a tracker can take its copy of the old
                    // values first.
                    this.SendPropertyChanging();
                    this._UserId = value;
                    this.SendPropertyChanged("UserId");
                }
            }
        }

        /// <summary>
        /// Nothing in this class holds the name to the 32 characters of the column.
        /// </summary>
        [Column(Storage = "_UserName", DbType = "VarChar(32) NOT NULL", CanBeNull = false)]
        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (_UserName != value)
                {
                    this.SendPropertyChanging();
                    this._UserName = value;
                    this.SendPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Kept as entered; ChangePassword limits it to 16 characters.
        /// </summary>
        [Column(Storage = "_Password", DbType = "VarChar(16) NOT NULL", CanBeNull = false)]
        public string Password
        {
            get { return _Password; }
            set
            {
                if (_Password != value)
                {
                    this.SendPropertyChanging();
                    this._Password = value;
                    this.SendPropertyChanged("Password");
                }
            }
        }

        [Column(Storage = "_IsAdministrator", DbType = "Bit NOT NULL")]
        public bool IsAdministrator
        {
            get { return _IsAdministrator; }
            set
            {
                if (_IsAdministrator != value)
                {
                    this.SendPropertyChanging();
                    this._IsAdministrator = value;
                    this.SendPropertyChanged("IsAdministrator");
                }
            }
        }

        /// <summary>
        /// The firm loaded at the next log-on; null when there is none, for example after that
        /// firm was deleted.
        /// </summary>
        [Column(Storage = "_LastUsedFirmId", DbType = "BigInt")]
        public long? LastUsedFirmId
        {
            get { return _LastUsedFirmId; }
            set
            {
                // Lifted comparison on long?: null against 5 is unequal and raises the events,
                // while null against null is equal and raises none.
                if (_LastUsedFirmId != value)
                {
                    this.SendPropertyChanging();
                    this._LastUsedFirmId = value;
                    this.SendPropertyChanged("LastUsedFirmId");
                }
            }
        }

        /// <summary>
        /// StringResource.WorkingModeNormal or StringResource.WorkingModeAdvance.
        /// </summary>
        [Column(Storage = "_LastUsedWorkingMode", DbType = "VarChar(16) NOT NULL", CanBeNull = false)]
        public string LastUsedWorkingMode
        {
            // Stored as plain text, so the value must match the resource string exactly to be
            // recognised later.
            get { return _LastUsedWorkingMode; }
            set
            {
                if (_LastUsedWorkingMode != value)
                {
                    this.SendPropertyChanging();
                    this._LastUsedWorkingMode = value;
                    this.SendPropertyChanged("LastUsedWorkingMode");
                }
            }
        }

        [Column(Storage = "_CreationDateTime", DbType = "DateTime NOT NULL")]
        public DateTime CreationDateTime
        {
            get { return _CreationDateTime; }
            set
            {
                if (_CreationDateTime != value)
                {
                    this.SendPropertyChanging();
                    this._CreationDateTime = value;
                    this.SendPropertyChanged("CreationDateTime");
                }
            }
        }

        [Column(Storage = "_EditionDateTime", DbType = "DateTime NOT NULL")]
        public DateTime EditionDateTime
        {
            get { return _EditionDateTime; }
            set
            {
                if (_EditionDateTime != value)
                {
                    this.SendPropertyChanging();
                    this._EditionDateTime = value;
                    this.SendPropertyChanged("EditionDateTime");
                }
            }
        }
        #endregion

        #region Events
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // The shared arguments carry an empty name, which tells listeners that any
                // property may be about to change.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // A new argument object is built each time because it carries the name of the
                // property just changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given User onto this instance.
        /// </summary>
        /// <param name="srcUser">User to be copied.</param>
        public void CloneFrom(ref User srcUser)
        {
            // UserId is copied first; on a target already tracked by a context this changes its
            // key, and each later setter raises events only for columns that differ from the
            // source.
            this.UserId = srcUser.UserId;
            this.UserName = srcUser.UserName;
            this.Password = srcUser.Password;
            this.IsAdministrator = srcUser.IsAdministrator;
            this.LastUsedFirmId = srcUser.LastUsedFirmId;
            this.LastUsedWorkingMode = srcUser.LastUsedWorkingMode;
            this.CreationDateTime = srcUser.CreationDateTime;
            this.EditionDateTime = srcUser.EditionDateTime;
        }

        /// <summary>
        /// Checks whether the user may do administrative work, such as editing items or seeing
        /// purchase prices.
        /// </summary>
        public bool HasAdministrativeRights()
        {
            // Only the stored flag decides; no firm or working mode is taken into account.
            return this.IsAdministrator;
        }
        #endregion

        #region Base Overrides
        /// <summary>
        /// Gets the String that represents this User.
        /// </summary>
        /// <returns>The UserName.</returns>
        public override string ToString()
        {
            // UserName is null on a freshly built User until it is set, so the result can be null.
            return this.UserName;
        }
        #endregion

        #region Interfaces Impl
        /// <summary>
        /// Two unsaved users both have UserId 0 and therefore compare equal here, whatever their
        /// names.
        /// </summary>
        public bool Equals(User other)
        {
            // Identity is UserId alone.
            if (this.UserId == other.UserId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
    #endregion
}
