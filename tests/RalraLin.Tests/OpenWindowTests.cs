/*
 * Checks the add-in's keyin table, and what the view model shows for a metric and for an English
 * active model.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using RalraLin.ViewModels;
using Xunit;

namespace RalraLin.Tests
{
    public class OpenWindowTests
    {
        [Fact]
        public void KeyinTableNamedByTheAddInOpensAndClosesTheWindow()
        {
            Assembly assembly = typeof(MainWindowViewModel).Assembly;
            Type addIn = assembly.GetType("RalraLin.RalraLinApp", true);
            Assert.True(addIn.IsSubclassOf(typeof(AddIn)));
            // The add-in class names its keyin table, an embedded resource, in its AddIn
            // attribute. The Function of each Keyin element must name the open and close methods,
            // in that order.
            string resource = addIn.GetCustomAttribute<AddInAttribute>().KeyinTree;
            XDocument table = XDocument.Load(assembly.GetManifestResourceStream(resource));
            var functions = table.Root.Elements("Keyin").Select(x => (string)x.Attribute("Function"));
            Assert.Equal(new[] { "RalraLin.Views.MainWindowView.OpenWindow", "RalraLin.Views.MainWindowView.CloseWindow" }, functions);
        }

        [Fact]
        public void ViewModelFillsTheUnitPanelFromAMetricActiveModel()
        {
            DesignFiles.OpenActive(DesignFiles.MetricModel("Default", "UTM83-10"));

            MainWindowViewModel vm = new MainWindowViewModel();

            // The model line gives a resolution of 1000 per meter, meters as the master unit and
            // millimeters as the sub unit.
            Assert.Equal("1000", vm.Resolution);
            Assert.Equal("Meters", vm.StorageUnit.unitNamePlural);
            Assert.Equal("Meters", vm.MasterUnit.unitNamePlural);
            Assert.Equal("m", vm.MasterUnitLabel);
            Assert.Equal("Millimeters", vm.SubUnit.unitNamePlural);
            Assert.Equal("mm", vm.SubUnitLabel);
            Assert.Equal(DgnUnitFormat.MUSU, vm.UnitFormat.Format);
            Assert.Equal(PrecisionFormat.DecimalThreePlaces, vm.Accuracy.Format);
            // 1000000 UORs at 1000 per meter give a solids area of 1000 in meters.
            Assert.Equal("1000", vm.SolidsArea);
            Assert.Equal("UTM83-10", vm.GCS.GCSName);
            Assert.Equal("UTM83-10", vm.OrgGCS.GCSName);
            // The title ends with the assembly's own version number.
            Assert.EndsWith(" - Version " + typeof(MainWindowViewModel).Assembly.GetName().Version, vm.TitleWithVersion);
        }

        [Fact]
        public void ViewModelShowsAnEnglishModelsSolidsAreaInMilesAndNoGCS()
        {
            DesignFiles.OpenActive("Default|International Feet|12000|International Feet|ft|International Inches|in|MU|DecimalFourPlaces|633600000||");

            MainWindowViewModel vm = new MainWindowViewModel();

            Assert.Equal("International Foot", vm.StorageUnit.unitNameSingular);
            // 633600000 UORs at 12000 per foot are 52800 ft, which is 10 miles.
            Assert.Equal(10, double.Parse(vm.SolidsArea), 9);
            // An empty GCS field in the model line shows as No GCS, and the original entry carries
            // no coordinate system.
            Assert.Equal("No GCS", vm.GCS.GCSName);
            Assert.Null(vm.OrgGCS.GCS);
        }
    }
}
