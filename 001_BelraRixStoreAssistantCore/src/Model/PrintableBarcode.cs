using System;
using System.Text;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// One barcode label as printed: the texts around the bars and the bars themselves. encode()
    /// turns Data into EncodedData, which the printing code walks one element at a time, starting
    /// with a bar and alternating bar and space: 't' is a narrow element and 'w' a wide one.
    /// </summary>
    public class PrintableBarcode
    {
        #region Enums

        public enum BarcodeEnum
        {
            Code39
        }

        public enum YesNoEnum
        {
            No,
            Yes
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The label texts start empty rather than null, because the printing code trims them.
        /// </summary>
        public PrintableBarcode()
        {
            Data = String.Empty;
            EncodedData = String.Empty;
            PriceText = String.Empty;
            ItemName = String.Empty;
            DescriptionText = String.Empty;
            VendorName = String.Empty;
            FirmName = String.Empty;
        }

        #endregion

        #region Properties

        public BarcodeEnum BarcodeType { get; set; }

        /// <summary>
        /// With Yes, encode() adds the modulo 43 check character after the data.
        /// </summary>
        public YesNoEnum CheckDigit { get; set; }

        /// <summary>
        /// The text to encode. Code 39 holds digits, capital letters, space and - . $ / + %.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The bars written by encode(); empty until then.
        /// </summary>
        public string EncodedData { get; private set; }

        /// <summary>
        /// Number of copies of this label.
        /// </summary>
        public short Quantity { get; set; }

        public string PriceText { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// The human-readable code printed under the bars: the encoded data.
        /// </summary>
        public string ItemCodeText
        {
            get { return Data; }
        }

        public string DescriptionText { get; set; }

        public string VendorName { get; set; }

        public string FirmName { get; set; }

        /// <summary>
        /// Optional; null prints nothing.
        /// </summary>
        public string ExtraInformation { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Writes EncodedData for Data as Code 39: the start character '*', the data, the check
        /// character when CheckDigit is Yes, and the stop character '*'. Each character gives its 9
        /// elements (5 bars and 4 spaces, 3 of them wide) followed by one narrow space, the gap
        /// between characters. The gap follows the stop character too, so every character adds 10
        /// elements and a label always ends on a space; copies drawn one after another then each
        /// start with a bar. For example, "1" gives "*", "1", "*": "twttwtwtt" + "t" + "wttwttttw"
        /// + "t" + "twttwtwtt" + "t".
        /// </summary>
        public void encode()
        {
            string data = Data.ToUpperInvariant();

            if (CheckDigit == YesNoEnum.Yes)
            {
                int sum = 0;
                foreach (char c in data)
                {
                    sum += CharacterValue(c);
                }
                data += Code39Characters[sum % 43];
            }

            StringBuilder encodedData = new StringBuilder();
            foreach (char c in StartStopCharacter + data + StartStopCharacter)
            {
                encodedData.Append(Code39Patterns[CharacterValue(c)]);
                encodedData.Append(NarrowElement);
            }

            EncodedData = encodedData.ToString();
        }

        /// <summary>
        /// The position of the character in Code39Characters, which is also its check value.
        /// </summary>
        private static int CharacterValue(char c)
        {
            int value = Code39Characters.IndexOf(c);
            if (value < 0)
            {
                throw new ArgumentException("Code 39 can not encode the character '" + c + "'.", "Data");
            }
            return value;
        }

        #endregion

        #region Code 39 table

        private const char NarrowElement = 't';
        private const string StartStopCharacter = "*";

        /// <summary>
        /// The Code 39 characters in the order of their check values (0 to 42), followed by the
        /// start and stop character '*', which has no check value.
        /// </summary>
        private const string Code39Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%*";

        /// <summary>
        /// The 9 elements of each character of Code39Characters, in the same order, as bar, space,
        /// bar, space, bar, space, bar, space, bar.
        /// </summary>
        private static readonly string[] Code39Patterns =
        {
            "tttwwtwtt", // 0
            "wttwttttw", // 1
            "ttwwttttw", // 2
            "wtwwttttt", // 3
            "tttwwtttw", // 4
            "wttwwtttt", // 5
            "ttwwwtttt", // 6
            "tttwttwtw", // 7
            "wttwttwtt", // 8
            "ttwwttwtt", // 9
            "wttttwttw", // A
            "ttwttwttw", // B
            "wtwttwttt", // C
            "ttttwwttw", // D
            "wtttwwttt", // E
            "ttwtwwttt", // F
            "tttttwwtw", // G
            "wttttwwtt", // H
            "ttwttwwtt", // I
            "ttttwwwtt", // J
            "wttttttww", // K
            "ttwttttww", // L
            "wtwttttwt", // M
            "ttttwttww", // N
            "wtttwttwt", // O
            "ttwtwttwt", // P
            "ttttttwww", // Q
            "wtttttwwt", // R
            "ttwtttwwt", // S
            "ttttwtwwt", // T
            "wwttttttw", // U
            "twwtttttw", // V
            "wwwtttttt", // W
            "twttwtttw", // X
            "wwttwtttt", // Y
            "twwtwtttt", // Z
            "twttttwtw", // -
            "wwttttwtt", // .
            "twwtttwtt", // space
            "twtwtwttt", // $
            "twtwtttwt", // /
            "twtttwtwt", // +
            "tttwtwtwt", // %
            "twttwtwtt"  // *
        };

        #endregion
    }
}
