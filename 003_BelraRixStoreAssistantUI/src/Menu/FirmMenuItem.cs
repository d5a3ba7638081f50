/*
 * Extends the WPF menu item so each item can hold its own long firm identifier.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core;
using Microsoft.Reporting.WinForms;
using System.Data.SqlClient;
using BelraRix.StoreAssistant.Core.BLL;
namespace BelraRix.StoreAssistant.UI.Menu
{
    public class FirmMenuItem : MenuItem
    {
        public long FirmId { get; set; }
    }
}
