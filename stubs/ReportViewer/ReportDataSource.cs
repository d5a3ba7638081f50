// Stand-in for Microsoft's ReportViewer ReportDataSource, ReportParameter, Warning and LocalProcessingException,
// used because no registry serves them here. They only carry what the forms give them.
using System;
using System.Collections.Specialized;
using System.Data;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A table given to the report under the name of one of the template's data sets.
    /// </summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            this.Name = name;
            this.Value = dataSourceValue;
        }

        public string Name { get; private set; }

        public DataTable Value { get; private set; }
    }

    /// <summary>
    /// A value given to one of the template's parameters.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            this.Name = name;
            this.Values = new StringCollection();
            this.Values.Add(value);
        }

        public string Name { get; private set; }

        public StringCollection Values { get; private set; }
    }

    /// <summary>
    /// A warning of a render. This stand-in gives none.
    /// </summary>
    public sealed class Warning
    {
    }

    /// <summary>
    /// Thrown when the report can not be processed.
    /// </summary>
    public sealed class LocalProcessingException : Exception
    {
        public LocalProcessingException(string message)
            : base(message)
        {
        }
    }
}
