using System;
using System.Configuration;
using System.IO;
using System.IO.Packaging;
using System.Linq;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    public class StartTests : StoreTest
    {
        [Fact]
        public void FirstStartMakesTheFirstFirmAndTheNextStartLoadsItAsAnEvaluationCopy()
        {
            Start();

            // The main view is shown first, so that it owns the log-on dialog.
            Assert.Equal(new[] { "ShowMainView", "ShowLogInDialog", "ShowFirmListDialog" }, Navigation.Shown.Take(3));
            Assert.Equal(new[] { StringResource.Error_Firm_NoDefaultFirm }, Navigation.Errors);
            Assert.Equal("admin", Main.CurrentUser.UserName);
            Assert.Equal("Corner Store", Main.CurrentFirm.FirmName);

            // The second start opens the last used firm and, with no licence, the demo warning.
            string warning = null;
            Restart();
            Navigation.On<DemoWarningViewModel>(vm =>
            {
                warning = vm.DemoWarningText;
                vm.ContinueEvaluationCommand.Execute(null);
            });
            Start();

            Assert.Empty(Navigation.Errors);
            Assert.Equal("Corner Store", Main.CurrentFirm.FirmName);
            Assert.Contains(GlobalUtilities.MaxEvaluationPeriode.ToString(), warning);
            Assert.False(Main.IsGenuine());
        }

        [Theory]
        [InlineData("admin", "wrong")]
        [InlineData("", "admin")]
        public void WrongOrEmptyCredentialsAreRefusedAndTheProgramEnds(string userName, string password)
        {
            bool ended = false;
            SettingsSavingEventHandler onSaving = (sender, e) => ended = true;
            Settings.Default.SettingsSaving += onSaving;
            try
            {
                Start(userName, password);
            }
            finally
            {
                Settings.Default.SettingsSaving -= onSaving;
            }

            Assert.Null(Main.CurrentUser);
            Assert.Single(Navigation.Errors);
            Assert.Equal(new[] { "ShowMainView", "ShowLogInDialog" }, Navigation.Shown);
            Assert.True(ended);
        }

        [Fact]
        public void AnAddedUserKeepsTheIdTheDatabaseGaveIt()
        {
            User clerk = new User { UserName = "clerk", Password = "clerk", LastUsedWorkingMode = StringResource.WorkingModeNormal };

            Assert.True(new UserRepository().AddUser(ref clerk));

            Assert.Equal("clerk", new UserRepository().GetUser(clerk.UserId).UserName);
        }

        [Fact]
        public void AdvanceLogOnConnectsToTheServerGivenRefusingAWrongPassword()
        {
            Start();
            // The tests' database under another name: its full path.
            string server = Path.GetFullPath(ConnectionManager.Instance.GetConfiguredServer());
            string typedServer = null;
            Restart();
            Navigation.On<LogOnCredentialsViewModel>(vm =>
            {
                if (Navigation.Shown.Last() == "ShowLogInDialog")
                {
                    vm.UserName = "admin";
                    vm.ShowAdvanceLogInCommand.Execute(null);
                    return;
                }
                vm.Server = "elsewhere";
                vm.ResetServerCommand.Execute(null);
                typedServer = vm.Server;
                vm.Server = server;
                vm.Password = "wrong";
                vm.AdvanceLogOnCommand.Execute(null);
                vm.Password = "admin";
                vm.AdvanceLogOnCommand.Execute(null);
            });
            try
            {
                CoreController.Instance.PerformStartup(Navigation);

                Assert.Equal(ConnectionManager.Instance.GetConfiguredServer(), typedServer);
                Assert.Equal(new[] { StringResource.Error_LogOnCredentials_Invalid }, Navigation.Errors);
                Assert.Equal("admin", Main.CurrentUser.UserName);
                Assert.Equal("Corner Store", Main.CurrentFirm.FirmName);
                Assert.Equal(server, Settings.Default.Server);
                Assert.Equal(server, ConnectionManager.Instance.GetServer());
            }
            finally
            {
                Settings.Default.Server = "";
            }
        }

        [Fact]
        public void LicenceFilesThatDoNotDecryptAreRefusedOneAfterTheOther()
        {
            Start();
            foreach (string text in new[] { "<Id></Id><Key>K</Key>", "QUJDREVGRw==" })
            {
                string file = Path.GetTempFileName();
                File.WriteAllText(file, text);
                Navigation.PickedFile = file;

                // The second install copies over the file the first one read.
                Main.InstallLicenseCommand.Execute(null);

                Assert.Contains(StringResource.InValidLIcenseInstalledText, Navigation.Errors[Navigation.Errors.Count - 1]);
                Assert.False(Main.IsGenuine());
            }
            File.Delete(GlobalUtilities.GetInstallationPath() + GlobalUtilities.LicenseFileName + "." + GlobalUtilities.LicenseFileExtension);
        }

        [Fact]
        public void UserGuideIsInTheProgramsFolderAsAnXpsDocument()
        {
            // Help > User Guide hands this file to the system's viewer of XPS documents.
            using (Package package = Package.Open(GlobalUtilities.GetUserGuidePath(), FileMode.Open, FileAccess.Read))
            {
                PackageRelationship start = package.GetRelationshipsByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation").Single();
                PackagePart sequence = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), start.TargetUri));

                Assert.Equal("application/vnd.ms-package.xps-fixeddocumentsequence+xml", sequence.ContentType);
            }
        }
    }
}
