/*
 * Holds a list of barcodes to print and the barcode template text, and turns a barcode's encoded
 * pattern into a bitmap of vertical bars. CreateBarcodeLinesBitmap asks
 * GetRequiredWidthBarcodeLinesImage for the pixel width and paints alternating black and white
 * bars onto a white bitmap. It then saves the bitmap in the temporary barcode folder under a name
 * built by GetTempBarcodeLinesFileName. The template is read lazily from the application settings,
 * which are seeded with a default when blank.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class BarcodePrintViewModel : WorkspaceViewModel
    {
        #region Private Fields

        /// <summary>
        /// Bar widths in pixels; a wide bar is three times a narrow one.
        /// GetRequiredWidthBarcodeLinesImage and CreateBarcodeLinesBitmap both use these constants,
        /// so the computed image width matches the drawn width.
        /// </summary>
        private const int _thinBarcodeLineWidth = 2;
        private const int _thickBarcodeLineWidth = 6;

        private RelayCommand _printCommand;

        private ObservableCollection<PrintableBarcode> _printableBarcodes = new ObservableCollection<PrintableBarcode>();

        /// <summary>
        /// Cache for BarcodeTemplate; String.Empty means the value has not yet been loaded from
        /// settings.
        /// </summary>
        private String _defaultBarcodeTemplate = String.Empty;

        #endregion Private Fields
        #region Constructor

        public BarcodePrintViewModel()
        {
        }

        #endregion Constructor

        #region Commanding

        /// <summary>
        /// Created on first access and then reused, so the view keeps binding to the same command
        /// instance.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(param => Print());
                }

                return _printCommand;
            }
        }

        #endregion Commanding

        #region Common Properties

        public ObservableCollection<PrintableBarcode> PrintableBarcodeList
        {
            get { return _printableBarcodes; }
            private set
            {
                _printableBarcodes = value;
                OnPropertyChanged("PrintableBarcodeList");
            }
        }

        public string TitleName
        {
            get
            {
                return StringResource.BarcodePrintList;
            }
        }

        #endregion Common Properties

        #region Specific Properties

        public String BarcodeTemplate
        {
            get
            {
                // A null or empty setting is first replaced by
                // GlobalUtilities.GetDefaultBarcodeTemplate() and then cached. Later reads return
                // the cache without touching Settings, as long as the cached text is not empty.
                if (_defaultBarcodeTemplate.IsEmpty())
                {
                    if (Settings.Default.DefaultBarcodeTemplate != null)
                    {
                        if (Settings.Default.DefaultBarcodeTemplate.IsEmpty())
                        {
                            Settings.Default.DefaultBarcodeTemplate = GlobalUtilities.GetDefaultBarcodeTemplate();
                        }
                    }
                    else
                    {
                        Settings.Default.DefaultBarcodeTemplate = GlobalUtilities.GetDefaultBarcodeTemplate();
                    }
                    _defaultBarcodeTemplate = Settings.Default.DefaultBarcodeTemplate;
                }
                return _defaultBarcodeTemplate;
            }
            // Only the cached value changes and the view is notified; Settings.Default is not
            // written here. Assigning the current value returns early, so no change event fires.
            set
            {
                if (value == _defaultBarcodeTemplate)
                {
                    return;
                }
                _defaultBarcodeTemplate = value;
                OnPropertyChanged("BarcodeTemplate");
            }
        }



        #endregion Specific Properties

        #region Command Methods

        /// <summary>
        /// Serializes the image as BMP into memory; MemoryStream.ToArray still returns the written
        /// bytes after Close.
        /// </summary>
        private static byte[] ImageToByte(Image img)
        {
            byte[] imageData = new byte[0];
            MemoryStream imageStream = new MemoryStream();
            img.Save(imageStream, System.Drawing.Imaging.ImageFormat.Bmp);
            imageStream.Close();
            imageData = imageStream.ToArray();
            return imageData;
        }

        /// <summary>
        /// On success, returns true and sets barcodeImageFileName to the saved file path. On any
        /// exception, the error is reported, false is returned and barcodeImageFileName keeps its
        /// old value.
        /// </summary>
        private bool CreateBarcodeLinesBitmap(PrintableBarcode printableBarcode, ref string barcodeImageFileName)
        {
            bool success = false;
            try
            {
                // If EncodedData has no 't' or 'w', the width is 0, and new Bitmap(0, ...) throws
                // ArgumentException; that lands in the catch, so the method returns false.
                int barcodeImageWidth = GetRequiredWidthBarcodeLinesImage(printableBarcode);
                int currentOffsetX = 0;
                int imageHeight = 50;
                Bitmap barcodeImage = new Bitmap(barcodeImageWidth, imageHeight);
                SolidBrush brushWhite = new SolidBrush(Color.FromArgb(255, 255, 255));
                SolidBrush brushBlack = new SolidBrush(Color.FromArgb(000, 000, 000));                
                SolidBrush currentBrush = brushWhite;
                Graphics graphics = Graphics.FromImage(barcodeImage);
                graphics.FillRectangle(currentBrush, 0, 0, barcodeImageWidth, imageHeight);
                for (int i = 0, loopTo = printableBarcode.EncodedData.Length; i < loopTo; i++)
                {
                    // The brush flips before every character, so the first bar is black and the
                    // colours alternate. Characters other than 't' and 'w' still flip the colour
                    // but draw nothing and do not advance. Example: "twt" draws black at x 0 width
                    // 2, white at x 2 width 6, then black at x 8 width 2, ending at offset 10.
                    if (currentBrush == brushBlack)
                    {
                        currentBrush = brushWhite;
                    }
                    else
                    {
                        currentBrush = brushBlack;
                    }
                    if (printableBarcode.EncodedData[i] =='t')
                    {                        
                        graphics.FillRectangle(currentBrush, currentOffsetX, 0, _thinBarcodeLineWidth, 100);                        
                        currentOffsetX = currentOffsetX + _thinBarcodeLineWidth;
                    }
                    else if (printableBarcode.EncodedData[i] == 'w')
                    {
                        graphics.FillRectangle(currentBrush, currentOffsetX, 0, _thickBarcodeLineWidth, 100);
                        currentOffsetX = currentOffsetX + _thickBarcodeLineWidth;
                    }
                }
                // The file name starts with the barcode's Data, followed by a timestamp down to
                // the second. Two saves of the same Data within one second produce the same path,
                // and the later Save replaces the earlier file.
                string barcodeLinesFileName = printableBarcode.Data;
                string barcodeLinesFilePath = GlobalUtilities.GetTemporaryBarcodeFolder() + GetTempBarcodeLinesFileName(ref barcodeLinesFileName) + GlobalUtilities.FullStop + "bmp";
                barcodeImage.Save(barcodeLinesFilePath);
                barcodeImageFileName = barcodeLinesFilePath;
                success = true;
            }
            catch (Exception ex)
            {
                ex.ReportException(ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Appends DateTime.Now's day, month, year, hour, minute and second to the given name, each
        /// part preceded by GlobalUtilities.Underscore. On exception, it reports the error and
        /// returns whatever had been built so far.
        /// </summary>
        private string GetTempBarcodeLinesFileName(ref string originalBarcodLinesFileName)
        {
            string tempBarcodeLinesFileName = String.Empty;
            try
            {
                tempBarcodeLinesFileName = originalBarcodLinesFileName + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Day + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Month + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Year + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Hour + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Minute + GlobalUtilities.Underscore;
                tempBarcodeLinesFileName = tempBarcodeLinesFileName + DateTime.Now.Second;
            }
            catch (Exception ex)
            {
                ex.ReportException(ex.Message);
            }
            return tempBarcodeLinesFileName;
        }

        /// <summary>
        /// Adds 2 for each 't' and 6 for each 'w' and ignores any other character. For "twt" the
        /// result is 10, the same offset CreateBarcodeLinesBitmap reaches after drawing.
        /// </summary>
        private int GetRequiredWidthBarcodeLinesImage(PrintableBarcode printableBarcode)
        {
            int requiredWidth = 0;
            for (int i = 0, loopTo = printableBarcode.EncodedData.Length; i < loopTo; i++)
            {
                if (printableBarcode.EncodedData[i] == 't')
                {
                    requiredWidth = requiredWidth + _thinBarcodeLineWidth;
                }
                else if (printableBarcode.EncodedData[i] == 'w')
                {
                    requiredWidth = requiredWidth + _thickBarcodeLineWidth;
                }
            }
            return requiredWidth;
        }

        #endregion Command Methods

        #region Public Methods

        public void Print()
        {
        }

        #endregion
    }


}
