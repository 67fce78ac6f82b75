/*
 * Checks how the view model lists the design files of a local folder, and how it groups the models
 * of several files by resolution and storage unit.
 */
using System.IO;
using System.Linq;
using RalraLin.ViewModels;
using Xunit;

namespace RalraLin.Tests
{
    public class ModelConfigTests
    {
        [Fact]
        public void FolderFilesAreKeptByIncludeFlagsWhateverTheCaseAndSubfoldersOnlyWhenAsked()
        {
            string folder = DesignFiles.NewFolder();
            // Each file is written empty. The file under sub gets its folder created by Write.
            foreach (string name in new[] { "a.DGN", "b.cel", "c.DgnLib", "d.txt", Path.Combine("sub", "e.dgn") })
                DesignFiles.Write(Path.GetDirectoryName(Path.Combine(folder, name)), Path.GetFileName(name), "");
            DesignFiles.OpenActive(DesignFiles.MetricModel("Default"));
            // The folder path ends in a slash. The first assertion expects subfolders and DGNLIB
            // files to be included by default, and the extensions to match whatever their case.
            MainWindowViewModel vm = new MainWindowViewModel() { folderPath = folder + "/", includeCEL = false };

            // Sorting the names makes the check independent of the order in which the files are
            // found.
            Assert.Equal(new[] { "a.DGN", "c.DgnLib", "e.dgn" }, vm.getNonPWFiles().Select(Path.GetFileName).OrderBy(x => x));

            vm.includeSubFolders = false;
            vm.includeCEL = true;
            vm.includeDGNLIB = false;
            Assert.Equal(new[] { "a.DGN", "b.cel" }, vm.getNonPWFiles().Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void MissingFolderGivesNoFiles()
        {
            DesignFiles.OpenActive(DesignFiles.MetricModel("Default"));
            // The folder does not exist, and the call is expected to give an empty list.
            MainWindowViewModel vm = new MainWindowViewModel() { folderPath = Path.Combine(DesignFiles.NewFolder(), "missing") };

            Assert.Empty(vm.getNonPWFiles());
        }

        [Fact]
        public void ModelsOfSeveralFilesAreGroupedByResolutionAndStorageUnit()
        {
            string active = DesignFiles.OpenActive(DesignFiles.MetricModel("Default"), DesignFiles.MetricModel("Sheet"));
            string other = DesignFiles.Write(DesignFiles.NewFolder(), "other.dgn", DesignFiles.MetricModel("Plan"),
                "Survey|International Feet|12000|International Feet|ft|International Inches|in|MU|DecimalFourPlaces|633600000||");
            MainWindowViewModel vm = new MainWindowViewModel();

            // The active file holds two metric models, and the other file holds a third metric
            // model and an English one. This gives counts of 3 and 1 after the leading all-models
            // entry.
            vm.GetNonPWFileModelConfigs(active);
            vm.GetNonPWFileModelConfigs(other);

            Assert.Equal(new[] { "All Model Configurations", "Resolution: 1000 / Meter (Model Count: 3)", "Resolution: 12000 / International Foot (Model Count: 1)" },
                vm.ModelConfigList.Select(x => x.DisplayString));
        }
    }
}
