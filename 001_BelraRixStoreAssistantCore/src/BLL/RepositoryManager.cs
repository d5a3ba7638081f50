/*
 * Holds one instance of each data-access repository and hands them out through read-only
 * properties. Nothing is created at construction: CreateRepositories must run first, and its flag
 * picks which set it fills, with false creating only the user repository and true creating every
 * other repository. Each property getter checks its backing field and throws ArgumentNullException
 * naming the repository while that field is still null, so asking for a repository from a set not
 * yet created fails at once. The fields are never cleared, so calling with false and then true
 * leaves all repositories available.
 */
namespace BelraRix.StoreAssistant.Core.BLL 
{
    using System;
    using BelraRix.StoreAssistant.Core.DataAccess;
    using BelraRix.StoreAssistant.Core.Model;

    public class RepositoryManager
    {
        #region Member Variable Declaration

        /// <summary>
        /// Public, unlike the other fields, so callers may read or assign it directly; the
        /// FirmRepository property still applies its own null check to whatever value is stored
        /// here.
        /// </summary>
        public FirmRepository _firmRepository;
        /// <summary>
        /// Set only by the false branch of CreateRepositories; every other repository field is set
        /// only by the true branch.
        /// </summary>
        private UserRepository _userRepository;
        private FYInfoRepository _fYInfoRepository;
        private StaffRepository _staffRepository;
        private TaxRepository _taxRepository;
        private VendorRepository _vendorRepository;
        
        private CategoryRepository _categoryRepository;
        private ItemRepository _itemRepository;
        private VarietyFeatureRepository _varietyFeatureRepository;
        private VarietyValueRepository _varietyValueRepository;
        
        private LotRepository _lotRepository; 
        
        private BillItemDetailRepository _billItemDetailRepository;
        private BillRepository _billRepository;
        private ItemVarietyDistributionDetailRepository _itemVarietyDistributionDetailRepository;
        
        private DiscountRepository _discountRepository;
        private ExtraChargeRepository _extraChargeRepository;
        private IncentiveRateRepository _incentiveRateRepository;
        #endregion

        #region PropertiesDeclaration

        /// <summary>
        /// Same pattern in every property below: return the backing field or throw, never create on
        /// demand, so creation stays in CreateRepositories alone.
        /// </summary>
        public FirmRepository  FirmRepository
        {
            get 
            {
                if (_firmRepository == null)
                {
                    // The string becomes the exception's parameter name, which tells the caller
                    // which repository was requested before CreateRepositories filled it.
                    throw new ArgumentNullException("FirmRepository");
                }
                
                return _firmRepository;
            }
        }
        
        /// <summary>
        /// Available after CreateRepositories(false); if only CreateRepositories(true) has run,
        /// this field is still null and this getter throws.
        /// </summary>
        public UserRepository UserRepository
        {
            get
            {
                if (_userRepository == null)
                {
                    throw new ArgumentNullException("UserRepository");
                }
                
                // The same instance comes back on every call until CreateRepositories(false) runs
                // again and replaces it.
                return _userRepository;
            }
        }
        
        /// <summary>
        /// Like every getter from here down, this one is filled only by CreateRepositories(true),
        /// so it throws when only the false branch has run.
        /// </summary>
        public FYInfoRepository  FYInfoRepository
        {
            get 
            {
                if (_fYInfoRepository == null)
                {
                    throw new ArgumentNullException("FYInfoRepository");
                }
                
                return _fYInfoRepository;
            }
        }
        
        public StaffRepository  StaffRepository
        {
            get 
            {
                if (_staffRepository == null)
                {
                    throw new ArgumentNullException("StaffRepository");
                }
                
                return _staffRepository;
            }
        }
        
        public TaxRepository  TaxRepository
        {
            get 
            {
                if (_taxRepository == null)
                {
                    throw new ArgumentNullException("TaxRepository");
                }
                
                return _taxRepository;
            }
        }
        
        public VendorRepository  VendorRepository
        {
            get 
            {
                if (_vendorRepository == null)
                {
                    throw new ArgumentNullException("VendorRepository");
                }
                
                return _vendorRepository;
            }
        }
        
