/*
 * Checks that the view model's GCS pickers store the picked coordinate system, and that choosing
 * no GCS clears only the original one.
 */
using System;
using System.IO;
using RalraLin.ViewModels;
using Xunit;

namespace RalraLin.Tests
{
    public class GCSPickerTests
    {
        [Fact]
        public void PickersTakeTheHostsSelectionAndNoGCSResetsTheOriginalFilter()
        {
            DesignFiles.OpenActive(DesignFiles.MetricModel("Default", "UTM83-10"));
            string favourites = Path.Combine(DesignFiles.NewFolder(), "favorites.txt");
            File.WriteAllLines(favourites, new[] { "", "LL84", "UTM83-11" });
            Environment.SetEnvironmentVariable("MS_GEOCOORDINATE_FAVORITESFILES", favourites);
            try
            {
                MainWindowViewModel vm = new MainWindowViewModel();

                vm.SelectGCSCommandMethod();
                Assert.Equal("LL84", vm.GCS.GCSName);
                Assert.Equal("LL84", vm.GCS.GCS.Name);
                Assert.Equal("UTM83-10", vm.OrgGCS.GCSName);

                vm.SelectOrgGCSCommandMethod();
                Assert.Equal("LL84", vm.OrgGCS.GCS.Name);

                vm.OrgNoGCSCommandMethod();
                Assert.Equal("No GCS", vm.OrgGCS.GCSName);
                Assert.Null(vm.OrgGCS.GCS);
                Assert.Equal("LL84", vm.GCS.GCSName);
            }
            finally
            {
                // The variable is cleared even when an assertion fails, because every test shares
                // one process environment.
                Environment.SetEnvironmentVariable("MS_GEOCOORDINATE_FAVORITESFILES", null);
            }
        }
    }
}
