using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Threading;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelraRix.StoreAssistant.Tests.Support
{
    /// <summary>
    /// Base of the tests that run the program's jobs: a fresh database made from Core's schema
    /// script, the dispatcher and the navigation double, and the start through CoreController as
    /// the program joins it.
    /// </summary>
    public abstract class StoreTest
    {
        private const string ConnectionStringName = "BelraRix.StoreAssistant.Core.Properties.Settings.STOREASSISTANTConnectionString";

        static StoreTest()
        {
            // Each run starts from the declared defaults, held in memory: Mono writes every string
            // setting that was never set empty in its per-user file (on Reset and Save alike), and
            // a setting first read after that would read the empty value.
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                Settings.Default[property.Name] = new SettingsPropertyValue(property).PropertyValue;
            }
            // .NET reads this setting from the test assembly's connectionStrings; under Mono the
            // test host's settings provider reads the host's own config instead, so it is set here.
            Settings.Default["STOREASSISTANTConnectionString"] = ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString;
        }

        protected StoreTest()
        {
            Dispatcher = new TestDispatcher();
            Navigation = new TestNavigation(Dispatcher);
            CreateDatabase();
        }

        protected TestDispatcher Dispatcher { get; private set; }
        protected TestNavigation Navigation { get; private set; }
        protected MainWndViewModel Main { get { return Navigation.MainView; } }

        private static void CreateDatabase()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = Settings.Default.STOREASSISTANTConnectionString;
            File.Delete((string)builder["Data Source"]);

            DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.SqlServerCe.3.5");
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = builder.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "StoreAssistant.sql"));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Makes a category through the category list, under the named category at any depth, or at
        /// the top level.
        /// </summary>
        protected void AddCategory(string name, string parentName = null)
        {
            Navigation.On<CategoryViewModel>(vm => { vm.CategoryName = name; vm.SaveCommand.Execute(null); });
            Navigation.On<CategoryListViewModel>(vm =>
            {
                vm.SelectedCategory = parentName == null ? null : Node(vm.FirstGeneration, parentName).Category;
                vm.NewCategoryCommand.Execute(null);
            });
            Main.ShowCategoriesCommand.Execute(null);
        }

        /// <summary>
        /// The node of the named category in the category tree, at any depth; null when none.
        /// </summary>
        protected static CategoryViewModelForTreeView Node(IEnumerable<CategoryViewModelForTreeView> nodes, string name)
        {
            foreach (CategoryViewModelForTreeView node in nodes)
            {
                if (node.Category.CategoryName == name)
                {
                    return node;
                }
                CategoryViewModelForTreeView child = Node(node.ChildrenCategoryViewModelForTreeView, name);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Ends the test's view of the running program, so that the next Start begins anew with the
        /// same database.
        /// </summary>
        protected void Restart()
        {
            Navigation = new TestNavigation(Dispatcher);
        }

        /// <summary>
        /// Starts the program and logs on; on the first start the test makes the first firm in the
        /// firm list that the program opens, and loads it.
        /// </summary>
        protected void Start(string userName = "admin", string password = "admin")
        {
            // The dispatcher becomes the test method's own context here rather than in the
            // constructor: xunit would wrap a context set there, count the workers' operations in
            // the wrapper and, once the test ends, wait on a post that nothing runs.
            SynchronizationContext.SetSynchronizationContext(Dispatcher);
            Navigation.On<LogOnCredentialsViewModel>(vm =>
            {
                vm.UserName = userName;
                vm.Password = password;
                vm.LogOnCommand.Execute(null);
            });
            Navigation.On<FirmViewModel>(vm =>
            {
                vm.FirmName = "Corner Store";
                vm.ShortName = "CS";
                vm.FYStartDay = 1;
                vm.FYStartMonthText = "April";
                vm.CurrencySymbol = "Rs";
                vm.BSIRegular = "R";
                vm.BSIHidden = "H";
                vm.SaveCommand.Execute(null);
            });
            Navigation.On<FirmListViewModel>(vm =>
            {
                vm.NewFirmCommand.Execute(null);
                vm.SelectedFirm = vm.FirmList[0];
                vm.LoadFirmCommand.Execute(new List<Firm>() { vm.FirmList[0] });
            });
            CoreController.Instance.PerformStartup(Navigation);
        }
    }
}