        public CategoryRepository  CategoryRepository
        {
            get 
            {
                if (_categoryRepository == null)
                {
                    throw new ArgumentNullException("CategoryRepository");
                }
                
                return _categoryRepository;
            }
        }
        
        public ItemRepository  ItemRepository
        {
            get 
            {
                if (_itemRepository == null)
                {
                    throw new ArgumentNullException("ItemRepository");
                }
                
                return _itemRepository;
            }
        }
        
        public VarietyFeatureRepository  VarietyFeatureRepository
        {
            get 
            {
                if (_varietyFeatureRepository == null)
                {
                    throw new ArgumentNullException("VarietyFeatureRepository");
                }
                
                return _varietyFeatureRepository;
            }
        }
        
        public VarietyValueRepository  VarietyValueRepository
        {
            get 
            {
                if (_varietyValueRepository == null)
                {
                    throw new ArgumentNullException("VarietyValueRepository");
                }
                
                return _varietyValueRepository;
            }
        }
        
        public LotRepository  LotRepository
        {
            get 
            {
                if (_lotRepository == null)
                {
                    throw new ArgumentNullException("LotRepository");
                }
                
                return _lotRepository;
            }
        }
        
        public BillRepository  BillRepository
        {
            get 
            {
                if (_billRepository == null)
                {
                    throw new ArgumentNullException("BillRepository");
                }
                
                return _billRepository;
            }
        }
        
        public BillItemDetailRepository  BillItemDetailRepository
        {
            get 
            {
                if (_billItemDetailRepository == null)
                {
                    throw new ArgumentNullException("BillItemDetailRepository");
                }
                
                return _billItemDetailRepository;
            }
        }
        
        public ItemVarietyDistributionDetailRepository  ItemVarietyDistributionDetailRepository
        {
            get 
            {
                if (_itemVarietyDistributionDetailRepository == null)
                {
                    throw new ArgumentNullException("ItemVarietyDistributionDetailRepository");
                }
                
                return _itemVarietyDistributionDetailRepository;
            }
        }

        public DiscountRepository DiscountRepository
        {
            get
            {
                if (_discountRepository == null)
                {
                    throw new ArgumentNullException("DiscountRepository");
                }

                return _discountRepository;
            }
        }

        public ExtraChargeRepository ExtraChargeRepository
        {
            get
            {
                if (_extraChargeRepository == null)
                {
                    throw new ArgumentNullException("ExtraChargeRepository");
                }

                return _extraChargeRepository;
            }
        }

        public IncentiveRateRepository IncentiveRateRepository
        {
            get
            {
                if (_incentiveRateRepository == null)
                {
                    throw new ArgumentNullException("IncentiveRateRepository");
                }

                return _incentiveRateRepository;
            }
        }  

        #endregion
        
        /// <summary>
        /// Fills one of two disjoint sets of repositories, chosen by loginStatus. Each call builds
        /// new instances for its set and replaces any earlier ones, so references a caller obtained
        /// before a second call keep pointing at the old objects.
        /// </summary>
        public void CreateRepositories(bool loginStatus)
        {
            if (loginStatus)
            {
                // Sixteen repositories are created here; the user repository field is not touched,
                // so it keeps any instance from an earlier false call.
                _firmRepository = new FirmRepository();
                _fYInfoRepository = new FYInfoRepository();
                _staffRepository = new StaffRepository();
                _taxRepository = new TaxRepository();
                _vendorRepository = new VendorRepository();
                _categoryRepository = new CategoryRepository();
                _itemRepository = new ItemRepository();
                _varietyFeatureRepository = new VarietyFeatureRepository();
                _varietyValueRepository = new VarietyValueRepository();
                _lotRepository = new LotRepository();
                _billRepository = new BillRepository();
                _billItemDetailRepository = new BillItemDetailRepository();
                _itemVarietyDistributionDetailRepository = new ItemVarietyDistributionDetailRepository();
                _discountRepository = new DiscountRepository();
                _extraChargeRepository = new ExtraChargeRepository();
                _incentiveRateRepository = new IncentiveRateRepository();
            }
            else
            {
                // Only the user repository is created on this path; repositories from an earlier
                // true call stay as they were.
                _userRepository = new UserRepository();
            }
        }

        public void Dispose()
        {
            OnDispose();
        }

        private void OnDispose()
        {
            
        }
    }
}
