/*
 * Checks when the view model enables its Apply command and its three GCS pickers, each case on a
 * view model built over a fresh one-model metric active file.
 */
using System;
using RalraLin.ViewModels;
using Xunit;

namespace RalraLin.Tests
{
    public class EnablingRuleTests
    {
        /// <summary>
        /// Each call writes and opens a new active file, so every view model starts from the same
        /// metric model.
        /// </summary>
        private static MainWindowViewModel NewViewModel()
        {
            DesignFiles.OpenActive(DesignFiles.MetricModel("Default"));
            return new MainWindowViewModel();
        }

        [Fact]
        public void ApplyNeedsOneSetOptionTicked()
        {
            // With no set option ticked, Apply stays disabled.
            Assert.False(NewViewModel().canApplyCommand);

            var ticks = new Action<MainWindowViewModel>[]
            {
                x => x.setRemoveGCS = true, x => x.setResolution = true, x => x.setMasterUnit = true,
                x => x.setMasterUnitLabel = true, x => x.setSubUnit = true, x => x.setSubUnitLabel = true,
                x => x.setUnitDisplay = true, x => x.setAccuracy = true, x => x.setSolidsArea = true,
                x => x.setScale = true, x => x.setACSTriad = true, x => x.setFitView = true, x => x.setGCS = true
            };
            // Each of the thirteen options is ticked alone on its own view model, so any one of
            // them by itself must enable Apply.
            foreach (var tick in ticks)
            {
                MainWindowViewModel vm = NewViewModel();
                tick(vm);
                Assert.True(vm.canApplyCommand);
            }
        }

        [Fact]
        public void GCSPickersFollowUseOriginalGCSAndTheOriginalFilter()
        {
            MainWindowViewModel vm = NewViewModel();
            // By default the original GCS is used and the original filter is on, and all three
            // pickers are disabled.
            Assert.True(vm.useOrgGCS && vm.onlyifOrgGCSis);
            Assert.False(vm.canSelectGCSCommand || vm.canSelectOrgGCSCommand || vm.canOrgNoGCSCommand);

            vm.useOrgGCS = false;
            Assert.True(vm.canSelectGCSCommand && vm.canSelectOrgGCSCommand && vm.canOrgNoGCSCommand);

            // Clearing the filter as well leaves only the target GCS picker enabled.
            vm.onlyifOrgGCSis = false;
            Assert.True(vm.canSelectGCSCommand);
            Assert.False(vm.canSelectOrgGCSCommand || vm.canOrgNoGCSCommand);
        }
    }
}
