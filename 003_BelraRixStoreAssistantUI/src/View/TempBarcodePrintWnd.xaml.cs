/*
 * Lays out a vertical strip of barcode labels on a WPF canvas from the window's
 * BarcodePrintViewModel, then prints that canvas. When the window loads, or the medium size option
 * is checked, one preset group of constants is copied into the working layout fields and
 * DrawPrintableBarcode rebuilds the canvas. Each entry is drawn once per unit of its Quantity,
 * with labels stacked from top to bottom. A label holds a price and item name row, bars drawn as
 * rectangles from an encoded 't'/'w' string, the item code, the description, a vendor and firm
 * row, extra information and a separator line. The widest right edge reached while drawing is kept
 * in _maxCurrentPosition, and the print button uses it to centre the canvas on the printable area
 * before passing the canvas to a print helper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System;
using BelraRix.StoreAssistant.Core.Model;
using System.Windows.Shapes;

using BelraRix.StoreAssistant.Core;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.Properties;
using System.Windows.Forms;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class TempBarcodePrintWnd : System.Windows.Window
    {
        /// <summary>
        /// Each text region reads its own FontFamily field, so changing one of these fields alters
        /// only that region. All of them start as Calibri.
        /// </summary>
        private FontFamily PriceFont = new FontFamily("Calibri");
        private FontFamily ItemNameFont = new FontFamily("Calibri");
        private FontFamily ItemCodeFont = new FontFamily("Calibri");
        private FontFamily DescriptionFont = new FontFamily("Calibri");
        private FontFamily VendorFont = new FontFamily("Calibri");
        private FontFamily FirmFont = new FontFamily("Calibri");
        private FontFamily ExtraInformationFont = new FontFamily("Calibri");

        /// <summary>
        /// Left edge that every row of a label returns to, and the edge each new label starts from
        /// after the separator line.
        /// </summary>
        private const int DefaultLeftOffset = 10;
        /// <summary>
        /// Top of the first label only. Later labels start below the previous label's separator,
        /// because topOffset carries on across the whole strip.
        /// </summary>
        private const int DefaultTopOffset = 10;
        /// <summary>
        /// Used in halves. One half is added before the separator line and the other half after it,
        /// so with 10 the line sits 5 units below the label content and the next label starts 5
        /// units below the line.
        /// </summary>
        private int _verticalGapBetweenBarcodes = 10;
        private double _leftMargin = 0.2;
        private double _topMargin = 0.2;
        private const double _defaultLeftMargin = 0.2;
        private const double _defaultTopMargin = 0.2;

        /// <summary>
        /// Property names that GetValidationError accepts. IsValid walks this array in order, so
        /// any errors are collected LeftMargin first, then TopMargin.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "LeftMargin", "TopMargin" };

        /// <summary>
        /// Preset layout values for the small size. Each preset group has the same shape and is
        /// meant to be copied field by field into the working fields declared further down.
        /// </summary>
        private const int _priceFontHeightForSmallBarcode = 10;
        private const int _itemNameFontHeightForSmallBarcode = 10;
        private const int _itemCodeFontHeightForSmallBarcode = 10;
        private const int _descriptionFontHeightForSmallBarcode = 8;
        private const int _vendorFontHeightForSmallBarcode = 8;
        private const int _firmFontHeightForSmallBarcode = 8;
        private const int _extraInformationFontHeightForSmallBarcode = 8;

        private const int _verticalGapBetweenPriceAndBarcodeForSmallBarcode = 1;
        private const int _verticalGapBetweenBarcodeAndItemCodeForSmallBarcode = 1;
        private const int _verticalGapBetweenItemCodeAndDescriptionForSmallBarcode = 1;
        private const int _verticalGapBetweenDescriptionAndVendorNameForSmallBarcode = 1;
        private const int _verticalGapBetweenVendorNameAndExtraInformationForSmallBarcode = 1;
        private const int _horizontalGapBetweenPriceAndItemNameForSmallBarcode = 20;
        private const int _horizontalGapBetweenVendorNameAndFirmNameForSmallBarcode = 20;
        private const int _heightOfLineForSmallBarcode = 40;
        private const int _heightOffsetOfFontForSmallBarcode = 0;
        private const double _heightOfSmallBarcodeSticker = 2;
        private const double _widthOfSmallBarcodeSticker = 3;

        /// <summary>
        /// Medium preset, the group that mainWnd_Loaded and rbMediumLabelSize_Checked copy into the
        /// working fields. Font heights become TextBlock.FontSize values, and the line height
        /// becomes the height of every bar rectangle.
        /// </summary>
        private const int _priceFontHeightForMediumBarcode = 15;
        private const int _itemNameFontHeightForMediumBarcode = 15;
        private const int _itemCodeFontHeightForMediumBarcode = 15;
        private const int _descriptionFontHeightForMediumBarcode = 10;
        private const int _vendorFontHeightForMediumBarcode = 10;
        private const int _firmFontHeightForMediumBarcode = 10;
        private const int _extraInformationFontHeightForMediumBarcode = 10;

        private const int _verticalGapBetweenPriceAndBarcodeForMediumBarcode = 1;
        private const int _verticalGapBetweenBarcodeAndItemCodeForMediumBarcode = 1;
        private const int _verticalGapBetweenItemCodeAndDescriptionForMediumBarcode = 1;
        private const int _verticalGapBetweenDescriptionAndVendorNameForMediumBarcode = 1;
        private const int _verticalGapBetweenVendorNameAndExtraInformationForMediumBarcode = 1;
        private const int _horizontalGapBetweenPriceAndItemNameForMediumBarcode = 10;
        private const int _horizontalGapBetweenVendorNameAndFirmNameForMediumBarcode = 10;
        private const int _heightOfLineForMediumBarcode = 20;
        private const int _heightOffsetOfFontForMediumBarcode = 0;
        private const double _heightOfMediumBarcodeSticker = 3;
        private const double _widthOfMediumBarcodeSticker = 4;

        /// <summary>
        /// Large preset, with the same shape as the small and medium groups.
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

        /// <summary>
        /// Working layout values read by DrawPrintableBarcode. They hold zero until a preset group
        /// is copied in, so the copy in mainWnd_Loaded has to run before the first draw.
        /// </summary>
        private int _priceFontHeight;
        private int _itemNameFontHeight;
        private int _itemCodeFontHeight;
        private int _descriptionFontHeight;
        private int _vendorFontHeight;
        private int _firmFontHeight;
        private int _extraInformationFontHeight;
        private int _verticalGapBetweenPriceAndBarcode;
        private int _verticalGapBetweenBarcodeAndItemCode;
        private int _verticalGapBetweenItemCodeAndDescription;
        private int _verticalGapBetweenDescriptionAndVendorName;
        private int _verticalGapBetweenVendorNameAndExtraInformation;
        private int _horizontalGapBetweenPriceAndItemName;
        private int _horizontalGapBetweenVendorNameAndFirmName;
        private int _heightOfBarcodeLine;
        private int _heightOffsetOfFont;
        private double _heightOfBarcodeSticker;
        private double _widthOfBarcodeSticker;


        /// <summary>
        /// Widest right edge reached by any drawn element. It starts at 20, only ever grows, and is
        /// never reset, so a redraw keeps the width of every earlier drawing. It sets the separator
        /// line width, and btnPrint_Click subtracts half of it to centre the canvas.
        /// </summary>
        int _maxCurrentPosition = 20;

        /// <summary>
        /// InitializeComponent builds the XAML tree first, so PreLoadingSettings sets its window
        /// properties on a window that is already initialised.
        /// </summary>
        public TempBarcodePrintWnd()
        {
            InitializeComponent();
            
            PreLoadingSettings();
        }

        /// <summary>
        /// Window chrome settings: the window gets no taskbar entry and opens centred on its owner.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Copies the medium preset into the working fields and then draws. The draw reads only the
        /// working fields, so the copy must come first or every font size and gap would still be
        /// zero.
        /// </summary>
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {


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
            _verticalGapBetweenItemCodeAndDescription = _verticalGapBetweenItemCodeAndDescriptionForMediumBarcode;
            _verticalGapBetweenDescriptionAndVendorName = _verticalGapBetweenDescriptionAndVendorNameForMediumBarcode;
            _verticalGapBetweenVendorNameAndExtraInformation = _verticalGapBetweenVendorNameAndExtraInformationForMediumBarcode;
            _horizontalGapBetweenPriceAndItemName = _horizontalGapBetweenPriceAndItemNameForMediumBarcode;
            _horizontalGapBetweenVendorNameAndFirmName = _horizontalGapBetweenVendorNameAndFirmNameForMediumBarcode;
            _heightOfBarcodeLine = _heightOfLineForMediumBarcode;
            _heightOffsetOfFont = _heightOffsetOfFontForMediumBarcode;
            DrawPrintableBarcode();
        }

        /// <summary>
        /// Returns null when DataContext is unset or is not a BarcodePrintViewModel.
        /// DrawPrintableBarcode then leaves the canvas empty after clearing it.
        /// </summary>
        private BarcodePrintViewModel ViewModel()
        {
            return this.DataContext as BarcodePrintViewModel;
        }


        /// <summary>
        /// Clears the canvas and rebuilds it from scratch on each call. topOffset runs downward
        /// across all labels, while leftOffset moves across one row and returns to
        /// DefaultLeftOffset whenever a new row starts.
        /// </summary>
        private void DrawPrintableBarcode()
        {
            barcodeCanvas.Children.Clear();
            if (ViewModel() != null)
            {
                // Narrow bars are 1 unit wide and wide bars 3 units.
                int _narrowLineWidth = 1;
                int _wideLineWidth = _narrowLineWidth * 3;

                int topOffset = DefaultTopOffset;

                // Each entry produces one label per unit of Quantity, so a Quantity of zero or
                // less draws nothing for that entry. leftOffset is reset here per entry and again
                // at the bottom of every label.
                foreach (PrintableBarcode pb in this.ViewModel().PrintableBarcodeList)
                {
                    int leftOffset = DefaultLeftOffset;

                    for (int itemQuantity = 0; itemQuantity < pb.Quantity; itemQuantity++)
                    {
                        // The colour toggle is reset for each label, so the first bar of every
                        // label is black.
                        int isBlackLine = 0;
                        #region PriceRegion
                        // Trim is called without a null check here and in the item name, item
                        // code, description, vendor and firm regions. Only ExtraInformation is
                        // tested for null before it is trimmed.
                        if (pb.PriceText.Trim().Length > 0)
                        {
                            TextBlock priceTextBlock = new TextBlock();
                            priceTextBlock.Text = pb.PriceText;
                            priceTextBlock.FontSize = _priceFontHeight;
                            priceTextBlock.FontFamily = this.PriceFont;
                            priceTextBlock.FontWeight = FontWeights.Bold;

                            // The block is arranged into a zero-size rect before it joins the
                            // canvas. The offset arithmetic below reads ActualWidth and
                            // ActualHeight after this call.
                            Rect rect = new Rect(0, 0, 0, 0);
                            priceTextBlock.Arrange(rect);

                            Canvas.SetLeft(priceTextBlock, leftOffset);
                            Canvas.SetTop(priceTextBlock, topOffset);
                            barcodeCanvas.Children.Add(priceTextBlock);

                            // Worked example with the medium preset: a price 40 wide placed at 10
                            // ends at 50, which raises the maximum if it was below that. The item
                            // name then starts at 10 + 40 + 10 = 60.
                            if (_maxCurrentPosition < leftOffset + (int)priceTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)priceTextBlock.ActualWidth;
                            }
                            leftOffset = leftOffset + (int)priceTextBlock.ActualWidth + _horizontalGapBetweenPriceAndItemName;
                        }
                        #endregion

                        #region ItemNameRegion
                        // The item name shares the price row. Only this block moves down to the
                        // bar row, by the item name's height plus the price-to-bar gap. If the
                        // item name is blank, the bars start on the price row, to the right of the
                        // price.
                        if (pb.ItemName.Trim().Length > 0)
                        {
                            TextBlock itemNameTextBlock = new TextBlock();
                            itemNameTextBlock.TextAlignment = TextAlignment.Right;
                            itemNameTextBlock.Text = pb.ItemName;
                            itemNameTextBlock.FontSize = _itemNameFontHeight;
                            itemNameTextBlock.FontFamily = this.ItemNameFont;
                            itemNameTextBlock.FontWeight = FontWeights.Bold;

                            Rect rect = new Rect(0, 0, 0, 0);
                            itemNameTextBlock.Arrange(rect);

                            Canvas.SetLeft(itemNameTextBlock, leftOffset);
                            Canvas.SetTop(itemNameTextBlock, topOffset);
                            barcodeCanvas.Children.Add(itemNameTextBlock);

                            if (_maxCurrentPosition < leftOffset + (int)itemNameTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)itemNameTextBlock.ActualWidth;
                            }

                            leftOffset = DefaultLeftOffset;
                            topOffset = topOffset + (int)itemNameTextBlock.ActualHeight + _verticalGapBetweenPriceAndBarcode;
                        }
                        #endregion

                        #region BarcodeRegion
                        // Bars start 5 units right of the current offset, which is 15 when the
                        // item name has reset the row to DefaultLeftOffset.
                        leftOffset += 5;
                        // Walks the encoded string, where 't' gives a narrow bar and 'w' a wide
                        // one, and each character alternates black and white. Any other character
                        // still flips the colour and adds a rectangle, but leftOffset does not
                        // move. Worked example: "twt" starting at 15 draws black 15–16, white
                        // 16–19 and black 19–20, leaving leftOffset at 20.
                        for (int barcodeEncodeCharacten = 0, j = pb.EncodedData.Length; barcodeEncodeCharacten < j; barcodeEncodeCharacten++)
                        {
                            System.Windows.Shapes.Rectangle barcodeLine = new System.Windows.Shapes.Rectangle();
                            barcodeLine.Height = _heightOfBarcodeLine;

                            if (isBlackLine == 0)
                            {
                                isBlackLine = 1;
                                barcodeLine.Fill = new SolidColorBrush(Colors.Black);
                            }
                            else
                            {
                                isBlackLine = 0;
                                barcodeLine.Fill = new SolidColorBrush(Colors.White);
                            }

                            Canvas.SetLeft(barcodeLine, leftOffset);
                            Canvas.SetTop(barcodeLine, topOffset);

                            if (pb.EncodedData[barcodeEncodeCharacten] == 't')
                            {
                                barcodeLine.Width = _narrowLineWidth;
                                leftOffset += _narrowLineWidth;
                            }
                            else if (pb.EncodedData[barcodeEncodeCharacten] == 'w')
                            {
                                barcodeLine.Width = _wideLineWidth;
                                leftOffset += _wideLineWidth;
                            }

                            barcodeCanvas.Children.Add(barcodeLine);
                            if (_maxCurrentPosition < leftOffset + (int)barcodeLine.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)barcodeLine.ActualWidth;
                            }
                        }
                        // Moves below the bars by the bar height plus the bar-to-code gap, 20 + 1
                        // with the medium preset. This happens whether or not any text follows.
                        topOffset = topOffset + _heightOfBarcodeLine + _verticalGapBetweenBarcodeAndItemCode;
                        #endregion

                        #region ItemCodeRegion
                        // From here leftOffset still holds the right end of the last bar, and the
                        // item code placement depends on it.
                        if (pb.ItemCodeText.Trim().Length > 0)
                        {
                            TextBlock itemCodeTextBlock = new TextBlock();
                            itemCodeTextBlock.Text = pb.ItemCodeText;
                            itemCodeTextBlock.FontSize = _itemCodeFontHeight;
                            itemCodeTextBlock.FontFamily = this.ItemCodeFont;
                            itemCodeTextBlock.FontWeight = FontWeights.Bold;

                            Rect rect = new Rect(0, 0, 0, 0);
                            itemCodeTextBlock.Arrange(rect);

                            // Centres the code over the span from 0 to the right end of the bars.
                            // Worked example: bars ending at 215 and a code 41 wide put the code's
                            // left edge at (215 − 41) / 2 = 87.
                            Canvas.SetLeft(itemCodeTextBlock, (leftOffset - itemCodeTextBlock.ActualWidth) / 2);
                            Canvas.SetTop(itemCodeTextBlock, topOffset);
                            barcodeCanvas.Children.Add(itemCodeTextBlock);

                            topOffset = topOffset + (int)itemCodeTextBlock.ActualHeight + _verticalGapBetweenItemCodeAndDescription;

                            if (_maxCurrentPosition < leftOffset + (int)itemCodeTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)itemCodeTextBlock.ActualWidth;
                            }
                        }
                        #endregion

                        #region DescriptionRegion  
                        // The description, vendor and extra information each start again at
                        // DefaultLeftOffset on a row of their own.
                        if (pb.DescriptionText.Trim().Length > 0)
                        {
                            TextBlock descriptionTextBlock = new TextBlock();
                            descriptionTextBlock.Text = pb.DescriptionText;
                            descriptionTextBlock.FontSize = _descriptionFontHeight;
                            descriptionTextBlock.FontFamily = this.DescriptionFont;

                            Rect rect = new Rect(0, 0, 0, 0);
                            descriptionTextBlock.Arrange(rect);

                            leftOffset = DefaultLeftOffset;
                            Canvas.SetLeft(descriptionTextBlock, leftOffset);
                            Canvas.SetTop(descriptionTextBlock, topOffset);
                            barcodeCanvas.Children.Add(descriptionTextBlock);

                            topOffset = topOffset + (int)descriptionTextBlock.ActualHeight + _verticalGapBetweenDescriptionAndVendorName;

                            if (_maxCurrentPosition < leftOffset + (int)descriptionTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)descriptionTextBlock.ActualWidth;
                            }
                        }
                        #endregion

                        #region VendorRegion                   
                        // After the vendor name, leftOffset moves right by its width plus the
                        // vendor-to-firm gap so the firm name shares the row. The vendor block
                        // does not advance topOffset itself.
                        if (pb.VendorName.Trim().Length > 0)
                        {
                            TextBlock vendorNameTextBlock = new TextBlock();
                            vendorNameTextBlock.Text = pb.VendorName;
                            vendorNameTextBlock.FontSize = _vendorFontHeight;
                            vendorNameTextBlock.FontFamily = this.VendorFont;

                            Rect rect = new Rect(0, 0, 0, 0);
                            vendorNameTextBlock.Arrange(rect);

                            leftOffset = DefaultLeftOffset;
                            Canvas.SetLeft(vendorNameTextBlock, leftOffset);
                            Canvas.SetTop(vendorNameTextBlock, topOffset);
                            barcodeCanvas.Children.Add(vendorNameTextBlock);

                            if (_maxCurrentPosition < leftOffset + (int)vendorNameTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)vendorNameTextBlock.ActualWidth;
                            }

                            leftOffset = leftOffset + (int)vendorNameTextBlock.ActualWidth + _horizontalGapBetweenVendorNameAndFirmName;
                        }
                        #endregion

                        #region FirmRegion
                        // The firm name advances the shared row by its own height. If FirmName is
                        // blank while a vendor is present, topOffset stays on the vendor row, and
                        // the extra information is then drawn at that same top.
                        if (pb.FirmName.Trim().Length > 0)
                        {
                            TextBlock firmNameTextBlock = new TextBlock();
                            firmNameTextBlock.TextAlignment = TextAlignment.Right;
                            firmNameTextBlock.Text = pb.FirmName;
                            firmNameTextBlock.FontSize = _firmFontHeight;
                            firmNameTextBlock.FontFamily = this.FirmFont;

                            Rect rect = new Rect(0, 0, 0, 0);
                            firmNameTextBlock.Arrange(rect);

                            Canvas.SetLeft(firmNameTextBlock, leftOffset);
                            Canvas.SetTop(firmNameTextBlock, topOffset);
                            barcodeCanvas.Children.Add(firmNameTextBlock);

                            if (_maxCurrentPosition < leftOffset + (int)firmNameTextBlock.ActualWidth)
                            {
                                _maxCurrentPosition = leftOffset + (int)firmNameTextBlock.ActualWidth;
                            }

                            topOffset = topOffset + (int)firmNameTextBlock.ActualHeight + _verticalGapBetweenVendorNameAndExtraInformation;
                        }
                        #endregion

                        #region ExtraInformationRegion
                        // With non-blank extra information, the row advances by its height plus
                        // half the label gap. A null value and a blank value both advance only by
                        // the half gap.
                        if (pb.ExtraInformation != null)
                        {
                            if (pb.ExtraInformation.Trim().Length > 0)
                            {
                                TextBlock extraInformationTextBlock = new TextBlock();
                                extraInformationTextBlock.Text = pb.ExtraInformation;
                                extraInformationTextBlock.FontSize = _extraInformationFontHeight;
                                extraInformationTextBlock.FontFamily = this.ExtraInformationFont;

                                Rect rect = new Rect(0, 0, 0, 0);
                                extraInformationTextBlock.Arrange(rect);

                                leftOffset = DefaultLeftOffset;
                                Canvas.SetLeft(extraInformationTextBlock, leftOffset);
                                Canvas.SetTop(extraInformationTextBlock, topOffset);
                                barcodeCanvas.Children.Add(extraInformationTextBlock);

                                if (_maxCurrentPosition < leftOffset + (int)extraInformationTextBlock.ActualWidth)
                                {
                                    _maxCurrentPosition = leftOffset + (int)extraInformationTextBlock.ActualWidth;
                                }

                                topOffset = topOffset + (int)extraInformationTextBlock.ActualHeight + _verticalGapBetweenBarcodes / 2;
                            }
                            else
                            {
                                topOffset += _verticalGapBetweenBarcodes / 2;
                            }
                        }
                        else
                        {
                            topOffset += _verticalGapBetweenBarcodes / 2;
                        }
                        #endregion

                        #region BottomRegion
                        // The separator is 1 unit high and _maxCurrentPosition wide, starting at
                        // DefaultLeftOffset. After it, the second half of the label gap is added.
                        System.Windows.Shapes.Rectangle bottomLine = new System.Windows.Shapes.Rectangle();
                        bottomLine.Height = 1;
                        bottomLine.Width = _maxCurrentPosition;
                        bottomLine.Fill = new SolidColorBrush(Colors.Black);

                        leftOffset = DefaultLeftOffset;
                        Canvas.SetLeft(bottomLine, leftOffset);
                        Canvas.SetTop(bottomLine, topOffset);
                        barcodeCanvas.Children.Add(bottomLine);
                        topOffset += _verticalGapBetweenBarcodes / 2;
                        #endregion

                        // Canvas height follows topOffset after every label, so at the end it
                        // covers the whole strip. The two UpdateLayout calls make the scroll
                        // viewer pick up the new size at once.
                        barcodeCanvas.Height = topOffset;
                        barcodeCanvas.Width = leftOffset;
                        barcodeCanvas.UpdateLayout();
                        scrollViewer.UpdateLayout();
                    }
                }
            }
        }

        private void rbSmallLabelSize_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Performs the same preset copy as mainWnd_Loaded and then redraws. Because
        /// _maxCurrentPosition is not reset, the separator after a redraw is at least as wide as
        /// before.
        /// </summary>
        private void rbMediumLabelSize_Checked(object sender, RoutedEventArgs e)
        {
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
            _verticalGapBetweenItemCodeAndDescription = _verticalGapBetweenItemCodeAndDescriptionForMediumBarcode;
            _verticalGapBetweenDescriptionAndVendorName = _verticalGapBetweenDescriptionAndVendorNameForMediumBarcode;
            _verticalGapBetweenVendorNameAndExtraInformation = _verticalGapBetweenVendorNameAndExtraInformationForMediumBarcode;
            _horizontalGapBetweenPriceAndItemName = _horizontalGapBetweenPriceAndItemNameForMediumBarcode;
            _horizontalGapBetweenVendorNameAndFirmName = _horizontalGapBetweenVendorNameAndFirmNameForMediumBarcode;
            _heightOfBarcodeLine = _heightOfLineForMediumBarcode;
            _heightOffsetOfFont = _heightOffsetOfFontForMediumBarcode;
            DrawPrintableBarcode();
        }

        private void rbLargeLabelSize_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The view is scrolled back to the top before the canvas is measured and arranged for
            // printing.
            scrollViewer.ScrollToTop();
            List<string> errors = new List<string>();
            // If validation fails, the collected messages are shown instead of printing, and the
            // window stays open.
            if (IsValid(ref errors))
            {
                try
                {
                    // A Windows Forms dialog chooses the printer and the copy count, preselected
                    // with the label printer name from GlobalUtilities. Cancelling it leaves the
                    // window open with nothing printed.
                    System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
                    printDialog.PrinterSettings.PrinterName = GlobalUtilities.GetDefaultBarcodeLabelPrinterName();
                    if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        System.Windows.Controls.PrintDialog wpfPrintDialog = new System.Windows.Controls.PrintDialog();

                        // The new ticket carries only the copy count taken from the Forms dialog.
                        System.Printing.PrintTicket printTicket = new System.Printing.PrintTicket();
                        printTicket.CopyCount = printDialog.PrinterSettings.Copies;

                        wpfPrintDialog.PrintTicket = printTicket;

                        PrintServer PrintServer = new PrintServer();
                        // Searches the local and connected queues for the printer name chosen in
                        // the Forms dialog. If several queues match, the last one found is used.
                        PrintQueueCollection printers = PrintServer.GetPrintQueues(new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
                        foreach (PrintQueue printer in printers)
                        {
                            if (printer.Name == printDialog.PrinterSettings.PrinterName)
                            {
                                wpfPrintDialog.PrintQueue = printer;
                            }
                        }

                        // The canvas is measured against the printable area of the dialog that now
                        // holds the chosen queue and ticket.
                        barcodeCanvas.Measure(new System.Windows.Size(wpfPrintDialog.PrintableAreaWidth, wpfPrintDialog.PrintableAreaHeight));

                        // Centres the strip horizontally, then adds the configured left margin.
                        // Worked example: printable width 400, _maxCurrentPosition 201 and margin
                        // 3 give 200 − 100 + 3 = 103, because integer division drops the half.
                        int currentLeftPosition = (int)(wpfPrintDialog.PrintableAreaWidth / 2) - _maxCurrentPosition / 2 + GlobalUtilities.GetBarcodeLeftMargin();
                        int currentTopPosition = GlobalUtilities.GetBarcodeTopMargin();
                        barcodeCanvas.Arrange(new Rect(new Point(currentLeftPosition, currentTopPosition), barcodeCanvas.DesiredSize));

                        // The arranged position is passed on to the helper, so the same offsets
                        // decide where the strip lands on the page.
                        FixedDocument fixedDocument = PrintHelper.GetFixedDocument(barcodeCanvas, wpfPrintDialog, currentLeftPosition, currentTopPosition);
                        wpfPrintDialog.PrintDocument(fixedDocument.DocumentPaginator, "StoreAssistant Barcode");
                        // The window closes only after PrintDocument returns. An exception
                        // anywhere in the try block shows an error box with the exception message
                        // and leaves the window open.
                        this.Close();
                    }



                }
                catch (Exception ex)
                {
                    MessageBoxInvoker.Instance.ShowError(
                            StringResource.Error_Barcode_CannotPrint,
                        StringResource.Catch_Details_Heading,
                        ex.Message,
                        StringResource.Close);
                }
            }
            else
            {
                string errorString = "";
                // The validation messages are joined into one string for a single error box.
                errorString = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(
                        StringResource.Error_Barcode_CannotPrint,
                        StringResource.Error_Errors,
                        errorString,
                        StringResource.Close);
            }
        }

        /// <summary>
        /// Prints the canvas by rendering it to a 96-dpi bitmap and slicing that bitmap into pages
        /// the height of the imageable area, using the standard WPF print dialog.
        /// </summary>
        private void PrintVisual(string description)
        {
            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
            if (pd.ShowDialog() == true)
            {
                // The starting size is saved so the canvas can be measured back to it once
                // printing is done.
                System.Windows.Size initialSize = new System.Windows.Size((int)barcodeCanvas.ActualWidth, (int)barcodeCanvas.ActualHeight);
                PrintCapabilities capabilities = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);

                double scale = capabilities.PageImageableArea.ExtentWidth / barcodeCanvas.ActualWidth;
                // The layout size is the imageable width by the canvas height. The canvas is
                // arranged at the imageable origin, and the bitmap below is sized from that
                // arranged layout.
                System.Windows.Size sz = new System.Windows.Size((int)(capabilities.PageImageableArea.ExtentWidth), (int)(barcodeCanvas.ActualHeight));
                barcodeCanvas.Measure(sz);
                barcodeCanvas.Arrange(new Rect(new Point((int)capabilities.PageImageableArea.OriginWidth, (int)capabilities.PageImageableArea.OriginHeight), sz));

                RenderTargetBitmap rtb = new RenderTargetBitmap(
                        (int)barcodeCanvas.ActualWidth,
                        (int)barcodeCanvas.ActualHeight,
                        96d,
                        96d,
                        System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(barcodeCanvas);

                FixedDocument fixedDocument = new FixedDocument();

                // Worked example: a canvas 1000 high with an imageable height of 400 gives pageTop
                // values of 0, 400 and 800, so three pages. Each page draws the whole bitmap
                // shifted up by pageTop, so only its own slice falls inside the page.
                for (int pageTop = 0; pageTop < barcodeCanvas.ActualHeight; pageTop += (int)capabilities.PageImageableArea.ExtentHeight)
                {
                    DrawingVisual drawingVisual = new DrawingVisual();
                    DrawingContext drawingContext = drawingVisual.RenderOpen();

                    drawingContext.PushTransform(new TranslateTransform(0, -pageTop));
                    drawingContext.DrawImage(rtb, new Rect(sz));
                    drawingContext.Close();

                    PageContent pageContent = new PageContent();
                    FixedPage page = new FixedPage();
                    page.Width = capabilities.PageImageableArea.ExtentWidth;
                    page.Height = capabilities.PageImageableArea.ExtentHeight;

                    VisualContainer visualContainer = new VisualContainer();
                    visualContainer.AddVisual(drawingVisual);

                    page.Children.Add(visualContainer);

                    ((IAddChild)pageContent).AddChild(page);
                    fixedDocument.Pages.Add(pageContent);
                }

                pd.PrintDocument(fixedDocument.DocumentPaginator, description);
                // Re-measures to the saved size so the on-screen layout does not keep the print
                // size.
                barcodeCanvas.Measure(initialSize);
            }
        }

        #region Validation

        /// <summary>
        /// The caller's list is cleared and then refilled through ref. The method returns true only
        /// when no name in ValidatedProperties produced a message.
        /// </summary>
        bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string error = null;
            foreach (string property in ValidatedProperties)
            {
                error = GetValidationError(property);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Names outside ValidatedProperties return null at once. Known names go to their own
        /// validator, and a null result means the property passed.
        /// </summary>
        protected string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "LeftMargin":
                    error = this.ValidateLeftMargin();
                    break;
                case "TopMargin":
                    error = this.ValidateTopMargin();
                    break;
            }
            return error;
        }

        private string ValidateLeftMargin()
        {
            return null;
        }

        private string ValidateTopMargin()
        {
            return null;
        }

        #endregion

    }
}
