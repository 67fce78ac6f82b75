/*
 * Checks that changeModelUnits rewrites the units of every model of the active design file to
 * international feet, reading the file back from disk to see what was saved.
 */
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using RalraLin.Globals;
using Xunit;

namespace RalraLin.Tests
{
    public class GlobalMethodsTests
    {
        [Fact]
        public void ChangeModelUnitsConvertsEveryLoadedModelToInternationalFeetOnDisk()
        {
            string path = DesignFiles.OpenActive(DesignFiles.MetricModel("Default"), DesignFiles.MetricModel("Sheet"));
            DgnFile active = Session.Instance.GetActiveDgnFile();
            // Both models are loaded first, so each one is loaded when the conversion runs.
            foreach (ModelIndex index in active.GetModelIndexCollection())
                active.LoadRootModelById(out _, index.Id);

            GlobalMethods.changeModelUnits();

            var models = DesignFiles.ReadBack(path);
            Assert.Equal(2, models.Count);
            foreach (DgnModel model in models)
            {
                ModelInfo info = model.GetModelInfo();
                Assert.Equal("International Feet", info.GetStorageUnit().GetName(false, true));
                Assert.Equal(12000, info.UorPerStorage);
                Assert.Equal("International Feet", info.GetMasterUnit().GetName(false, true));
                Assert.Equal("International Inches", info.GetSubUnit().GetName(false, true));
                Assert.Equal(PrecisionFormat.DecimalFourPlaces, info.LinearPrecision);
                // The 1 km extent is not kept. 10 miles is 16093.44 m, which is 52800 ft, and
                // 52800 ft at 12000 UORs per foot gives 633600000.
                Assert.Equal(16093.44 * 12000 / 0.3048, info.SolidExtent, 3);
            }
        }
    }
}
