/*
 * Checks that the options, password, working mode and evaluation period are read back correctly by
 * the next opening of a dialog or the next Restart and Start. Each test plays its dialog through a
 * Navigation.On handler registered before the Main command that opens it. Tests that touch
 * Settings.Default save the old values first and write them back in finally.
 */
using System;
using System.Configuration;
using System.Linq;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Tests.Support;
using Xunit;

namespace BelraRix.StoreAssistant.Tests.Jobs
{
    /// <summary>
    /// Options, password, working mode and the evaluation period. Core's Settings outlive a test,
    /// so each test puts back what it changes.
    /// </summary>
    public class SettingsTests : StoreTest
    {
        [Fact]
        public void OptionsAreSavedAndReadBackAfterAWrongBillCopiesIsRefused()
        {
            // The old values are kept so the finally block can write them back after the dialog's
            // save.
            short copies = Settings.Default.BillCopies;
            string taxName = Settings.Default.TaxName;
            string note = Settings.Default.BillNote1;
            bool printFirmName = Settings.Default.PrintFirmNameOnBill;
            try
            {
                Start();
                // Clears errors from Start, so Single below sees only the refused save.
                Navigation.Errors.Clear();
                Navigation.On<OptionViewModel>(vm =>
                {
                    // Zero copies is refused. The second save, with 2, is the one kept.
                    vm.BillCopiesText = "0";
                    vm.SaveCommand.Execute(null);
                    vm.BillCopiesText = "2";
                    vm.TaxName = "GST";
                    vm.BillNote1 = "Goods once sold, are not taken back.";
                    vm.PrintFirmNameOnBill = false;
                    vm.SaveCommand.Execute(null);
                });
                Main.ShowOptionsCommand.Execute(null);

                Assert.Contains(StringResource.Error_Option_InvalidBillCopies, Navigation.Errors.Single());

                // The dialog shows the saved options when it is opened again.
                OptionViewModel shown = null;
                Navigation.On<OptionViewModel>(vm => shown = vm);
                Main.ShowOptionsCommand.Execute(null);

                Assert.Equal("2", shown.BillCopiesText);
                Assert.Equal("GST", shown.TaxName);
                Assert.Equal("Goods once sold, are not taken back.", shown.BillNote1);
                Assert.False(shown.PrintFirmNameOnBill);
            }
            finally
            {
                Settings.Default.BillCopies = copies;
                Settings.Default.TaxName = taxName;
                Settings.Default.BillNote1 = note;
                Settings.Default.PrintFirmNameOnBill = printFirmName;
                // Save stores the restored values, undoing what the dialog's save wrote.
                Settings.Default.Save();
            }
        }

        [Fact]
        public void WrongCurrentPasswordIsRefusedAndTheNewPasswordLogsOnAtTheNextStart()
        {
            Start();
            Navigation.Errors.Clear();
            Navigation.On<ChangePasswordViewModel>(vm =>
            {
                // The first save uses a wrong current password and is refused; the second keeps
                // the same new and confirm fields.
                vm.CurrentPassword = "wrong";
                vm.NewPassword = "secret7";
                vm.ConfirmPassword = "secret7";
                vm.SaveCommand.Execute(null);
                // The current password that Start is expected to log on with.
                vm.CurrentPassword = "admin";
                vm.SaveCommand.Execute(null);
            });
            Main.ShowChangePasswordCommand.Execute(null);

            Assert.Contains(StringResource.Error_ChangePassword_CurrentPassword_Wrong, Navigation.Errors.Single());

            Restart();
            Start("admin", "admin");
            // The old password no longer logs on, so no user is set.
            Assert.Null(Main.CurrentUser);

            Restart();
            Start("admin", "secret7");
            Assert.Equal("admin", Main.CurrentUser.UserName);
        }

        [Fact]
        public void WorkingModeDecidesWhetherHiddenRecordsAreLeftOutAndIsKeptForTheNextLogOn()
        {
            bool excludeHidden = Settings.Default.ExcludeHidden;
            try
            {
                Start();
                // A fresh start is in normal mode, which sets ExcludeHidden to true.
                Assert.True(Main.IsWorkingModeNormal);
                Assert.True(Settings.Default.ExcludeHidden);

                Main.SwitchToAdvanceModeCommand.Execute(null);
                Assert.True(Main.IsWorkingModeAdvance);
                Assert.False(Settings.Default.ExcludeHidden);

                Restart();
                Start();
                // Advance mode and its ExcludeHidden = false survive a restart.
                Assert.True(Main.IsWorkingModeAdvance);
                Assert.False(Settings.Default.ExcludeHidden);

                Main.SwitchToNormalModeCommand.Execute(null);
                Restart();
                Start();
                Assert.True(Main.IsWorkingModeNormal);
                Assert.True(Settings.Default.ExcludeHidden);
            }
            finally
            {
                Settings.Default.ExcludeHidden = excludeHidden;
            }
        }

        /// <summary>
        /// Runs once with days still left and once one day past the evaluation period.
        /// </summary>
        [Theory]
        [InlineData(10)]
        [InlineData(GlobalUtilities.MaxEvaluationPeriode + 1)]
        public void DemoWarningCountsTheDaysLeftAndAnExpiredTrialOffersNoWayOn(int daysInUse)
        {
            DateTime installationDate = Settings.Default.InstallationDate;
            bool ended = false;
            // Sets the flag on any settings save, which the test uses as the sign of a shutdown.
            SettingsSavingEventHandler onSaving = (sender, e) => ended = true;
            try
            {
                Start();
                // The installation date is moved back by daysInUse whole days. Restart follows so
                // the next Start reads it.
                Settings.Default.InstallationDate = DateTime.Now.NullifyTimeComponant().AddDays(-daysInUse);
                string warning = null;
                bool canContinue = true;
                Restart();
                Navigation.On<DemoWarningViewModel>(vm =>
                {
                    warning = vm.DemoWarningText;
                    canContinue = vm.ContinueEvaluationCommand.CanExecute(null);
                    if (canContinue)
                    {
                        vm.ContinueEvaluationCommand.Execute(null);
                    }
                });
                // Subscribed only now, so saves made during setup do not set the flag.
                Settings.Default.SettingsSaving += onSaving;
                Start();

                // For example, one day past the period gives max(0, -1) = 0 days left, and the
                // continue command is disabled.
                int daysLeft = Math.Max(0, GlobalUtilities.MaxEvaluationPeriode - daysInUse);
                Assert.Contains(" " + daysLeft + " ", warning);
                Assert.Equal(daysLeft > 0, canContinue);
                // An expired trial ends the program after the warning (PerformShutdown saves the
                // settings); with days left it goes on.
                Assert.Equal("ShowDemoWarningDialog", Navigation.Shown.Last());
                // Only the expired trial saves settings, through its shutdown.
                Assert.Equal(daysLeft == 0, ended);
            }
            finally
            {
                Settings.Default.SettingsSaving -= onSaving;
                Settings.Default.InstallationDate = installationDate;
                // The restored installation date is saved, so later runs start with the real trial
                // period.
                Settings.Default.Save();
            }
        }
    }
}
