/*
 * Sets up a barcode label print window. The constructor sets the window chrome and fills the
 * template combo box from the global template list, and on load the margin boxes are filled from
 * the saved default margins. Checking the medium label size copies the medium preset constants
 * into the working fields and then calls the drawing routine, so the working fields hold the last
 * preset applied. Validation runs each name in ValidatedProperties through GetValidationError.
 * That method dispatches to a per-margin check, which parses a text box and stores the parsed
 * number in the matching margin field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for BarcodePrintWnd.xaml
    /// </summary>
    public partial class BarcodePrintWnd : Window
    {
        private const int DefaultLeftOffset = 10;
        private const int DefaultTopOffset = 10;
        private int _verticalGapBetweenBarcodes = 10;

        /// <summary>
        /// These seed _leftMargin and _topMargin, which keep 0.2 until a margin check parses its
        /// text box and overwrites them.
        /// </summary>
        private const double _defaultLeftMargin = 0.2;
        private const double _defaultTopMargin = 0.2;

        /// <summary>
        /// 
        /// Small barcode label settings start.
        /// 
        /// Size is 2 x 3 inch.
        /// 
        /// </summary>
        private const int _priceFontHeightForSmallBarcode = 10;
        private const int _itemNameFontHeightForSmallBarcode = 10;
        private const int _itemCodeFontHeightForSmallBarcode = 10;
        private const int _descriptionFontHeightForSmallBarcode = 8;
        private const int _vendorFontHeightForSmallBarcode = 8;
        private const int _firmFontHeightForSmallBarcode = 8;
        private const int _extraInformationFontHeightForSmallBarcode = 8;

        /// <summary>
        /// The vertical and horizontal gap constants are the same for all three presets, and so are
        /// the font heights, line height and font offset.
        /// </summary>
        private const int _verticalGapBetweenPriceAndBarcodeForSmallBarcode = 1;
        private const int _verticalGapBetweenBarcodeAndItemCodeForSmallBarcode = 1;
        private const int _verticalGapBetweenItemCodeAndDescriptionForSmallBarcode = 1;
        private const int _verticalGapBetweenDescriptionAndVendorNameForSmallBarcode = 1;
        private const int _verticalGapBetweenVendorNameAndExtraInformationForSmallBarcode = 1;
        private const int _horizontalGapBetweenPriceAndItemNameForSmallBarcode = 20;
        private const int _horizontalGapBetweenVendorNameAndFirmNameForSmallBarcode = 20;

        private const int _heightOfLineForSmallBarcode = 40;
        private const int _heightOffsetOfFontForSmallBarcode = 0;

        /// <summary>
        /// Only the sticker sizes differ between presets: small is 2 by 3, medium 3 by 4 and large
        /// 3 by 6, given as height by width.
        /// </summary>
        private const double _heightOfSmallBarcodeSticker = 2;
        private const double _widthOfSmallBarcodeSticker = 3;

        // Small barcode label settings end.


        /// <summary>
        /// 
        /// Medium barcode label settings start.
        /// 
        /// </summary>
        private const int _priceFontHeightForMediumBarcode = 10;
        private const int _itemNameFontHeightForMediumBarcode = 10;
        private const int _itemCodeFontHeightForMediumBarcode = 10;
        private const int _descriptionFontHeightForMediumBarcode = 8;
        private const int _vendorFontHeightForMediumBarcode = 8;
        private const int _firmFontHeightForMediumBarcode = 8;
        private const int _extraInformationFontHeightForMediumBarcode = 8;

        private const int _verticalGapBetweenPriceAndBarcodeForMediumBarcode = 1;
        private const int _verticalGapBetweenBarcodeAndItemCodeForMediumBarcode = 1;
        private const int _verticalGapBetweenItemCodeAndDescriptionForMediumBarcode = 1;
        private const int _verticalGapBetweenDescriptionAndVendorNameForMediumBarcode = 1;
        private const int _verticalGapBetweenVendorNameAndExtraInformationForMediumBarcode = 1;
        private const int _horizontalGapBetweenPriceAndItemNameForMediumBarcode = 20;
        private const int _horizontalGapBetweenVendorNameAndFirmNameForMediumBarcode = 20;

        private const int _heightOfLineForMediumBarcode = 40;
        private const int _heightOffsetOfFontForMediumBarcode = 0;

        private const double _heightOfMediumBarcodeSticker = 3;
        private const double _widthOfMediumBarcodeSticker = 4;

        // Medium barcode label settings end.


        /// <summary>
        /// 
        /// Large barcode label settings start.
        /// 
        /// </summary>
        private const int _priceFontHeightForLargeBarcode = 10;
        private const int _itemNameFontHeightForLargeBarcode = 10;
        private const int _itemCodeFontHeightForLargeBarcode = 10;
        private const int _descriptionFontHeightForLargeBarcode = 8;
        private const int _vendorFontHeightForLargeBarcode = 8;
        private const int _firmFontHeightForLargeBarcode = 8;
        private const int _extraInformationFontHeightForLargeBarcode = 8;

        private const int _verticalGapBetweenPriceAndBarcodeForLargeBarcode = 1;
        private const int _verticalGapBetweenBarcodeAndItemCodeForLargeBarcode = 1;
        private const int _verticalGapBetweenItemCodeAndDescriptionForLargeBarcode = 1;
        private const int _verticalGapBetweenDescriptionAndVendorNameForLargeBarcode = 1;
        private const int _verticalGapBetweenVendorNameAndExtraInformationForLargeBarcode = 1;
        private const int _horizontalGapBetweenPriceAndItemNameForLargeBarcode = 20;
        private const int _horizontalGapBetweenVendorNameAndFirmNameForLargeBarcode = 20;

        private const int _heightOfLineForLargeBarcode = 40;
        private const int _heightOffsetOfFontForLargeBarcode = 0;

        private const double _heightOfLargeBarcodeSticker = 3;
        private const double _widthOfLargeBarcodeSticker = 6;

        // Large barcode label settings end.


        private int _priceFontHeight;
        /// <summary>
        /// The working font heights start at zero as int defaults and get real values only when a
        /// size handler, such as rbMediumLabelSize_Checked, copies a preset in.
        /// </summary>
        private int _itemNameFontHeight;
        private int _itemCodeFontHeight;
        private int _descriptionFontHeight;
        private int _vendorFontHeight;
        private int _firmFontHeight;
        private int _extraInformationFontHeight;

        /// <summary>
        /// The working gaps are filled from the chosen preset together with the font heights, so
        /// each gap matches the selected sticker size.
        /// </summary>
        private int _verticalGapBetweenPriceAndBarcode;
        private int _verticalGapBetweenBarcodeAndItemCode;
        private int _verticalGapBetweenItemCodeAndDescription;
        private int _verticalGapBetweenDescriptionAndVendorName;
        private int _verticalGapBetweenVendorNameAndExtraInformation;
        private int _horizontalGapBetweenPriceAndItemName;
        private int _horizontalGapBetweenVendorNameAndFirmName;

        /// <summary>
        /// The working line height and font offset also come from the preset, with the medium
        /// values being 40 and 0.
        /// </summary>
        private int _heightOfBarcodeLine;
        private int _heightOffsetOfFont;

        private double _leftMargin = _defaultLeftMargin;
        private double _topMargin = _defaultTopMargin;

        /// <summary>
        /// The working sticker height and width stay 0.0 until a size handler assigns a preset's
        /// dimensions.
        /// </summary>
        private double _heightOfBarcodeSticker;
        private double _widthOfBarcodeSticker;

        /// <summary>
        /// Each label element has its own FontFamily instance. All are Calibri for now, but each
        /// can be replaced without affecting the others.
        /// </summary>
        private FontFamily PriceFont = new FontFamily("Calibri");
        private FontFamily ItemNameFont = new FontFamily("Calibri");
        private FontFamily ItemCodeFont = new FontFamily("Calibri");
        private FontFamily DescriptionFont = new FontFamily("Calibri");
        private FontFamily VendorFont = new FontFamily("Calibri");
        private FontFamily FirmFont = new FontFamily("Calibri");
        private FontFamily ExtraInformationFont = new FontFamily("Calibri");

        /// <summary>
        /// IsValid walks these names in order, and GetValidationError returns null for any name
        /// missing here. A new validated field needs both an entry in this array and a case in that
        /// switch. A listed name with no case also returns null, so it always passes.
        /// </summary>
        private static readonly string[] ValidatedProperties =
      {
        "LeftMargin",
        "TopMargin"
      };

        /// <summary>
        /// InitializeComponent must run first, because LoadBarcodeTemplates adds items to
        /// cmbBarcodeTemplate, a named XAML element that is assigned during InitializeComponent.
        /// </summary>
        public BarcodePrintWnd()
        {
            this.InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            LoadBarcodeTemplates();
        }

        private void LoadBarcodeTemplates()
        {
            try
            {
                // A null or empty template list leaves the combo box empty. Any exception is
                // reported through the ReportException extension and swallowed, so the window
                // still opens without templates.
                List<string> templates = GlobalUtilities.GetBarcodeTemplates();
                if (templates != null && templates.Count > 0)
                {
                    foreach (string template in templates)
                    {
                        // Items.Add appends, so the combo box would show duplicates if this ran
                        // twice. The constructor is the only shown caller.
                        cmbBarcodeTemplate.Items.Add(template);    
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ReportException(ex.Message);
            }
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // The text boxes show the saved defaults from application settings, not the 0.2
            // constants. _leftMargin and _topMargin change only when validation parses these
            // boxes.
            tbxLeftMargin.Text = Properties.Settings.Default.DefaultLeftMargin.ToString();
            tbxTopMargin.Text = Properties.Settings.Default.DefaultTopMargin.ToString();
        }

        private Core.ViewModel.BarcodePrintViewModel ViewModel()
        {
            // The as cast gives null rather than throwing when DataContext is not a
            // BarcodePrintViewModel.
            return DataContext as Core.ViewModel.BarcodePrintViewModel;
        }

        private void DrawPrintableBarcode()
        {
        }

        private void rbSmallLabelSize_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void rbMediumLabelSize_Checked(object sender, RoutedEventArgs e)
        {
            // For medium labels this sets the sticker to height 3 and width 4. The line height
            // becomes 40, price, item name and item code fonts become 10, and the other fonts
            // become 8.
            _heightOfBarcodeSticker = _heightOfMediumBarcodeSticker;
            _widthOfBarcodeSticker = _widthOfMediumBarcodeSticker;
            _heightOfBarcodeLine = _heightOfLineForMediumBarcode;
            _priceFontHeight = _priceFontHeightForMediumBarcode;
            _itemNameFontHeight = _itemNameFontHeightForMediumBarcode;
            _itemCodeFontHeight = _itemCodeFontHeightForMediumBarcode;
            _descriptionFontHeight = _descriptionFontHeightForMediumBarcode;
            _vendorFontHeight = _vendorFontHeightForMediumBarcode;
            _firmFontHeight = _firmFontHeightForMediumBarcode;
            _extraInformationFontHeight = _extraInformationFontHeightForMediumBarcode;
            _verticalGapBetweenPriceAndBarcode = _verticalGapBetweenPriceAndBarcodeForMediumBarcode;
            _verticalGapBetweenBarcodeAndItemCode = _verticalGapBetweenBarcodeAndItemCodeForMediumBarcode;
            _verticalGapBetweenItemCodeAndDescription = _verticalGapBetweenItemCodeAndDescriptionForMediumBarcode; ;
            _verticalGapBetweenDescriptionAndVendorName = _verticalGapBetweenDescriptionAndVendorNameForMediumBarcode;
            _verticalGapBetweenVendorNameAndExtraInformation = _verticalGapBetweenVendorNameAndExtraInformationForMediumBarcode;
            _horizontalGapBetweenPriceAndItemName = _horizontalGapBetweenPriceAndItemNameForMediumBarcode;
            _horizontalGapBetweenVendorNameAndFirmName = _horizontalGapBetweenVendorNameAndFirmNameForMediumBarcode;
            _heightOfBarcodeLine = _heightOfLineForMediumBarcode;
            _heightOffsetOfFont = _heightOffsetOfFontForMediumBarcode;
            // Drawing is called last so that it reads the preset values that were just assigned.
            DrawPrintableBarcode();
        }

        private void rbLargeLabelSize_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The caller's list is cleared first, so earlier messages are dropped, and it must not be
        /// null. The method returns true only when no check added a message. For example, a left
        /// margin of "abc" and a top margin of "0.5" give one message and false.
        /// </summary>
        private bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string error = null;
            foreach (var property in ValidatedProperties)
            {
                // Every property is checked even after a failure, so the caller gets all the
                // messages at once.
                error = GetValidationError(property);
                if (error != null)
                {
                    errors.Add(error);
                }
            }
            if (errors.Count > 0)
            {
                return false;
            }
            return true;
        }

        protected string GetValidationError(string propertyName)
        {
            // Names outside ValidatedProperties get null, meaning no error, instead of falling
            // through the switch.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "LeftMargin":
                    error = ValidateLeftMargin();
                    break;

                case "TopMargin":
                    error = ValidateTopMargin();
                    break;
            }

            return error;
        }

        private string ValidateLeftMargin()
        {
            if (tbxLeftMargin.Text.IsNumeric(true, false))
            {
                try
                {
                    _leftMargin = Convert.ToDouble(tbxLeftMargin.Text);
                    if (_leftMargin >= 0)
                    {
                        return null;
                    }
                    return Core.Properties.StringResource.Error_Barcode_InvalidLeftMargin;
                }
                catch (Exception)
                {
                    return Core.Properties.StringResource.Error_Barcode_InvalidLeftMargin;
                }
            }
            else
            {
                return Core.Properties.StringResource.Error_Barcode_InvalidLeftMargin;
            }
        }

        private string ValidateTopMargin()
        {
            // This mirrors the left-margin check: after the IsNumeric gate, _topMargin takes the
            // parsed value before the sign test. Zero passes, while a negative value or a
            // conversion failure returns the top-margin message.
            if (tbxTopMargin.Text.IsNumeric(true, false))
            {
                try
                {
                    _topMargin = Convert.ToDouble(tbxTopMargin.Text);
                    if (_topMargin >= 0)
                    {
                        return null;
                    }
                    return Core.Properties.StringResource.Error_Barcode_InvalidTopMargin;
                }
                catch (Exception)
                {
                    return Core.Properties.StringResource.Error_Barcode_InvalidTopMargin;
                }
            }
            else
            {
                return Core.Properties.StringResource.Error_Barcode_InvalidTopMargin;
            }
        }
    }
}
