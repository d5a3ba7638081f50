-- Schema of the StoreAssistant database, written from the [Table], [Column] and [Association]
-- mappings of the entities in src/Model, followed by the rows a first start needs.
-- Tables are created parents first. ON DELETE CASCADE follows the associations marked
-- DeleteRule = "CASCADE"; every other foreign key is NO ACTION.
-- The UNIQUE and CHECK constraints carry the names that the repositories look for in the error messages.

CREATE TABLE [dbo].[Firms] (
    [FirmId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirmName] VARCHAR(128) NOT NULL,
    [ShortName] VARCHAR(16) NOT NULL,
    [FirmAddress] VARCHAR(256) NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [FYStartDay] INT NOT NULL,
    [FYStartMonth] INT NOT NULL,
    [CurrencySymbol] VARCHAR(3) NOT NULL,
    [BSIRegular] VARCHAR(1) NOT NULL,
    [BSIHidden] VARCHAR(1) NOT NULL,
    CONSTRAINT [UK_Firms_FirmName] UNIQUE ([FirmName]),
    CONSTRAINT [Firms_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime])
)
GO

CREATE TABLE [dbo].[Users] (
    [UserId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserName] VARCHAR(32) NOT NULL,
    [Password] VARCHAR(16) NOT NULL,
    [IsAdministrator] BIT NOT NULL,
    [LastUsedFirmId] BIGINT NULL,
    [LastUsedWorkingMode] VARCHAR(16) NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    CONSTRAINT [UK_Users_UserName] UNIQUE ([UserName])
)
GO

CREATE TABLE [dbo].[Discounts] (
    [DiscountId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsGiven] BIT NOT NULL,
    [IsFlat] BIT NOT NULL,
    [IsGross] BIT NOT NULL,
    [FlatAmount] FLOAT NOT NULL,
    [GrossRate] FLOAT NOT NULL
)
GO

CREATE TABLE [dbo].[ExtraCharges] (
    [ExtraChargeId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsTaken] BIT NOT NULL,
    [IsFlat] BIT NOT NULL,
    [IsGross] BIT NOT NULL,
    [FlatAmount] FLOAT NOT NULL,
    [GrossRate] FLOAT NOT NULL
)
GO

CREATE TABLE [dbo].[Taxes] (
    [TaxId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [TaxRate] FLOAT NOT NULL,
    [TaxName] VARCHAR(32) NOT NULL,
    [TaxCode] INT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [NameOnBill] VARCHAR(8) NULL,
    [FirmId] BIGINT NOT NULL,
    CONSTRAINT [UK_Taxes_TaxName_FirmId] UNIQUE ([TaxName], [FirmId]),
    CONSTRAINT [UK_Taxes_TaxCode_FirmId] UNIQUE ([TaxCode], [FirmId]),
    CONSTRAINT [FK_Taxes_Firms] FOREIGN KEY ([FirmId]) REFERENCES [dbo].[Firms] ([FirmId]),
    CONSTRAINT [Taxes_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime])
)
GO

CREATE TABLE [dbo].[Vendors] (
    [VendorId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VendorName] VARCHAR(128) NOT NULL,
    [VendorAddress] VARCHAR(512) NULL,
    [FirmId] BIGINT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [VendorPhone] VARCHAR(16) NULL,
    [ShortName] VARCHAR(8) NOT NULL,
    CONSTRAINT [UK_Vendors_VendorName_FirmId] UNIQUE ([VendorName], [FirmId]),
    CONSTRAINT [FK_Vendors_Firms] FOREIGN KEY ([FirmId]) REFERENCES [dbo].[Firms] ([FirmId]) ON DELETE CASCADE,
    CONSTRAINT [Vendors_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime])
)
GO

CREATE TABLE [dbo].[Categories] (
    [CategoryId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CategoryName] VARCHAR(64) NOT NULL,
    [IsTaxable] BIT NOT NULL,
    [TaxRate] FLOAT NOT NULL,
    [FirmId] BIGINT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [ParentCategoryId] BIGINT NULL,
    [TaxId] BIGINT NULL,
    CONSTRAINT [FK_Categories_Firms] FOREIGN KEY ([FirmId]) REFERENCES [dbo].[Firms] ([FirmId]) ON DELETE CASCADE,
    CONSTRAINT [FK_Categories_Categories] FOREIGN KEY ([ParentCategoryId]) REFERENCES [dbo].[Categories] ([CategoryId]),
    CONSTRAINT [FK_Categories_Taxes] FOREIGN KEY ([TaxId]) REFERENCES [dbo].[Taxes] ([TaxId])
)
GO

