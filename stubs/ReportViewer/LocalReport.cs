// Stand-in for Microsoft's ReportViewer LocalReport, used because no registry serves it here. It keeps the
// report path, the data sources and the parameters it is given, and reads the .rdlc template at ReportPath
// (RDL XML: <ReportParameters><ReportParameter Name="…"> and <DataSets><DataSet Name="…">). As the real one
// does, it refuses a parameter the template does not declare (on SetParameters) and a data source the
// template does not declare (when the report is processed: RefreshReport or Render), with a
// LocalProcessingException. It renders nothing: Render produces no streams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Creates the stream a renderer writes one page to.
    /// </summary>
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    /// <summary>
    /// A report processed in the program itself from an .rdlc template.
    /// </summary>
    public class LocalReport
    {
        #region Fields
        private readonly List<ReportDataSource> _dataSources = new List<ReportDataSource>();
        private readonly Dictionary<string, ReportParameter> _parameters = new Dictionary<string, ReportParameter>();
        private string _templatePath;
        private HashSet<string> _declaredParameters;
        private HashSet<string> _declaredDataSets;
        #endregion

        #region Properties
        /// <summary>
        /// The file path of the .rdlc template.
        /// </summary>
        public string ReportPath { get; set; }

        public IList<ReportDataSource> DataSources
        {
            get { return this._dataSources; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets one parameter's value; the template must declare the parameter.
        /// </summary>
        public void SetParameters(ReportParameter parameter)
        {
            this.ReadTemplate();
            if (!this._declaredParameters.Contains(parameter.Name))
            {
                throw new LocalProcessingException("An attempt was made to set a report parameter '" + parameter.Name
                    + "' that is not defined in this report.");
            }
            this._parameters[parameter.Name] = parameter;
        }

        /// <summary>
        /// Processes the report and renders it into no streams.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            this.Process();
            warnings = new Warning[0];
        }

        /// <summary>
        /// Checks that the template declares every data source given.
        /// </summary>
        internal void Process()
        {
            this.ReadTemplate();
            foreach (ReportDataSource dataSource in this._dataSources)
            {
                if (!this._declaredDataSets.Contains(dataSource.Name))
                {
                    throw new LocalProcessingException("The data source '" + dataSource.Name
                        + "' is not a data set of this report.");
                }
            }
        }

        /// <summary>
        /// Reads the parameter and data set names the template at ReportPath declares, once per path.
        /// </summary>
        private void ReadTemplate()
        {
            if (this._templatePath == this.ReportPath && this._declaredParameters != null)
            {
                return;
            }
            XElement report = XDocument.Load(this.ReportPath).Root;
            XNamespace ns = report.Name.Namespace;
            this._declaredParameters = new HashSet<string>(report.Elements(ns + "ReportParameters")
                .Elements(ns + "ReportParameter").Select(p => (string)p.Attribute("Name")));
            this._declaredDataSets = new HashSet<string>(report.Elements(ns + "DataSets")
                .Elements(ns + "DataSet").Select(d => (string)d.Attribute("Name")));
            this._templatePath = this.ReportPath;
        }
        #endregion
    }
}
