/*
 * Holds a progress percentage with an accompanying text and formats the percentage for display.
 */
using System;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class Progress
    {
        private const string PERCENTS_TEXT = "{0} %";

        public int Indicator { get; set; }

        /// <summary>
        /// Reading clamps Indicator into 0–100 and writes the clamped value back, so the getter
        /// changes the property; for example 130 becomes 100 and reads "100 %".
        /// </summary>
        public string IndicatorText
        {
            get
            {
                if (Indicator < 0)
                {
                    Indicator = 0;
                }
                else if (Indicator > 100)
                {
                    Indicator = 100;
                }
                return string.Format(PERCENTS_TEXT, Indicator);
            }
        }

        public string Text { get; set; }
    }
}