CREATE TABLE [dbo].[Items] (
    [ItemId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ItemName] VARCHAR(64) NOT NULL,
    [ShortCode] VARCHAR(32) NOT NULL,
    [ItemNameOnBill] VARCHAR(64) NULL,
    [Manufacturer] VARCHAR(64) NULL,
    [DefaultQuantity] FLOAT NOT NULL,
    [IsIncentivable] BIT NOT NULL,
    [IsLowStockAlert] BIT NOT NULL,
    [MinQtyForLowStockAlert] FLOAT NOT NULL,
    [CategoryId] BIGINT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    CONSTRAINT [UK_Items_ItemName_CategoryId] UNIQUE ([ItemName], [CategoryId]),
    CONSTRAINT [UK_Items_ShortCode_CategoryId] UNIQUE ([ShortCode], [CategoryId]),
    CONSTRAINT [FK_Items_Categories] FOREIGN KEY ([CategoryId]) REFERENCES [dbo].[Categories] ([CategoryId]),
    CONSTRAINT [Items_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime]),
    CONSTRAINT [CK_Items_MinQtyForLowStockAlertNonNegative] CHECK ([MinQtyForLowStockAlert] >= 0)
)
GO

CREATE TABLE [dbo].[VarietyFeatures] (
    [VarietyFeatureId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VarietyFeatureName] VARCHAR(16) NOT NULL,
    [CategoryId] BIGINT NOT NULL,
    CONSTRAINT [UK_VarietyFeatures_VarietyFeatureName_CategoryId] UNIQUE ([VarietyFeatureName], [CategoryId]),
    CONSTRAINT [FK_VarietyFeatures_Categories] FOREIGN KEY ([CategoryId]) REFERENCES [dbo].[Categories] ([CategoryId]) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[VarietyValues] (
    [VarietyValueId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VarietyValueName] VARCHAR(16) NOT NULL,
    [VarietyFeatureId] BIGINT NOT NULL,
    CONSTRAINT [UK_VarietyValues_VarietyValueName_VarietyFeatureId] UNIQUE ([VarietyValueName], [VarietyFeatureId]),
    CONSTRAINT [FK_VarietyValues_VarietyFeatures] FOREIGN KEY ([VarietyFeatureId]) REFERENCES [dbo].[VarietyFeatures] ([VarietyFeatureId]) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[FYInfos] (
    [FYInfoId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FYStartYear] INT NOT NULL,
    [FirmId] BIGINT NOT NULL,
    [IsDefault] BIT NOT NULL,
    [DateInUse] DATETIME NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    CONSTRAINT [UK_FYInfos_FYStartYear_FirmId] UNIQUE ([FYStartYear], [FirmId]),
    CONSTRAINT [FK_FYInfos_Firms] FOREIGN KEY ([FirmId]) REFERENCES [dbo].[Firms] ([FirmId]) ON DELETE CASCADE,
    CONSTRAINT [FYInfos_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime])
)
GO

CREATE TABLE [dbo].[Staffs] (
    [StaffId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [StaffCode] INT NOT NULL,
    [StaffName] VARCHAR(128) NOT NULL,
    [StaffPhone] VARCHAR(16) NULL,
    [FirmId] BIGINT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    CONSTRAINT [UK_Staffs_StaffName_FirmId] UNIQUE ([StaffName], [FirmId]),
    CONSTRAINT [UK_Staffs_StaffCode_FirmId] UNIQUE ([StaffCode], [FirmId]),
    CONSTRAINT [FK_Staffs_Firms] FOREIGN KEY ([FirmId]) REFERENCES [dbo].[Firms] ([FirmId]) ON DELETE CASCADE,
    CONSTRAINT [Staffs_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime]),
    CONSTRAINT [Staffs_CK_StaffCodeMustBeZeroOrGreater] CHECK ([StaffCode] >= 0)
)
GO

CREATE TABLE [dbo].[IncentiveRates] (
    [IncentiveRateId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [StaffId] BIGINT NOT NULL,
    [FYInfoId] BIGINT NOT NULL,
    [Rate] FLOAT NOT NULL,
    CONSTRAINT [FK_IncentiveRates_Staffs] FOREIGN KEY ([StaffId]) REFERENCES [dbo].[Staffs] ([StaffId]) ON DELETE CASCADE,
    CONSTRAINT [CK_IncentiveRates_RateNonNegative] CHECK ([Rate] >= 0)
)
GO

CREATE TABLE [dbo].[Lots] (
    [LotId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VendorId] BIGINT NOT NULL,
    [QuantityOrdered] FLOAT NOT NULL,
    [Notes] VARCHAR(256) NULL,
    [ItemId] BIGINT NOT NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [LotDate] DATETIME NOT NULL,
    [IsHidden] BIT NOT NULL,
    [PurchasePrice] FLOAT NOT NULL,
    [SellingPrice] FLOAT NOT NULL,
    [IsFlatIncentive] BIT NOT NULL,
    [IsGrossIncentive] BIT NOT NULL,
    [FlatIncentiveAmount] FLOAT NOT NULL,
    [GrossIncentiveRate] FLOAT NOT NULL,
    [IsSpecial] BIT NOT NULL,
    [FYInfoId] BIGINT NOT NULL,
    CONSTRAINT [FK_Lots_Vendors] FOREIGN KEY ([VendorId]) REFERENCES [dbo].[Vendors] ([VendorId]),
    CONSTRAINT [FK_Lots_Items] FOREIGN KEY ([ItemId]) REFERENCES [dbo].[Items] ([ItemId]) ON DELETE CASCADE,
    CONSTRAINT [FK_Lots_FYInfos] FOREIGN KEY ([FYInfoId]) REFERENCES [dbo].[FYInfos] ([FYInfoId]),
    CONSTRAINT [Lots_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime]),
    CONSTRAINT [CK_Lots_FlatIncentiveAmountNonNegative] CHECK ([FlatIncentiveAmount] >= 0),
    CONSTRAINT [CK_Lots_GrossIncentiveRateNonNegative] CHECK ([GrossIncentiveRate] >= 0),
    CONSTRAINT [CK_Lots_PurchasePriceNonNegative] CHECK ([PurchasePrice] >= 0),
    CONSTRAINT [CK_Lots_QuantityOrderedNonNegative] CHECK ([QuantityOrdered] >= 0),
    CONSTRAINT [CK_Lots_SellingPriceNonNegative] CHECK ([SellingPrice] >= 0)
)
GO

CREATE TABLE [dbo].[ItemVarietyDistributionDetails] (
    [ItemVarietyDistributionDetailId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [LotId] BIGINT NOT NULL,
    [VarietyDistribution] VARCHAR(MAX) NULL,
    [QuantityOrdered] FLOAT NOT NULL,
    [IsVoid] BIT NOT NULL,
    CONSTRAINT [FK_ItemVarietyDistributionDetails_Lots] FOREIGN KEY ([LotId]) REFERENCES [dbo].[Lots] ([LotId]) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[Bills] (
    [BillId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BillDate] DATETIME NOT NULL,
    [StaffId] BIGINT NOT NULL,
    [FYInfoId] BIGINT NOT NULL,
    [Notes] VARCHAR(256) NULL,
    [CustomerName] VARCHAR(64) NULL,
    [CustomerAddress] VARCHAR(256) NULL,
    [CustomerPhone] VARCHAR(16) NULL,
    [CreationDateTime] DATETIME NOT NULL,
    [EditionDateTime] DATETIME NOT NULL,
    [BillNumber] BIGINT NOT NULL,
    [DiscountId] BIGINT NOT NULL,
    [ExtraChargeId] BIGINT NOT NULL,
    CONSTRAINT [UK_Bills_FYInfoId_BillNumber] UNIQUE ([FYInfoId], [BillNumber]),
    CONSTRAINT [FK_Bills_Staffs] FOREIGN KEY ([StaffId]) REFERENCES [dbo].[Staffs] ([StaffId]),
    CONSTRAINT [FK_Bills_FYInfos] FOREIGN KEY ([FYInfoId]) REFERENCES [dbo].[FYInfos] ([FYInfoId]),
    CONSTRAINT [FK_Bills_Discounts] FOREIGN KEY ([DiscountId]) REFERENCES [dbo].[Discounts] ([DiscountId]) ON DELETE CASCADE,
    CONSTRAINT [FK_Bills_ExtraCharges] FOREIGN KEY ([ExtraChargeId]) REFERENCES [dbo].[ExtraCharges] ([ExtraChargeId]) ON DELETE CASCADE,
    CONSTRAINT [Bills_CK_CreationDateTime_EditionDateTime] CHECK ([EditionDateTime] >= [CreationDateTime])
)
GO

CREATE TABLE [dbo].[BillItemDetails] (
    [BillItemDetailId] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BillId] BIGINT NOT NULL,
    [ItemVarietyDistributionDetailId] BIGINT NOT NULL,
    [Quantity] FLOAT NOT NULL,
    [SellingPrice] FLOAT NOT NULL,
    CONSTRAINT [FK_BillItemDetails_Bills] FOREIGN KEY ([BillId]) REFERENCES [dbo].[Bills] ([BillId]) ON DELETE CASCADE,
    CONSTRAINT [FK_BillItemDetails_ItemVarietyDistributionDetails] FOREIGN KEY ([ItemVarietyDistributionDetailId]) REFERENCES [dbo].[ItemVarietyDistributionDetails] ([ItemVarietyDistributionDetailId])
)
GO

-- The first user, an administrator working in the normal mode (StringResource.WorkingModeNormal)
-- with no firm yet: at the first log-on the program asks for a firm to be created.
INSERT INTO [dbo].[Users] ([UserName], [Password], [IsAdministrator], [LastUsedFirmId], [LastUsedWorkingMode], [CreationDateTime], [EditionDateTime])
VALUES ('admin', 'admin', 1, NULL, 'Normal', GETDATE(), GETDATE())
GO
