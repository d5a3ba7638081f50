/*
 * Backs a screen that lists one category's variety features, leaving out its default feature, and
 * the values of the selected feature, leaving out the default value. Selecting a feature reloads
 * the value list. The six commands open detail dialogs, or delete after a confirmation. A delete
 * is refused while a value appears in any distribution row of the category's lots. Adding or
 * deleting a feature also rewrites the value-id combinations stored on those rows, and repository
 * events keep the feature list in step. ParentViewModel must be a CategoryViewModel, because its
 * CategoryId scopes the feature list and every walk over items and lots.
 */
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Relies on WorkspaceViewModel for ParentViewModel and OnPropertyChanged, which every reload
    /// and selection change goes through.
    /// </summary>
    public class VarietyListViewModel : WorkspaceViewModel
    {
        #region Data

        /// <summary>
        /// Supplies every repository used here, including the feature repository whose events the
        /// constructor subscribes to.
        /// </summary>
        readonly RepositoryManager _repositoryManager;
        /// <summary>
        /// Backing list for VarietyFeatureList. Each reload replaces it with a new collection, so
        /// bindings follow the raised property change rather than the old instance.
        /// </summary>
        ObservableCollection<VarietyFeature> _varietyFeatures = new ObservableCollection<VarietyFeature>();
        /// <summary>
        /// Holds the selected feature's values. It is rebuilt whenever the selection changes, the
        /// same way as _varietyFeatures.
        /// </summary>
        ObservableCollection<VarietyValue> _varietyValues = new ObservableCollection<VarietyValue>();
        VarietyFeatureFilter _varietyFeatureFilter = new VarietyFeatureFilter();
        VarietyValueFilter _varietyValueFilter = new VarietyValueFilter();

        /// <summary>
        /// The current feature. Setting it through SelectedVarietyFeature reloads _varietyValues
        /// and decides whether a value can be added.
        /// </summary>
        VarietyFeature _selectedVarietyFeature;
        VarietyValue _selectedVarietyValue;

        /// <summary>
        /// Each command is built on the first read of its property and reused afterwards, so every
        /// binding gets the same instance.
        /// </summary>
        RelayCommand _newVarietyFeatureCommand;
        RelayCommand _editVarietyFeatureCommand;
        RelayCommand _deleteVarietyFeatureCommand;

        RelayCommand _newVarietyValueCommand;
        RelayCommand _editVarietyValueCommand;
        RelayCommand _deleteVarietyValueCommand;

        #endregion

        #region Constructor

        public VarietyListViewModel(RepositoryManager repositoryManager)
        {
            // Fails here at construction rather than at the first repository call.
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // These handlers keep _varietyFeatures in step with the add, update and delete events
            // raised by the feature repository.
            _repositoryManager.VarietyFeatureRepository.VarietyFeatureAdded +=
                (sender, e) => OnVarietyFeatureAddition(sender, e);

            _repositoryManager.VarietyFeatureRepository.VarietyFeatureUpdated +=
                (sender, e) => OnVarietyFeatureUpdated(sender, e);

            _repositoryManager.VarietyFeatureRepository.VarietyFeatureDeleted +=
                (sender, e) => OnVarietyFeatureDeleted(sender, e);
        }

        #endregion

        #region ICommand Members

        public ICommand NewVarietyFeatureCommand
        {
            get
            {
                // No can-execute predicate is given, so this command stays enabled;
                // NewVarietyFeature checks the feature limit itself and shows a message instead.
                return _newVarietyFeatureCommand ?? (_newVarietyFeatureCommand = new RelayCommand(
                    param => this.NewVarietyFeature()
                    ));
            }
        }

        public ICommand EditVarietyFeatureCommand
        {
            get
            {
                return _editVarietyFeatureCommand ?? (_editVarietyFeatureCommand = new RelayCommand(
                    param => this.EditVarietyFeature(), param => this.CanEditVarietyFeature()));
            }
        }

        public ICommand DeleteVarietyFeatureCommand
        {
            get
            {
                return _deleteVarietyFeatureCommand ?? (_deleteVarietyFeatureCommand = new RelayCommand(
                    param => this.DeleteVarietyFeature(), param => this.CanDeleteVarietyFeature()));
            }
        }

        public ICommand NewVarietyValueCommand
        {
            get
            {
                // A new value needs a selected feature to attach to, so the command stays disabled
                // until one is chosen.
                return _newVarietyValueCommand ?? (_newVarietyValueCommand = new RelayCommand(
                    param => this.NewVarietyValue(), param => this.CanAddVarietyValue()));
            }
        }

        public ICommand EditVarietyValueCommand
        {
            get
            {
                return _editVarietyValueCommand ?? (_editVarietyValueCommand = new RelayCommand(
                    param => this.EditVarietyValue(), param => this.CanEditVarietyValue()));
            }
        }

        public ICommand DeleteVarietyValueCommand
        {
            get
            {
                return _deleteVarietyValueCommand ?? (_deleteVarietyValueCommand = new RelayCommand(
                    param => this.DeleteVarietyValue(), param => this.CanDeleteVarietyValue()));
            }
        }

        #endregion

        #region Methods

        private bool CanEditVarietyFeature()
        {
            if (this.SelectedVarietyFeature == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Needs a selection and at least two listed features. With one listed, Count is 1 and this
        /// returns false, so this command never removes the last listed feature.
        /// </summary>
        private bool CanDeleteVarietyFeature()
        {
            if (this.SelectedVarietyFeature == null)
            {
                return false;
            }
            else
            {
                if (this.VarietyFeatureList.Count > 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private bool CanAddVarietyValue()
        {
            if (this.SelectedVarietyFeature == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CanEditVarietyValue()
        {
            if (this.SelectedVarietyValue == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CanDeleteVarietyValue()
        {
            if (this.SelectedVarietyValue == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Reloads the feature by id, so the check uses its stored values rather than the copy held
        /// in the list. Default values are skipped, so a reference to the default value alone does
        /// not block deletion. The loop stops at the first non-default value found in use. A
        /// feature that is no longer stored counts as unused.
        /// </summary>
        private bool IsVarietyFeatureInUse(VarietyFeature varietyFeature)
        {
            bool isVarietyFeatureInUse = false;
            VarietyFeature newVarietyFeature = _repositoryManager.VarietyFeatureRepository.GetVarietyFeature(varietyFeature.VarietyFeatureId);

            if (newVarietyFeature != null)
            {
                foreach (VarietyValue varietyValue in newVarietyFeature.VarietyValues)
                {
                    if (!varietyValue.IsDefault)
                    {
                        if (IsVarietyValueInUse(varietyValue))
                        {
                            isVarietyFeatureInUse = true;
                            break;
                        }
                    }
                }
            }

            return isVarietyFeatureInUse;
        }

        /// <summary>
        /// Scans every lot of every item in the parent category and returns true at the first
        /// distribution row whose combination contains the value id. The flag and the breaks at
        /// each level unwind the nested loops. IsDefault is left unset on the filter here. Each lot
        /// costs one repository query, so the work grows with items times lots.
        /// </summary>
        private bool IsVarietyValueInUse(VarietyValue varietyValue)
        {
            bool isVarietyValueInUse = false;
            // The cast throws if ParentViewModel is not a CategoryViewModel.
            Category parentCategory = _repositoryManager.CategoryRepository.GetCategory(((CategoryViewModel)ParentViewModel).CategoryId);

            // With no stored parent category nothing is scanned, and the value counts as unused.
            if (parentCategory != null)
            {
                foreach (Item item in parentCategory.Items)
                {
                    foreach (Lot lot in item.Lots)
                    {
                        ItemVarietyDistributionDetailFilter newFilter = new ItemVarietyDistributionDetailFilter();
                        newFilter.LotId = lot.LotId;

                        List<ItemVarietyDistributionDetail> itemVarietyDistributionDetailList =
                            _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetails(newFilter).ToList();

                        foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in itemVarietyDistributionDetailList)
                        {
                            List<long> varietyValueIdList = itemVarietyDistributionDetail.VarietyValueCombination;

                            if (varietyValueIdList.Contains(varietyValue.VarietyValueId))
                            {
                                isVarietyValueInUse = true;
                                break;
                            }
                        }

                        if (isVarietyValueInUse)
                        {
                            break;
                        }
                    }

                    if (isVarietyValueInUse)
                    {
                        break;
                    }
                }
            }

            return isVarietyValueInUse;
        }

        /// <summary>
        /// Gives every variety row of every lot in the parent category an id for the newly
        /// added feature's default value. The other ids are kept in the category's sorted feature
        /// order. It must run after the default value has been stored, otherwise the Single lookup
        /// finds nothing.
        /// </summary>
        private void UpdateItemVarietyDistributionsAfterAddingVarietyFeature(VarietyFeature addedVarietyFeature)
        {
            Category parentCategory = _repositoryManager.CategoryRepository.GetCategory(((CategoryViewModel)ParentViewModel).CategoryId);

            if (parentCategory != null)
            {
                // The sorted order decides where each feature's id lands in the rebuilt
                // combination.
                List<VarietyFeature> varietyFeatureList = parentCategory.VarietyFeatures.ToList();
                varietyFeatureList.BubbleSort();

                foreach (Item item in parentCategory.Items)
                {
                    foreach (Lot lot in item.Lots)
                    {
                        ItemVarietyDistributionDetailFilter newFilter = new ItemVarietyDistributionDetailFilter();
                        newFilter.LotId = lot.LotId;
                        // Only the variety rows are rebuilt; the default row keeps no combination.
                        newFilter.IsDefault = false;

                        List<ItemVarietyDistributionDetail> itemVarietyDistributionDetailList =
                            _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetails(newFilter).ToList();

                        // Example: sorted features A, B, C, with C the one just added. A row
                        // holding [11, 22], where 11 is a value of A and 22 a value of B, and C's
                        // default value is 99, becomes [11, 22, 99]. If C sorted first, the row
                        // would become [99, 11, 22]. Ids that belong to none of the category's
                        // features are dropped.
                        foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in itemVarietyDistributionDetailList)
                        {
                            //Gettinng variety value combination
                            List<long> varietyValueCombination = itemVarietyDistributionDetail.VarietyValueCombination;

                            //Initialising newVarietyValueCombination
                            List<long> newVarietyValueCombination = new List<long>();

                            //For every Variety Feature
                            foreach (VarietyFeature varietyFeature in varietyFeatureList)
                            {
                                //if any variety feature in Varietyfeature list of Category matches with newly added variety feature
                                if (varietyFeature.Equals(addedVarietyFeature))
                                {
                                    //Getting Default Variety Value for added variety feature
                                    try
                                    {
                                        // Single throws when the feature has no default value or
                                        // more than one; the catch then leaves the row without an
                                        // id for this feature.
                                        VarietyValue defaultVarietyValue = varietyFeature.VarietyValues.Where(v => v.IsDefault).Single();
                                        newVarietyValueCombination.Add(defaultVarietyValue.VarietyValueId);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                //For every variety value in any other variety feature
                                else
                                {
                                    // Only the first of this feature's values found in the old
                                    // combination is taken, so a rebuilt row holds at most one id
                                    // per feature.
                                    foreach (VarietyValue varietyValue in varietyFeature.VarietyValues)
                                    {
                                        //Checking if the variety value matches with any variety value ID in variety value combination for
                                        //item variety distribution detail
                                        if (varietyValueCombination.Contains(varietyValue.VarietyValueId))
                                        {
                                            //Creating new variety value combination
                                            newVarietyValueCombination.Add(varietyValue.VarietyValueId);

                                            //Breaking out of this loop once the match is found
                                            break;
                                        }
                                    }
                                }
                            }

                            if (!varietyValueCombination.Equals(newVarietyValueCombination))
                            {
                                itemVarietyDistributionDetail.VarietyValueCombination = newVarietyValueCombination;
                                _repositoryManager.ItemVarietyDistributionDetailRepository.UpdateItemVarietyDistributionDetail(itemVarietyDistributionDetail);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the deleted feature's value ids from every lot's variety rows in the
        /// parent category. The feature's values must still be loaded on deletedVarietyFeature, so
        /// this has to run before the repository delete.
        /// </summary>
        private void UpdateItemVarietyDistributionsAfterDeletingVarietyFeature(VarietyFeature deletedVarietyFeature)
        {
            Category parentCategory = _repositoryManager.CategoryRepository.GetCategory(((CategoryViewModel)ParentViewModel).CategoryId);

            if (parentCategory != null)
            {
                // The category's features are sorted here the same way as when a feature is added.
                List<VarietyFeature> varietyFeatureList = parentCategory.VarietyFeatures.ToList();
                varietyFeatureList.BubbleSort();

                foreach (Item item in parentCategory.Items)
                {
                    foreach (Lot lot in item.Lots)
                    {
                        ItemVarietyDistributionDetailFilter newFilter = new ItemVarietyDistributionDetailFilter();
                        newFilter.LotId = lot.LotId;
                        // Only the variety rows lose the ids; the default row has none.
                        newFilter.IsDefault = false;

                        List<ItemVarietyDistributionDetail> itemVarietyDistributionDetailList =
                            _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetails(newFilter).ToList();

                        // Example: a row [11, 22, 33], where 33 is a value of the deleted feature,
                        // becomes [11, 22]. The remaining ids are copied in sequence, so their
                        // order is kept.
                        foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in itemVarietyDistributionDetailList)
                        {
                            //Gettinng variety value combination
                            List<long> varietyValueCombination = itemVarietyDistributionDetail.VarietyValueCombination;

                            //Initialising newVarietyValueCombination
                            List<long> newVarietyValueCombination = new List<long>();

                            //For every Variety Value Id in Variety value combination for 
                            //item variety Distribution details
                            foreach (long varietyValueId in varietyValueCombination)
                            {
                                //Trying to get deleted variety value
                                try
                                {
                                    VarietyValue varietyValue = deletedVarietyFeature.VarietyValues.Where(v => v.VarietyValueId == varietyValueId).FirstOrDefault();

                                    // FirstOrDefault returns null when the deleted feature has no
                                    // value with this id, so only those ids are kept.
                                    if (varietyValue == null)
                                    {
                                        newVarietyValueCombination.Add(varietyValueId);
                                    }
                                }
                                catch (Exception)
                                {
                                    // If the deleted feature's values can't be read, the id is
                                    // kept rather than dropped.
                                    newVarietyValueCombination.Add(varietyValueId);
                                }
                            }

                            if (!varietyValueCombination.Equals(newVarietyValueCombination))
                            {
                                itemVarietyDistributionDetail.VarietyValueCombination = newVarietyValueCombination;
                                _repositoryManager.ItemVarietyDistributionDetailRepository.UpdateItemVarietyDistributionDetail(itemVarietyDistributionDetail);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on each lot of the parent category that has no non-default distribution row yet.
        /// It copies the lot's first default row into a new row whose combination holds only the
        /// given value id, carrying over LotId, QuantityOrdered and QuantitySold. The bill lines of
        /// that default row are then pointed at the new row. Lots that already have non-default
        /// rows are left alone; the following combination rebuild extends those rows instead.
        /// </summary>
        private void TransferStockInfoDefaultToNonDefault(ref VarietyValue defaultVarietyValue)
        {
            Category parentCategory = _repositoryManager.CategoryRepository.GetCategory(((CategoryViewModel)ParentViewModel).CategoryId);

            if (parentCategory != null)
            {
                List<VarietyFeature> varietyFeatureList = parentCategory.VarietyFeatures.ToList();
                varietyFeatureList.BubbleSort();

                foreach (Item item in parentCategory.Items)
                {
                    foreach (Lot lot in item.Lots)
                    {
                        ItemVarietyDistributionDetailFilter fil = new ItemVarietyDistributionDetailFilter();
                        fil.LotId = lot.LotId;

                        //Getting only non default variety list
                        fil.IsDefault = false;
                        // Counts this lot's rows with IsDefault false. Zero means the lot is so
                        // far tracked only by default rows.
                        int nonDefaultVarietyCount = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionCount(fil);

                        //If non default variety list is empty
                        if (nonDefaultVarietyCount <= 0)
                        {
                            //Getting only default variety details list
                            fil.IsDefault = true;
                            // The same filter is reused with IsDefault switched to true, so this
                            // fetches the lot's default rows. Only the first one is used below.
                            IList<ItemVarietyDistributionDetail> defaultVarietyDetailList = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetails(fil);

                            // A lot with neither kind of row gets no new row.
                            if (defaultVarietyDetailList.Count > 0)
                            {
                                ItemVarietyDistributionDetail newItemVarietyDistributDetail = new ItemVarietyDistributionDetail();
                                newItemVarietyDistributDetail.LotId = defaultVarietyDetailList.First().LotId;
                                newItemVarietyDistributDetail.QuantityOrdered = defaultVarietyDetailList.First().QuantityOrdered;
                                newItemVarietyDistributDetail.QuantitySold = defaultVarietyDetailList.First().QuantitySold;

                                List<long> addedVarietyValueIdList = new List<long>();
                                // The combination starts with only the new default value id.
                                // NewVarietyFeature then calls
                                // UpdateItemVarietyDistributionsAfterAddingVarietyFeature, which
                                // rebuilds it against the sorted feature list.
                                addedVarietyValueIdList.Add(defaultVarietyValue.VarietyValueId);

                                newItemVarietyDistributDetail.VarietyValueCombination = addedVarietyValueIdList;

                                bool isItemVarietyDistributionDetailAdded =
                                    _repositoryManager.ItemVarietyDistributionDetailRepository.AddItemVarietyDistributionDetail(ref newItemVarietyDistributDetail);

                                // Bill lines move only when the new row was stored, so a failed
                                // add leaves them on the default row.
                                if (isItemVarietyDistributionDetailAdded)
                                {
                                    foreach (BillItemDetail billItemDetail in defaultVarietyDetailList.First().BillItemDetails)
                                    {
                                        // Each bill line of the first default row gets the new
                                        // row's id and is saved through the bill repository.
                                        BillItemDetail newBillItemDetail = billItemDetail;
                                        newBillItemDetail.ItemVarietyDistributionDetailId = newItemVarietyDistributDetail.ItemVarietyDistributionDetailId;
                                        _repositoryManager.BillItemDetailRepository.UpdateBillItemDetail(newBillItemDetail);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the detail dialog for a new feature in the parent category. If the dialog's view
        /// model no longer reports the feature as new, it stores a default value for the feature,
        /// moves stock of default-only lots onto that value and inserts the value into every
        /// existing combination. The count checked against MaxAllowedVarietyFeatures is of listed
        /// features, which leave out the category's default feature.
        /// </summary>
        public void NewVarietyFeature()
        {
            if (this.VarietyFeatureList.Count < GlobalUtilities.MaxAllowedVarietyFeatures)
            {
                VarietyFeature newVarietyFeature = new VarietyFeature();
                newVarietyFeature.CategoryId = ((CategoryViewModel)ParentViewModel).CategoryId;

                // Passed by ref, so the VarietyFeatureId read after the dialog is whatever the
                // view model left in newVarietyFeature.
                VarietyFeatureViewModel varietyFeatureViewModel = new VarietyFeatureViewModel(ref newVarietyFeature, _repositoryManager);
                varietyFeatureViewModel.ParentViewModel = this;

                NavigationActions.ShowVarietyFeatureDetailsDialog(varietyFeatureViewModel);

                // The follow-up storage steps run only when the view model no longer reports the
                // feature as new; otherwise nothing more is stored.
                if (!varietyFeatureViewModel.IsNewVarietyFeature)
                {
                    //Adding variety value
                    VarietyValue newVarietyValue = new VarietyValue();
                    newVarietyValue.VarietyFeatureId = newVarietyFeature.VarietyFeatureId;
                    newVarietyValue.VarietyValueName = StringResource.DefaultVarietyValue;

                    // The value is stored before any row refers to it, so its VarietyValueId is
                    // set when it is copied into combinations.
                    bool isVarietyValueAdded = _repositoryManager.VarietyValueRepository.AddVarietyValue(ref newVarietyValue);

                    if (isVarietyValueAdded)
                    {
                        // Runs only when the default value was stored, because the new rows take
                        // that value's id.
                        TransferStockInfoDefaultToNonDefault(ref newVarietyValue);
                    }

                    // Runs even when the default value was not stored. The Single lookup then
                    // finds no default, and rows get no id for this feature.
                    UpdateItemVarietyDistributionsAfterAddingVarietyFeature(newVarietyFeature);
                }
                // Disposed whether or not the feature was saved.
                varietyFeatureViewModel.Dispose();
            }
            else
            {
                // The message is built from two resource parts with the limit between them.
                MessageBoxInvoker.Instance.ShowInformation(StringResource.Info_VarietyFeature_LimitExceeded1 + GlobalUtilities.Space
                    + GlobalUtilities.MaxAllowedVarietyFeatures.ToString() + GlobalUtilities.Space + StringResource.Info_VarietyFeature_LimitExceeded2, StringResource.Close);
            }
        }

        public void EditVarietyFeature()
        {
            if (this.SelectedVarietyFeature != null)
            {
                // Edits a fresh copy loaded by id, not the list's object. The list reloads through
                // OnVarietyFeatureUpdated when the repository raises VarietyFeatureUpdated.
                VarietyFeature varietyFeature = _repositoryManager.VarietyFeatureRepository.GetVarietyFeature(this.SelectedVarietyFeature.VarietyFeatureId);

                VarietyFeatureViewModel varietyFeatureViewModel = new VarietyFeatureViewModel(ref varietyFeature, _repositoryManager);
                varietyFeatureViewModel.ParentViewModel = this;
                NavigationActions.ShowVarietyFeatureDetailsDialog(varietyFeatureViewModel);
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyFeature_List_NoVarietyFeatureSelected, StringResource.Close);
            }
        }

        public void DeleteVarietyFeature()
        {
            if (this.SelectedVarietyFeature != null)
            {
                VarietyFeature selectedVarietyFeature = this.SelectedVarietyFeature;

                // Checked before the confirmation, so the user is never asked to confirm a delete
                // that would be refused.
                if (!IsVarietyFeatureInUse(selectedVarietyFeature))
                {
                    CustomMessageBoxHelper.MessageBoxResult result;

                    StringBuilder consequence = new StringBuilder();
                    // The confirmation shows the feature's ToString text as the consequence.
                    consequence.Append(selectedVarietyFeature.ToString());

                    result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_VarietyFeature_Delete, StringResource.Selected_VarietyFeatures, consequence.ToString());

                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        UpdateItemVarietyDistributionsAfterDeletingVarietyFeature(selectedVarietyFeature);
                        // The list entry is removed by OnVarietyFeatureDeleted when the repository
                        // raises VarietyFeatureDeleted, not here.
                        _repositoryManager.VarietyFeatureRepository.DeleteVarietyFeature(selectedVarietyFeature);
                    }

                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyFeature_List_FeatureInUse, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyFeature_List_NoVarietyFeatureSelected, StringResource.Close);
            }
        }

        public void UpdateVarietyFeatureList()
        {
            if (_varietyFeatures != null)
            {
                // Clearing first empties anything still bound to the old collection. With no
                // ParentViewModel, the list is only cleared and no property change is raised.
                _varietyFeatures.Clear();
            }

            if (ParentViewModel != null)
            {
                VarietyFeatureFilter filter = new VarietyFeatureFilter();
                filter.CategoryId = ((CategoryViewModel)ParentViewModel).CategoryId;
                // The category's default feature is kept out of the list.
                filter.ExcludDefaultVarietyFeature = true;

                _varietyFeatures = new ObservableCollection<VarietyFeature>(_repositoryManager.VarietyFeatureRepository.GetVarietyFeatures(filter));
                // BubbleSort works in place on the new collection before bindings are told to
                // switch to it.
                _varietyFeatures.BubbleSort();
                OnPropertyChanged("VarietyFeatureList");
            }
        }

        public void NewVarietyValue()
        {
            if (this.SelectedVarietyFeature == null)
            {
                // Guards direct calls; through the command, CanAddVarietyValue already blocks this
                // case.
                throw new ArgumentNullException("SelectedVarietyFeature");
            }

            VarietyValue newVarietyValue = new VarietyValue();
            newVarietyValue.VarietyFeatureId = this.SelectedVarietyFeature.VarietyFeatureId;

            VarietyValueViewModel varietyValueViewModel = new VarietyValueViewModel(ref newVarietyValue, _repositoryManager);
            varietyValueViewModel.ParentViewModel = this;

            NavigationActions.ShowVarietyValueDetailsDialog(varietyValueViewModel);

            // The value list reloads only when the view model no longer reports the value as new.
            if (!varietyValueViewModel.IsNewVarietyValue)
            {
                UpdateVarietyValueList();
            }
            varietyValueViewModel.Dispose();
        }

        public void EditVarietyValue()
        {
            if (this.SelectedVarietyValue != null)
            {
                // Edits a copy loaded by id. The list is reloaded after the dialog whatever its
                // outcome.
                VarietyValue varietyValue = _repositoryManager.VarietyValueRepository.GetVarietyValue(this.SelectedVarietyValue.VarietyValueId);

                VarietyValueViewModel varietyValueViewModel = new VarietyValueViewModel(ref varietyValue, _repositoryManager);
                varietyValueViewModel.ParentViewModel = this;
                NavigationActions.ShowVarietyValueDetailsDialog(varietyValueViewModel);

                UpdateVarietyValueList();
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyValue_List_NoVarietyValueSelected, StringResource.Close);
            }
        }

        public void DeleteVarietyValue()
        {
            if (this.SelectedVarietyValue != null)
            {
                VarietyValue selectedVarietyValue = this.SelectedVarietyValue;

                // A value that appears in any distribution row of the category can't be deleted.
                if (!IsVarietyValueInUse(selectedVarietyValue))
                {
                    CustomMessageBoxHelper.MessageBoxResult result;

                    StringBuilder consequence = new StringBuilder();
                    consequence.Append(selectedVarietyValue.ToString());

                    result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_VarietyValue_Delete, StringResource.Selected_VarietyValues, consequence.ToString());

                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        // The value is deleted first and the list then reloaded from the
                        // repository, so the removed value disappears from the screen.
                        _repositoryManager.VarietyValueRepository.DeleteVarietyValue(selectedVarietyValue);
                        UpdateVarietyValueList();
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyValue_List_ValueInUse, StringResource.Close);
                    return;
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyValue_List_NoVarietyValueSelected, StringResource.Close);
            }
        }

        public void UpdateVarietyValueList()
        {
            if (_varietyValues != null)
            {
                _varietyValues.Clear();
            }

            // The feature id scopes the query. Without a selected feature or a parent, the list
            // stays cleared.
            if (this.SelectedVarietyFeature != null && ParentViewModel != null)
            {
                VarietyValueFilter filter = new VarietyValueFilter();
                filter.VarietyFeatureId = this.SelectedVarietyFeature.VarietyFeatureId;
                // The feature's default value is kept out of the list.
                filter.ExcludDefaultVarietyValue = true;

                _varietyValues = new ObservableCollection<VarietyValue>(_repositoryManager.VarietyValueRepository.GetVarietyValues(filter));
                _varietyValues.BubbleSort();
                OnPropertyChanged("VarietyValueList");
            }
        }

        public void UpdateVarietyList()
        {
            UpdateVarietyFeatureList();

            // Selecting the first feature goes through the setter, which also loads its values. An
            // empty list leaves the previous selection in place.
            if (this.VarietyFeatureList.Count > 0)
            {
                this.SelectedVarietyFeature = this.VarietyFeatureList[0];
            }
        }

        #endregion

        #region Event Handlers

        private void OnVarietyFeatureAddition(object sender, VarietyFeatureAddedEventArgs e)
        {
            // Appended at the end without sorting, so a new feature sits last until the next full
            // reload.
            _varietyFeatures.Add(e.NewVarietyFeature);
            UpdateVarietyValueList();
        }

        private void OnVarietyFeatureUpdated(object sender, VarietyFeatureUpdatedEventArgs e)
        {
            // Reloads and re-sorts the whole list, so a renamed feature moves to its sorted place.
            // SelectedVarietyFeature still refers to the object from before the reload.
            UpdateVarietyFeatureList();
        }

        private void OnVarietyFeatureDeleted(object sender, VarietyFeatureDeletedEventArgs e)
        {
            // Remove matches by VarietyFeature.Equals. The selection is not cleared here, and the
            // value list reloads for whatever is still selected.
            _varietyFeatures.Remove(e.DeletedVarietyFeature);
            UpdateVarietyValueList();
        }

        private void OnVarietyValueAddition(object sender, VarietyValueAddedEventArgs e)
        {
            _varietyValues.Add(e.NewVarietyValue);
        }

        private void OnVarietyValueUpdated(object sender, VarietyValueUpdatedEventArgs e)
        {
            int updatedVarietyValueIndex = _varietyValues.IndexOf(e.UpdatedVarietyValue);

            if (updatedVarietyValueIndex > -1 && updatedVarietyValueIndex < _varietyValues.Count)
            {
                _varietyValues.Remove(e.UpdatedVarietyValue);
                _varietyValues.Insert(updatedVarietyValueIndex, e.UpdatedVarietyValue);
                this.SelectedVarietyValue = _varietyValues[updatedVarietyValueIndex];
            }
        }

        private void OnVarietyValueDeleted(object sender, VarietyValueDeletedEventArgs e)
        {
            _varietyValues.Remove(e.DeletedVarietyValue);
        }

        #endregion

        #region UI Properties

        public ObservableCollection<VarietyFeature> VarietyFeatureList
        {
            get
            {
                return _varietyFeatures;
            }
            // Setting the property replaces the collection and raises the change, so bindings move
            // to the new instance.
            set
            {
                _varietyFeatures = value;
                OnPropertyChanged("VarietyFeatureList");
            }
        }

        public ObservableCollection<VarietyValue> VarietyValueList
        {
            get
            {
                return _varietyValues;
            }
            set
            {
                _varietyValues = value;
                OnPropertyChanged("VarietyValueList");
            }
        }

        /// <summary>
        /// Fixed resource text, not the category's name.
        /// </summary>
        public string TitleName
        {
            get
            {
                return StringResource.VarietyList;
            }
        }
        public VarietyFeature SelectedVarietyFeature
        {
            get
            {
                return _selectedVarietyFeature;
            }
            // The value list is reloaded before the notifications are raised. Bindings that react
            // to SelectedVarietyFeature therefore already see the new feature's values.
            // SelectedVarietyFeatureName is raised as well, because it is derived from this
            // property.
            set
            {
                _selectedVarietyFeature = value;
                UpdateVarietyValueList();
                OnPropertyChanged("SelectedVarietyFeature");
                OnPropertyChanged("SelectedVarietyFeatureName");
            }
        }

        public VarietyValue SelectedVarietyValue
        {
            get
            {
                return _selectedVarietyValue;
            }
            set
            {
                _selectedVarietyValue = value;
                OnPropertyChanged("SelectedVarietyValue");
            }
        }

        /// <summary>
        /// Shows the NoneSelected resource text when no feature is selected, so the label never
        /// reads null.
        /// </summary>
        public string SelectedVarietyFeatureName
        {
            get
            {
                if (this.SelectedVarietyFeature != null)
                {
                    return this.SelectedVarietyFeature.VarietyFeatureName;
                }
                else
                {
                    return StringResource.NoneSelected;
                }
            }
        }

        #endregion
    }
}
