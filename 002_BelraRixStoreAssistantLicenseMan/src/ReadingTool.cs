/*
 * Reads a whole file once in the constructor, decrypts it with EDEngine and keeps the text so
 * GetText can return what lies between a start tag and an end tag. If reading or decrypting
 * throws, the message is printed and the data stays null, so GetText then returns an empty string.
 */
using System;
using System.IO;
using System.Linq;

namespace BelraRix.StoreAssistant.LicenseManager.Reader {
    public class ReadingTool {
        private readonly string _fileName;
        private readonly string _fileData;

        public ReadingTool(string fileName) {
            if (fileName.Count() <= 0) {
                throw new System.ArgumentNullException("File not specified");
            }
            else {
                _fileName = fileName;
            }
            try {
                StreamReader sr = new StreamReader(_fileName);
                string inputData = sr.ReadToEnd();
                sr.Close();
                EDEngine ede = new EDEngine();
                _fileData = ede.DecryptString(inputData);
            }
            catch (Exception e) {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }
        }

        public string GetText(string startTag, string endTag) {
            string retString = string.Empty;
            int indexA = -1;
            int indexB = -1;

            if (_fileData == null) {
                return retString;
            }

            indexA = _fileData.IndexOf(startTag);

            if (!(indexA < 0 || indexA >= _fileData.Count())) {
                // The end tag is searched from the start of the data, so an end tag found before
                // the start tag gives an empty result.
                indexB = _fileData.IndexOf(endTag);

                if (!(indexB < 0 || indexB >= _fileData.Count())) {
                    if (indexB > indexA) {
                        // For "<a>x</a>" with tags "<a>" and "</a>": indexA is 0 and indexB is 4,
                        // so the text starts at 3 with length 4-0-3=1, giving "x".
                        retString = _fileData.Substring(indexA + startTag.Length, indexB - indexA - startTag.Length);
                    }
                }
            }

            return retString;
        }
    }
}
