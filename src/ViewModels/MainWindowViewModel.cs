/*
 * Drives a WPF-bound window that batch-changes resolution, working units and labels, unit display,
 * accuracy, solids area, scale, GCS, ACS triad and view fit. It works across the models of the
 * active design file, or of every DGN, CEL and DGNLIB file in a local or PW folder. The bound
 * properties hold the user's choices: refresh() seeds them from the active model, and
 * populateModelConfig() groups models by resolution and storage unit so that one group can be
 * targeted. Apply validates the input, then setupFilesForProcess() collects the files. For each
 * file, storeandremoveGCSCOM() can strip and record model GCSs before ProcessFile() loads the
 * models, passes each one to processModel() and saves. Every step reports into the shared log
 * collection, which is cleared when a run starts and appended to a temp text file after each file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using RalraLin.Models;
using System.IO; //For Text Writer and Path
using System.Runtime.InteropServices; //for dlimport
using Bentley.DgnPlatformNET;
using Bentley.GeoCoordinatesNET; //For DgnGCS
using Bentley.MstnPlatformNET.InteropServices;
using System.Windows;
using System.Text;

namespace RalraLin.ViewModels
{

    public class MainWindowViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        #region StaticDLLImports
        /// <summary>
        /// Native call used only by the solids-area stage of processModel. It receives the pointer
        /// from DgnModel.GetNative() and the new extent in UORs, already converted from the area
        /// the user typed, and its StatusInt decides whether the model info is re-read and saved.
        /// </summary>
        [DllImport("ustation.dll", EntryPoint = "mdlModelRef_changeSolidExtent")]
        public static extern StatusInt mdlModelRef_changeSolidExtent(IntPtr modelRef, double newUorSolidExtent);

        /// <summary>
        /// Works together with the getter below. setupFilesForProcess reads the current state once,
        /// switches to Processing only when the state differs, and at the end writes the value it
        /// read back. A state set by an outer caller is therefore restored after a folder run. The
        /// second argument is 0 at both call sites.
        /// </summary>
        [DllImport("ustation.dll", EntryPoint = "mdlSystem_setBatchProcessingState")]
        public static extern void mdlSystem_setBatchProcessingState(long procState, long s);

        /// <summary>
        /// Called once per folder run, before any file is opened; the value it returns is held in
        /// procState and compared with the enum member cast to long.
        /// </summary>
        [DllImport("stdmdlbltin.dll", EntryPoint = "mdlSystem_getBatchProcessingState")]
        public static extern long mdlSystem_getBatchProcessingState();

        /// <summary>
        /// Values follow declaration order from 0, so Processing is 1.
        /// </summary>
        private enum PROCESSSTATE : long
        {
            PROCESSSTATE_Inactive,
            PROCESSSTATE_Processing,
            PROCESSSTATE_Paused,
            PROCESSSTATE_Done,
            PROCESSSTATE_Cancelled,
            PROCESSSTATE_OpeningFile,
            PROCESSSTATE_AnalyzeFile,
            PROCESSSTATE_ClosedFile,
        }

        #endregion


        #region Properties etc


        #region ObservableCollections
        /// <summary>
        /// Single log shared by every step; each entry carries a type and a brush for its colour.
        /// setupFilesForProcess clears it when a run starts, ProcessFile appends every current
        /// entry to the temp file, and CopyLogCommandMethod copies all entries to the clipboard.
        /// </summary>
        private ObservableCollection<Logger> _log = new ObservableCollection<Logger>();

        #endregion ObservableCollections

        #region MainProperties

        private string _TitleWithVersion = "SOLRIMEX File(s) Unit Converter";
        private IntPtr _hWnd;
        #endregion MainProperties

        #region ProcessingPanelProps

        /// <summary>
        /// Full name of the design file that was active before a folder run that opens each file as
        /// the active design. It is reopened after each PW file, and once after the last file of a
        /// local run. It is set only under the same four-flag condition that causes the switching,
        /// so it is never read when it was not set.
        /// </summary>
        private string _orgOpenedFile = "";

        /// <summary>
        /// When true, only the active design file is processed and folderPath is ignored. When
        /// false, ApplyCommandMethod and populateModelConfig both require a non-empty folderPath
        /// and otherwise log an error.
        /// </summary>
        private bool _useActiveFile = true;
        private string _folderPath = "";
        /// <summary>
        /// A value above zero means folderPath came from the PW project dialog and this is the
        /// chosen project ID, which sends populateModelConfig and setupFilesForProcess down the PW
        /// branch. The value -1 marks a folder picked in the local dialog; 0 also takes the local
        /// branch.
        /// </summary>
        private int _PWFolderID = -1;
        /// <summary>
        /// Controls recursion for both sources: SearchOption.AllDirectories for local folders, and
        /// the child-project walk in getPWFiles.
        /// </summary>
        private bool _includeSubFolders = true;
        /// <summary>
        /// The three include flags filter by extension after upper-casing, so a.dgn, A.DGN and
        /// a.Dgn all pass the DGN test. A .dgnlib name never passes the .DGN test, because after
        /// upper-casing it ends in LIB.
        /// </summary>
        private bool _includeDGN = true;
        private bool _includeCEL = true;
        private bool _includeDGNLIB = true;

        /// <summary>
        /// This flag also chooses which models ProcessFile visits: every model loaded in the file
        /// rather than only the indexed ones. In folder runs it is one of the four flags that make
        /// each file the active design.
        /// </summary>
        private bool _includeNonIndexedModels = true; //Used only if Solids Area, ACS Triad or Fit View is enabled

        #endregion ProcessingPanelProps

        #region UnitPanelProps

        /// <summary>
        /// Choices for restricting processing to one resolution and storage-unit group. Both the
        /// constructor and populateModelConfig put the 'All Model Configurations' entry first, and
        /// processModel recognises that entry by its DisplayString.
        /// </summary>
        private ObservableCollection<ModelConfig> _ModelConfigList = new ObservableCollection<ModelConfig>();
        /// <summary>
        /// The selected group. Unless its DisplayString is the 'All Model Configurations' text,
        /// processModel compares its Resolution and StorageUnitName with each model and skips
        /// models that differ.
        /// </summary>
        private ModelConfig _selModelConfig;
        /// <summary>
        /// When true, storeandremoveGCSCOM deletes the GCS of each writable model before the unit
        /// changes and records what it removed, so processModel can reapply the original later.
        /// </summary>
        private bool _setRemoveGCS = false;
        /// <summary>
        /// Filled by refresh from the platform's unit list, plus any unit of the active model that
        /// the list lacked. StorageUnit, MasterUnit and SubUnit are set to entries of this list,
        /// matched by plural name.
        /// </summary>
        private ObservableCollection<UnitClass> _UnitList = new ObservableCollection<UnitClass>();
        private ObservableCollection<UnitFormatClass> _UnitFormatList = new ObservableCollection<UnitFormatClass>();
        private ObservableCollection<AccuracyClass> _AccuracyList = new ObservableCollection<AccuracyClass>();

        /// <summary>
        /// Each set* flag pairs with a value field below it. processModel acts on a value only when
        /// its flag is true, and canApplyCommand requires at least one flag to be set.
        /// </summary>
        private bool _setResolution = false;
        /// <summary>
        /// Kept as text. It is parsed with double.TryParse in ApplyCommandMethod and again in
        /// processModel for each model.
        /// </summary>
        private string _Resolution = "";
        /// <summary>
        /// The storage unit passed with Resolution to SetStorageUnit. refresh sets it to the active
        /// model's storage unit.
        /// </summary>
        private UnitClass _StorageUnit;

        private bool _setMasterUnit = false;
        private UnitClass _MasterUnit;

        private bool _setMasterUnitLabel = false;
        private string _MasterUnitLabel = "";

        private bool _setSubUnit = false;
        private UnitClass _SubUnit;

        private bool _setSubUnitLabel = false;
        private string _SubUnitLabel = "";

        private bool _setUnitDisplay = false;
        private UnitFormatClass _UnitFormat;

        private bool _setAccuracy = false;
        private AccuracyClass _Accuracy;

        /// <summary>
        /// Solids area as text, in the units produced by the extent-to-area conversion in refresh
        /// and processModel, not in UORs.
        /// </summary>
        private bool _setSolidsArea = false;
        private string _SolidsArea = "";

        private bool _setACSTriad = false;
        /// <summary>
        /// The value written to DisplaysAcsTriad on every view of the active design when
        /// setACSTriad is true; true turns the triad on.
        /// </summary>
        private bool _ACSTriadOn = true;

        private bool _setFitView = false;

        /// <summary>
        /// Uniform scale factor applied about the origin to every graphic element. A factor of 1
        /// still rewrites each element and saves the model.
        /// </summary>
        private bool _setScale = false;
        private string _Scale = "";

        private bool _setGCS = false;
        /// <summary>
        /// When true, each model gets back the GCS it had before processing, including one that
        /// storeandremoveGCSCOM removed. When false, the GCS field is applied, filtered by
        /// onlyifOrgGCSis when that is set.
        /// </summary>
        private bool _useOrgGCS = true;
        /// <summary>
        /// A null GCS named 'No GCS' stands for no GCS. ApplyCommandMethod refuses to run while
        /// this is still null and useOrgGCS is false.
        /// </summary>
        private GCSClass _GCS = new GCSClass() { GCS = null, GCSName = "No GCS" }; //Set default value
        /// <summary>
        /// With useOrgGCS false, a true value limits the new GCS to models whose original GCS name
        /// equals OrgGCS's name. On both sides of that comparison, 'No GCS' stands in for a null
        /// GCS.
        /// </summary>
        private bool _onlyifOrgGCSis = true;
        private GCSClass _OrgGCS = new GCSClass() { GCS = null, GCSName = "No GCS" }; //Set default value
        /// <summary>
        /// Passed as the fourth argument of DgnGCS.ToModel, both when a new GCS is applied and when
        /// the original is reapplied.
        /// </summary>
        private bool _reprojectData = true;

        #endregion UnitPanelProps

        #endregion Properties etc

        #region MainPropertyAccess

        /// <summary>
        /// The setter raises a change so that a replaced collection is rebound. The methods here
        /// only add to or clear the existing collection.
        /// </summary>
        public ObservableCollection<Logger> log
        {
            get
            {
                return _log;
            }
            set
            {
                _log = value;
                OnPropertyChanged("log");
            }
        }

        public string TitleWithVersion
        {
            get
            {
                return _TitleWithVersion;
            }
            set
            {
                _TitleWithVersion = value;
                OnPropertyChanged("TitleWithVersion");
            }
        }

        /// <summary>
        /// Unlike the other properties, its setter raises no PropertyChanged, so a binding to it is
        /// not refreshed when it changes.
        /// </summary>
        public IntPtr hWnd
        {
            get
            {
                return _hWnd;
            }
            set
            {
                _hWnd = value;
            }
        }

        #endregion MainPropertyAccess

        #region ProcessingPanelPropertyAccess

        public bool useActiveFile
        {
            get
            {
                return _useActiveFile;
            }
            set
            {
                _useActiveFile = value;
                OnPropertyChanged("useActiveFile");
            }
        }

        public string folderPath
        {
            get
            {
                return _folderPath;
            }
            set
            {
                _folderPath = value;
                OnPropertyChanged("folderPath");
            }
        }

        public int PWFolderID
        {
            get
            {
                return _PWFolderID;
            }
            set
            {
                _PWFolderID = value;
                OnPropertyChanged("PWFolderID");
            }
        }

        public bool includeSubFolders
        {
            get
            {
                return _includeSubFolders;
            }
            set
            {
                _includeSubFolders = value;
                OnPropertyChanged("includeSubFolders");
            }
        }

        public bool includeDGN
        {
            get
            {
                return _includeDGN;
            }
            set
            {
                _includeDGN = value;
                OnPropertyChanged("includeDGN");
            }
        }

        public bool includeCEL
        {
            get
            {
                return _includeCEL;
            }
            set
            {
                _includeCEL = value;
                OnPropertyChanged("includeCEL");
            }
        }

        public bool includeDGNLIB
        {
            get
            {
                return _includeDGNLIB;
            }
            set
            {
                _includeDGNLIB = value;
                OnPropertyChanged("includeDGNLIB");
            }
        }

        public bool includeNonIndexedModels
        {
            get
            {
                return _includeNonIndexedModels;
            }
            set
            {
                _includeNonIndexedModels = value;
                OnPropertyChanged("includeNonIndexedModels");
            }
        }


        #endregion ProcessingPanelPropertyAccess

        #region UnitPanelPropertyAccess

        public ObservableCollection<ModelConfig> ModelConfigList
        {
            get
            {
                return _ModelConfigList;
            }
            set
            {
                _ModelConfigList = value;
                OnPropertyChanged("ModelConfigList");
            }
        }

        public ModelConfig selModelConfig
        {
            get
            {
                return _selModelConfig;
            }
            set
            {
                _selModelConfig = value;
                OnPropertyChanged("selModelConfig");
            }
        }

        public ObservableCollection<UnitClass> UnitList
        {
            get
            {
                return _UnitList;
            }
            set
            {
                _UnitList = value;
                OnPropertyChanged("UnitList");
            }
        }

        public ObservableCollection<UnitFormatClass> UnitFormatList
        {
            get
            {
                return _UnitFormatList;
            }
            set
            {
                _UnitFormatList = value;
                OnPropertyChanged("UnitFormatList");
            }
        }

        public ObservableCollection<AccuracyClass> AccuracyList
        {
            get
            {
                return _AccuracyList;
            }
            set
            {
                _AccuracyList = value;
                OnPropertyChanged("AccuracyList");
            }
        }


        public bool setRemoveGCS
        {
            get
            {
                return _setRemoveGCS;
            }
            set
            {
                _setRemoveGCS = value;
                OnPropertyChanged("setRemoveGCS");
            }
        }

        public bool setResolution
        {
            get
            {
                return _setResolution;
            }
            set
            {
                _setResolution = value;
                OnPropertyChanged("setResolution");
            }
        }

        /// <summary>
        /// Bound text for the new resolution. refresh overwrites it with the active model's
        /// UorPerStorage.
        /// </summary>
        public string Resolution
        {
            get
            {
                return _Resolution;
            }
            set
            {
                _Resolution = value;
                OnPropertyChanged("Resolution");
            }
        }

        public UnitClass StorageUnit
        {
            get
            {
                return _StorageUnit;
            }
            set
            {
                _StorageUnit = value;
                OnPropertyChanged("StorageUnit");
            }
        }

        public bool setMasterUnit
        {
            get
            {
                return _setMasterUnit;
            }
            set
            {
                _setMasterUnit = value;
                OnPropertyChanged("setMasterUnit");
            }
        }

        public UnitClass MasterUnit
        {
            get
            {
                return _MasterUnit;
            }
            set
            {
                _MasterUnit = value;
                OnPropertyChanged("MasterUnit");
            }
        }

        public bool setMasterUnitLabel
        {
            get
            {
                return _setMasterUnitLabel;
            }
            set
            {
                _setMasterUnitLabel = value;
                OnPropertyChanged("setMasterUnitLabel");
            }
        }

        public string MasterUnitLabel
        {
            get
            {
                return _MasterUnitLabel;
            }
            set
            {
                _MasterUnitLabel = value;
                OnPropertyChanged("MasterUnitLabel");
            }
        }

        public bool setSubUnit
        {
            get
            {
                return _setSubUnit;
            }
            set
            {
                _setSubUnit = value;
                OnPropertyChanged("setSubUnit");
            }
        }

        public UnitClass SubUnit
        {
            get
            {
                return _SubUnit;
            }
            set
            {
                _SubUnit = value;
                OnPropertyChanged("SubUnit");
            }
        }

        public bool setSubUnitLabel
        {
            get
            {
                return _setSubUnitLabel;
            }
            set
            {
                _setSubUnitLabel = value;
                OnPropertyChanged("setSubUnitLabel");
            }
        }

        public string SubUnitLabel
        {
            get
            {
                return _SubUnitLabel;
            }
            set
            {
                _SubUnitLabel = value;
                OnPropertyChanged("SubUnitLabel");
            }
        }

        public bool setUnitDisplay
        {
            get
            {
                return _setUnitDisplay;
            }
            set
            {
                _setUnitDisplay = value;
                OnPropertyChanged("setUnitDisplay");
            }
        }

        public UnitFormatClass UnitFormat
        {
            get
            {
                return _UnitFormat;
            }
            set
            {
                _UnitFormat = value;
                OnPropertyChanged("UnitFormat");
            }
        }

        public bool setAccuracy
        {
            get
            {
                return _setAccuracy;
            }
            set
            {
                _setAccuracy = value;
                OnPropertyChanged("setAccuracy");
            }
        }

        public AccuracyClass Accuracy
        {
            get
            {
                return _Accuracy;
            }
            set
            {
                _Accuracy = value;
                OnPropertyChanged("Accuracy");
            }
        }

        public bool setSolidsArea
        {
            get
            {
                return _setSolidsArea;
            }
            set
            {
                _setSolidsArea = value;
                OnPropertyChanged("setSolidsArea");
            }
        }

        /// <summary>
        /// Bound text for the target solids area. refresh overwrites it with the active model's
        /// current area, so 'already set' holds for a model with that same area.
        /// </summary>
        public string SolidsArea
        {
            get
            {
                return _SolidsArea;
            }
            set
            {
                _SolidsArea = value;
                OnPropertyChanged("SolidsArea");
            }
        }


        public bool setACSTriad
        {
            get
            {
                return _setACSTriad;
            }
            set
            {
                _setACSTriad = value;
                OnPropertyChanged("setACSTriad");
            }
        }

        public bool ACSTriadOn
        {
            get
            {
                return _ACSTriadOn;
            }
            set
            {
                _ACSTriadOn = value;
                OnPropertyChanged("ACSTriadOn");
            }
        }


        public bool setFitView
        {
            get
            {
                return _setFitView;
            }
            set
            {
                _setFitView = value;
                OnPropertyChanged("setFitView");
            }
        }


        public bool setScale
        {
            get
            {
                return _setScale;
            }
            set
            {
                _setScale = value;
                OnPropertyChanged("setScale");
            }
        }

        /// <summary>
        /// Bound text for the scale factor. Nothing seeds it, so it stays empty, and fails the
        /// Apply check, until the user types a number.
        /// </summary>
        public string Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                _Scale = value;
                OnPropertyChanged("Scale");
            }
        }

        public bool setGCS
        {
            get
            {
                return _setGCS;
            }
            set
            {
                _setGCS = value;
                OnPropertyChanged("setGCS");
            }
        }

        public bool useOrgGCS
        {
            get
            {
                return _useOrgGCS;
            }
            set
            {
                _useOrgGCS = value;
                OnPropertyChanged("useOrgGCS");
            }
        }

        public GCSClass GCS
        {
            get
            {
                return _GCS;
            }
            set
            {
                _GCS = value;
                OnPropertyChanged("GCS");
            }
        }

        public bool onlyifOrgGCSis
        {
            get
            {
                return _onlyifOrgGCSis;
            }
            set
            {
                _onlyifOrgGCSis = value;
                OnPropertyChanged("onlyifOrgGCSis");
            }
        }

        public GCSClass OrgGCS
        {
            get
            {
                return _OrgGCS;
            }
            set
            {
                _OrgGCS = value;
                OnPropertyChanged("OrgGCS");
            }
        }

        public bool reprojectData
        {
            get
            {
                return _reprojectData;
            }
            set
            {
                _reprojectData = value;
                OnPropertyChanged("reprojectData");
            }
        }

        #endregion UnitPanelPropertyAccess


        #region ConstructorsDestroctors
        /// <summary>
        /// Sets the title from the assembly version and seeds the group list with only the 'All
        /// Model Configurations' entry. It then fills the 3 unit-format and 25 accuracy choices,
        /// reads the active model through refresh, and only after that creates the command objects.
        /// </summary>
        public MainWindowViewModel()
        {

            AssemblyInfo assemInfo = new AssemblyInfo();
            TitleWithVersion = "NorleLor File(s) Unit Converter" + " - Version " + assemInfo.AssemblyVersion;

            //Add a model config for All Model Configurations
            this.ModelConfigList.Clear();
            // ModelCount is 0 here, while populateModelConfig recreates this entry with a count of
            // 1. processModel checks only DisplayString, so the count has no effect on filtering.
            ModelConfig allmodelsconfig = new ModelConfig()
            {
                DisplayString = "All Model Configurations",
                ModelCount = 0,
                Resolution = 0,
                StorageUnitName = ""
            };
            ModelConfigList.Add(allmodelsconfig);
            selModelConfig = allmodelsconfig;

            //Populate UnitFormat dropdown with values
            UnitFormatList.Clear();
            // The text is for display only. refresh and processModel match entries by Format
            // against the model's LinearUnitMode, so a mode that is not listed yields null.
            UnitFormatList.Add(new UnitFormatClass() { Format = DgnUnitFormat.MU, FormatDisplay = "MU" });
            UnitFormatList.Add(new UnitFormatClass() { Format = DgnUnitFormat.MUSU, FormatDisplay = "MU:SU" });
            UnitFormatList.Add(new UnitFormatClass() { Format = DgnUnitFormat.MUSUPU, FormatDisplay = "MU:SU:PU" });

            //Populate Accuracy dropdown with values
            AccuracyList.Clear();
            // The labels are sample renderings of each precision, and matching is by Format
            // against LinearPrecision. There are 25 entries: nine decimal, eight fractional and
            // eight scientific.
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalWhole, FormatDisplay = "0" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalOnePlace, FormatDisplay = "0.1" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalTwoPlaces, FormatDisplay = "0.12" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalThreePlaces, FormatDisplay = "0.123" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalFourPlaces, FormatDisplay = "0.1234" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalFivePlaces, FormatDisplay = "0.12345" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalSixPlaces, FormatDisplay = "0.123456" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalSevenPlaces, FormatDisplay = "0.1234567" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.DecimalEightPlaces, FormatDisplay = "0.12345678" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.FractionalHalf, FormatDisplay = "1/2" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.FractionalQuarter, FormatDisplay = "1/4" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.FractionalEighth, FormatDisplay = "1/8" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.FractionalSixteenth, FormatDisplay = "1/16" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.Fractional1_Over_32, FormatDisplay = "1/32" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.Fractional1_Over_64, FormatDisplay = "1/64" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.Fractional1_Over_128, FormatDisplay = "1/128" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.Fractional1_Over_256, FormatDisplay = "1/256" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificOnePlace, FormatDisplay = "0.1E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificTwoPlaces, FormatDisplay = "0.12E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificThreePlaces, FormatDisplay = "0.123E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificFourPlaces, FormatDisplay = "0.1234E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificFivePlaces, FormatDisplay = "0.12345E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificSixPlaces, FormatDisplay = "0.123456E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificSevenPlaces, FormatDisplay = "0.1234567E+01" });
            AccuracyList.Add(new AccuracyClass() { Format = PrecisionFormat.ScientificEightPlaces, FormatDisplay = "0.12345678E+01" });

            // This call must come after the two lists above are filled, because refresh looks up
            // UnitFormat and Accuracy in them. If it throws, the constructor ends before any
            // command object is created.
            refresh();

            #region CommandInitilizations

            // Each command object receives this view model. The matching *CommandMethod methods
            // and can* properties below are public so the command objects can reach them.
            FolderSelectCommand = new Commands.FolderSelectCommand(this);
            PopulateModelConfigCommand = new Commands.PopulateModelConfigCommand(this);
            ApplyCommand = new Commands.ApplyCommand(this);
            SelectGCSCommand = new Commands.SelectGCSCommand(this);
            SelectOrgGCSCommand = new Commands.SelectOrgGCSCommand(this);
            OrgNoGCSCommand = new Commands.OrgNoGCSCommand(this);
            CopyLogCommand = new Commands.CopyLogCommand(this);

            #endregion CommandInitilizations
        }

        #endregion ConstructorsDestroctors

        #region EventHandlers And OnPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached; with none attached
        /// the call does nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Notify interested parties. 
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion EventHandlers And OnPropertyChanged

        #region Commands

        #region FolderSelectCommand
        //This function executes the command
        public void FolderSelectCommandMethod()
        {

            //Need to check foldername we save to string, use that as initial when showing dialog
            string tempFolderPath = folderPath;
            // Both saved values are written back whenever the PW dialog is cancelled or fails. A
            // cancelled selection therefore keeps the previous folder together with its PW or
            // local mode.
            int tempPWFolderID = PWFolderID;

            // The PW project dialog is offered only when the configuration variable PW_WORKDIR is
            // defined; otherwise only the local folder dialog is shown.
            bool showPW = false;

            //Check PW working Variable
            if (ConfigurationManager.IsVariableDefined("PW_WORKDIR"))
            {
                showPW = true;
            }
            else
            {
                showPW = false;
            }

            bool foundPWFolder = false;

            if (showPW)
            {
                //Show PW Folder selection dialog
                IntPtr hwnd = IntPtr.Zero;
                // A buffer of 1024 characters, pre-filled with the caption text. The chosen
                // project comes back in the return code, not in this buffer.
                StringBuilder pwReturnString = new StringBuilder(1024);
                pwReturnString.Append("Select Folder");
                int returncode = PWWrappers.aaApi_SelectProjectDlg(hwnd, pwReturnString, 0);

                // A nonzero code other than IDABORT is used as the selected project ID. A code of
                // 0 or IDABORT restores the old values and goes on to the local folder dialog.
                if (returncode != 0 && returncode != (int)PWWrappers.IDABORT)
                {
                    // A null address keeps the old folder but still sets foundPWFolder, so the
                    // local dialog is skipped and the selection stays as it was.
                    string newFolderPath = PWWrappers.getPWFolderAddress(returncode);
                    if (newFolderPath == null)
                    {
                        folderPath = tempFolderPath;
                        PWFolderID = tempPWFolderID;
                        foundPWFolder = true; //Technicaly this is true, this is a path but not pw path, handled below
                    }
                    else
                    {
                        folderPath = newFolderPath; //returns with seperator
                        // The PW project ID becomes PWFolderID. It is positive here, so later
                        // populate and apply runs take the PW branch.
                        PWFolderID = returncode;
                        foundPWFolder = true;
                    }
                }
                else
                {
                    folderPath = tempFolderPath;
                    PWFolderID = tempPWFolderID;
                    foundPWFolder = false; //Technicaly this is false, this is user abort or PW error, handled below
                }
            }

            // Reached when PW is not configured, or after the PW dialog was cancelled or returned
            // an error.
            if (!foundPWFolder)
            {
                //Show dialog to find folder
                var fileDialog = new FolderSelect.FolderSelectDialog();
                fileDialog.Title = "Select Folder";

                if (folderPath != "" && PWFolderID <= 0) //Do not set as PW folder id may cause trouble for normal folder
                {
                    fileDialog.InitialDirectory = folderPath;
                }


                if (fileDialog.ShowDialog(IntPtr.Zero))
                {
                    // The path is normalised to exactly one trailing backslash: 'C:\Data' and
                    // 'C:\Data\' both become 'C:\Data\'. Setting PWFolderID to -1 marks the folder
                    // as local.
                    folderPath = fileDialog.FileName.TrimEnd(new char[] { '\\' }) + "\\";
                    PWFolderID = -1;
                }
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand FolderSelectCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on FolderSelectCommand
        public bool canFolderSelectCommand
        {
            get
            {
                //Check if conditions are met to execute this.
                return true;
            }
        }
        #endregion FolderSelectCommand


        #region PopulateModelConfigCommand

        //This function executes the command
        public void PopulateModelConfigCommandMethod()
        {
            // Rebuilds the group list from the active file, or from every file the folder settings
            // select; the selection returns to 'All Model Configurations'.
            this.populateModelConfig();
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand PopulateModelConfigCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on PopulateModelConfigCommand
        public bool canPopulateModelConfigCommand
        {
            get
            {
                //Check if conditions are met to execute this.
                return true;
            }
        }
        #endregion PopulateModelConfigCommand



        #region ApplyCommand

        //This function executes the command
        public void ApplyCommandMethod()
        {
            //perform validations (data must be file location, folder location if no active file, numerics where required)

            if (!(useActiveFile) && folderPath == "") //if using active file no folder should be given
            {
                // Only this check logs and returns at once. The checks after it show message boxes
                // and keep going, so every invalid field is reported before the run is refused.
                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "No Folder Selected, nothing to process" });
                return;
            }

            // cont stays true only if every enabled numeric field parses and, when a new GCS is
            // wanted, one has been picked.
            bool cont = true;

            if (setResolution == true)
            {
                double dumTest;
                // double.TryParse uses the current culture, so the decimal separator typed must
                // match it; an empty box or 'abc' fails.
                if (!double.TryParse(Resolution, out dumTest))
                {
                    cont = false;
                    System.Windows.Forms.MessageBox.Show("Resultion must be a number!");
                }
            }

            if (setSolidsArea == true)
            {
                double dumTest;
                if (!double.TryParse(SolidsArea, out dumTest))
                {
                    cont = false;
                    System.Windows.Forms.MessageBox.Show("Solids Area must be a number!");
                }
            }

            if (setScale == true)
            {
                double dumTest;
                if (!double.TryParse(Scale, out dumTest))
                {
                    cont = false;
                    System.Windows.Forms.MessageBox.Show("Scale must be a number!");
                }
            }

            if (setGCS == true)
            {
                if (useOrgGCS == false)
                {
                    // GCS.GCS is null while the 'No GCS' placeholder from the field initialiser or
                    // from refresh is still in place.
                    if (this.GCS.GCS == null)
                    {
                        cont = false;
                        System.Windows.Forms.MessageBox.Show("A new GCS must be set!");
                    }
                }
            }

            if (cont)
            {
                // The whole job runs inside this call. setupFilesForProcess starts by clearing the
                // log, so earlier results disappear from the list.
                setupFilesForProcess();
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand ApplyCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on ApplyCommand
        public bool canApplyCommand
        {
            // True as soon as any one of the 13 set* flags is true. With all of them false there
            // is nothing to apply, so Apply is disabled.
            get
            {
                //Check if conditions are met to execute this.
                if (!(setRemoveGCS == true) && !(setResolution == true) && !(setMasterUnit == true) && !(setMasterUnitLabel == true) && !(setSubUnit == true) && !(setSubUnitLabel == true) && !(setUnitDisplay == true) && !(setAccuracy == true) && !(setSolidsArea == true) && !(setScale == true) && !(setACSTriad == true) && !(setFitView == true) && !(setGCS == true))
                {
                    return false;
                }
                return true;
            }
        }
        #endregion ApplyCommand

        #region SelectGCSCommand

        //This function executes the command
        public void SelectGCSCommandMethod()
        {
            // Any exception from the variable lookup, the GCS read, the dialog or the wrapping is
            // swallowed, and GCS is left as it was.
            try
            {

                // Location of the favourites file passed to the selector; an empty string when
                // MS_GEOCOORDINATE_FAVORITESFILES is not defined.
                string staPath = "";
                //Get Location of station file path if defined
                if (ConfigurationManager.IsVariableDefined("MS_GEOCOORDINATE_FAVORITESFILES"))
                {
                    staPath = ConfigurationManager.GetVariable("MS_GEOCOORDINATE_FAVORITESFILES");
                }
                else
                {
                    staPath = "";
                }

                //Get active model's GCS
                DgnGCS dgnGCS = DgnGCS.FromModel(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModelRef(), true/* Prompt User */);

                //Call geocoord form
                BaseSelectorForm gcsForm = new BaseSelectorForm("Select GCS", dgnGCS, staPath);
                // Modal dialog. The active model's GCS, read just before and possibly null, is
                // passed in as the selector's starting value.
                gcsForm.ShowDialog();


                if (gcsForm.SelectedGCS != null)
                {
                    // A new DgnGCS is built from the selection's Peer and paired with the
                    // selection's name, so the bound name and the stored object describe the same
                    // GCS.
                    DgnGCS itemGCS = new DgnGCS(gcsForm.SelectedGCS.Peer);

                    GCS = new GCSClass() { GCS = itemGCS, GCSName = gcsForm.SelectedGCS.Name };

                }
            }
            catch (Exception)
            {
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand SelectGCSCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on SelectGCSCommand
        public bool canSelectGCSCommand
        {
            // Enabled only when a new GCS is wanted, that is, when useOrgGCS is false.
            get
            {
                //Check if conditions are met to execute this.
                if (useOrgGCS == false)
                {
                    return true;
                }
                return false;

            }
        }
        #endregion SelectGCSCommand

        #region SelectOrgGCSCommand

        //This function executes the command
        public void SelectOrgGCSCommandMethod()
        {
            // Same flow as SelectGCSCommandMethod, but the result goes to OrgGCS, the filter whose
            // name processModel compares with each model's original GCS name.
            try
            {

                string staPath = "";
                //Get Location of station file path if defined
                if (ConfigurationManager.IsVariableDefined("MS_GEOCOORDINATE_FAVORITESFILES"))
                {
                    staPath = ConfigurationManager.GetVariable("MS_GEOCOORDINATE_FAVORITESFILES");
                }
                else
                {
                    staPath = "";
                }

                //Get active model's GCS
                DgnGCS dgnGCS = DgnGCS.FromModel(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModelRef(), true/* Prompt User */);

                //Call geocoord form
                BaseSelectorForm gcsForm = new BaseSelectorForm("Select GCS", dgnGCS, staPath);
                gcsForm.ShowDialog();

                if (gcsForm.SelectedGCS != null)
                {
                    DgnGCS itemGCS = new DgnGCS(gcsForm.SelectedGCS.Peer);

                    OrgGCS = new GCSClass() { GCS = itemGCS, GCSName = gcsForm.SelectedGCS.Name };

                }
            }
            catch
            {
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand SelectOrgGCSCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on SelectOrgGCSCommand
        public bool canSelectOrgGCSCommand
        {
            // Enabled only when useOrgGCS is false and onlyifOrgGCSis is true, the one combination
            // in which processModel reads OrgGCS.
            get
            {
                //Check if conditions are met to execute this.
                if (useOrgGCS == false)
                {
                    if (onlyifOrgGCSis == true)
                    {
                        return true;
                    }

                    return false;
                }
                return false;

            }
        }
        #endregion SelectOrgGCSCommand

        #region OrgNoGCSCommand

        //This function executes the command
        public void OrgNoGCSCommandMethod()
        {
            try
            {

                // Resets the filter to the 'No GCS' placeholder. Because processModel keys a null
                // GCS as 'No GCS', this filter matches only models that had no GCS originally.
                OrgGCS = new GCSClass() { GCS = null, GCSName = "No GCS" };

            }
            catch
            {
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand OrgNoGCSCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on OrgNoGCSCommand
        public bool canOrgNoGCSCommand
        {
            // Same enabling rule as canSelectOrgGCSCommand, because both commands set OrgGCS.
            get
            {
                //Check if conditions are met to execute this.
                if (useOrgGCS == false)
                {
                    if (onlyifOrgGCSis == true)
                    {
                        return true;
                    }

                    return false;
                }
                return false;

            }
        }
        #endregion OrgNoGCSCommand

        #region CopyLogCommand

        //This function executes the command
        public void CopyLogCommandMethod()
        {
            try
            {

                // Builds one line per entry with Logger.ToString, the same text ProcessFile writes
                // to the temp log file. Any clipboard error is swallowed.
                StringBuilder sb = new StringBuilder();

                foreach (Logger curLog in this.log)
                {
                    sb.AppendLine(curLog.ToString());
                }

                System.Windows.Forms.Clipboard.SetText(sb.ToString());

            }
            catch
            {
            }
        }

        //This property is bound to the command.  
        public System.Windows.Input.ICommand CopyLogCommand
        {
            get;
            private set;
        }

        //This is the rule for CanExecute on CopyLogCommand
        public bool canCopyLogCommand
        {
            // Copy is offered only when the log holds at least one entry.
            get
            {
                //Check if conditions are met to execute this.
                if (log.Count > 0)
                {
                    return true;
                }

                return false;

            }
        }
        #endregion CopyLogCommand

        #endregion Commands

        #region Functions

        /// <summary>
        /// Rebuilds UnitList and reseeds every unit-panel value from the active model: resolution,
        /// storage, master and sub units with their labels, unit format, accuracy, solids area, and
        /// both GCS fields. Every UnitList entry is a new object, and StorageUnit, MasterUnit and
        /// SubUnit are reassigned to entries of the new list.
        /// </summary>
        public void refresh()
        {
            UnitList.Clear();
            // The platform builds the list with Meter as the base argument. Each kept entry stores
            // its plural name from GetName(false, true) and its singular name from GetName(true,
            // true).
            foreach (UnitListItem item in UnitDefinition.BuildUnitListForUI(null, null, UnitBase.Meter, false, false, false))
            {
                // Temporary workaround:  1. The unit list shows blank -and- "Unitless Units."
                if (item.m_unitDef.GetName(false, true) != "Unitless Units")
                {
                    UnitList.Add(new UnitClass()
                    {
                        unitDef = item.m_unitDef,
                        unitNamePlural = item.m_unitDef.GetName(false, true),
                        unitNameSingular = item.m_unitDef.GetName(true, true)
                    });
                }
            }

            var curDgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
            DgnModel curModel = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel();
            ModelInfo curModelInfo = curModel.GetModelInfo();

            //Set Resolution box to Current Resolution
            Resolution = curModelInfo.UorPerStorage.ToString();
            // Units are matched by plural name. When the model's unit is missing from the list it
            // is appended and looked up again, so StorageUnit ends up set. The master and sub
            // units follow the same pattern just below.
            StorageUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetStorageUnit().GetName(false, true));
            if (StorageUnit == null)
            {
                UnitList.Add(new UnitClass()
                {
                    unitDef = curModelInfo.GetStorageUnit(),
                    unitNamePlural = curModelInfo.GetStorageUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetStorageUnit().GetName(true, true)
                }
                );
                StorageUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetStorageUnit().GetName(false, true));
            }

            MasterUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetMasterUnit().GetName(false, true));
            if (MasterUnit == null)
            {
                UnitList.Add(new UnitClass()
                {
                    unitDef = curModelInfo.GetMasterUnit(),
                    unitNamePlural = curModelInfo.GetMasterUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetMasterUnit().GetName(true, true)
                }
    );
                MasterUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetMasterUnit().GetName(false, true));
            }

            // The label field is seeded from the unit's Label. processModel compares the typed
            // label with this value and may overwrite it.
            MasterUnitLabel = MasterUnit.unitDef.Label;

            SubUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetSubUnit().GetName(false, true));
            if (SubUnit == null)
            {
                UnitList.Add(new UnitClass()
                {
                    unitDef = curModelInfo.GetSubUnit(),
                    unitNamePlural = curModelInfo.GetSubUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetSubUnit().GetName(true, true)
                }
    );
                SubUnit = UnitList.FirstOrDefault(x => x.unitNamePlural == curModelInfo.GetSubUnit().GetName(false, true));
            }

            SubUnitLabel = SubUnit.unitDef.Label;

            // FirstOrDefault returns null when the model's unit mode or precision is not among the
            // listed choices, and the dropdown then shows no selection.
            UnitFormat = UnitFormatList.FirstOrDefault(x => x.Format == curModelInfo.LinearUnitMode);

            Accuracy = AccuracyList.FirstOrDefault(x => x.Format == curModelInfo.LinearPrecision);

            // Current SolidArea
            double extent = curModelInfo.SolidExtent;
            double actualArea;
            double getUnitConverted;
            // The solids extent in UORs is converted by dividing by a factor and then by
            // UorPerMeter; the factor is 1 for a metric storage unit and 1609.344 otherwise.
            // Example: an extent of 1,000,000,000 with UorPerMeter 10,000 gives 100,000 for a
            // metric unit, or about 62.14 otherwise.
            if (StorageUnit.unitDef.UnitSystem == UnitSystem.Metric)
            {
                getUnitConverted = 1.0;
            }
            else
            {
                getUnitConverted = 1609.344;
            }

            actualArea = extent / getUnitConverted / curModelInfo.UorPerMeter;
            SolidsArea = actualArea.ToString();

            // GCS and OrgGCS both start as the active model's GCS, or as the 'No GCS' placeholder
            // when it has none. Without a dialog choice, the new GCS and the filter are both the
            // active model's.
            DgnGCS dgnGCS = DgnGCS.FromModel(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel(), true/* Prompt User */);

            if (dgnGCS == null)
            {
                GCS = new GCSClass() { GCS = null, GCSName = "No GCS" };
                OrgGCS = new GCSClass() { GCS = null, GCSName = "No GCS" };
            }
            else
            {
                GCS = new GCSClass() { GCS = dgnGCS, GCSName = dgnGCS.Name };
                OrgGCS = new GCSClass() { GCS = dgnGCS, GCSName = dgnGCS.Name };
            }
        }

        /// <summary>
        /// Groups models by resolution (UorPerStorage) and singular storage-unit name. Example:
        /// models at 10000 per Meter, 10000 per Meter and 1000 per Foot give 'Resolution: 10000 /
        /// Meter (Model Count: 2)' and 'Resolution: 1000 / Foot (Model Count: 1)' after the 'All
        /// Model Configurations' entry. The selection is reset to that entry on every call.
        /// </summary>
        public void populateModelConfig()
        {
            //clear the list
            ModelConfigList.Clear();
            //Add new item for All Model Configurations from original function
            ModelConfig allmodelsconfig = new ModelConfig()
            {
                DisplayString = "All Model Configurations",
                ModelCount = 1,
                Resolution = 0,
                StorageUnitName = ""
            };
            ModelConfigList.Add(allmodelsconfig);
            selModelConfig = allmodelsconfig;

            // Active-file mode reads only the active file's indexed root models. The folder branch
            // opens each file read-only through the Get*FileModelConfigs helpers, which add to the
            // same list.
            if (useActiveFile)
            {
                //get active model info
                DgnFile curDgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                foreach (ModelIndex curmodel in curDgnFile.GetModelIndexCollection())
                {
                    StatusInt retStatus;
                    DgnModel curModel = curDgnFile.LoadRootModelById(out retStatus, curmodel.Id);
                    ModelInfo curModelInfo = curModel.GetModelInfo();
                    ModelConfig newConfig = new ModelConfig() { ModelCount = 1, Resolution = curModelInfo.UorPerStorage, StorageUnitName = curModelInfo.GetStorageUnit().GetName(true, true) };
                    newConfig.DisplayString = "Resolution: " + newConfig.Resolution + " / " + newConfig.StorageUnitName + " (Model Count: " + newConfig.ModelCount + ")";
                    // The key is exact equality of the resolution value together with the singular
                    // unit name. A match increments the count and rebuilds its label; otherwise a
                    // new group is added.
                    ModelConfig existConfig = ModelConfigList.FirstOrDefault(x => x.Resolution == newConfig.Resolution && x.StorageUnitName == newConfig.StorageUnitName);
                    if (existConfig == null)
                    {
                        ModelConfigList.Add(newConfig);
                    }
                    else
                    {
                        existConfig.ModelCount++;
                        existConfig.DisplayString = "Resolution: " + existConfig.Resolution + " / " + existConfig.StorageUnitName + " (Model Count: " + existConfig.ModelCount + ")";
                    }
                }
            }
            else
            {
                //get all files, iterate each to get same info
                if (folderPath == "")
                {
                    // Folder mode with no folder logs the same error Apply uses, and the list
                    // keeps only the 'All Model Configurations' entry.
                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "No Folder Selected, nothing to process" });
                    return;
                }

                // PWFolderID > 0 is the PW test used throughout; local folders carry -1.
                if (PWFolderID > 0)
                {
                    //ProjectWise Managed
                    List<PWFile> fileListProcess = getPWFiles(); //root and subfolders (if selected)
                    foreach (var curPWFile in fileListProcess)
                    {
                        GetPWFileModelConfigs(curPWFile);
                    }
                }
                else
                {
                    //File Managed
                    List<string> fileListProcess = getNonPWFiles(); //root and subfolders (if selected)
                    foreach (string curFilePath in fileListProcess)
                    {
                        GetNonPWFileModelConfigs(curFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one job. It clears the log and then either processes the active file in place, or
        /// walks the folder's files and opens each one. The original active file is restored where
        /// files were switched. Batch-processing state is raised only for folder runs that switch
        /// files, and is restored at the end.
        /// </summary>
        public void setupFilesForProcess()
        {
            // Records that this call changed the batch state; procState is written back only when
            // this is true.
            bool openedfileforprocessing = false;
            long procState = 0;

            log.Clear();

            if (useActiveFile)
            {

                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Started: Mode Active file, " + Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName() });

                List<COMGCSClass> curOrgGCSList;
                // GCS removal must run before ProcessFile, because it records each model's GCS for
                // processModel to reapply. It returns an empty list when setRemoveGCS is false.
                storeandremoveGCSCOM(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName(), out curOrgGCSList);

                ProcessFile(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile(), curOrgGCSList);


                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Complete: Mode Active file, " + Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName() });
            }
            else
            {
                //process all files

                if(setACSTriad || includeNonIndexedModels || setSolidsArea || setFitView)
                {
                    // These four options work on the active design through COM, so folder runs
                    // that use any of them open each file as the active design, and the current
                    // file name is saved so it can be reopened. includeNonIndexedModels defaults
                    // to true, so this path is taken by default.
                    _orgOpenedFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName();
                    procState = mdlSystem_getBatchProcessingState();
                    // The state is set only when it is not already on, and only then restored
                    // at the end.
                    if (procState != (long)PROCESSSTATE.PROCESSSTATE_Processing)
                    {
                        mdlSystem_setBatchProcessingState((long)PROCESSSTATE.PROCESSSTATE_Processing, 0);
                        openedfileforprocessing = true;
                    }
                }

                // For PW files, reopening the original after each file happens inside
                // openandProcessPWFile, before that file is checked in.
                if (PWFolderID > 0)
                {
                    //ProjectWise Managed
                    List<PWFile> fileListProcess = getPWFiles(); //root and subfolders (if selected)
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Started: Mode ProjectWise Folder (" + fileListProcess.Count + "), " + folderPath });
                    foreach (var curPWFile in fileListProcess)
                    {
                        openandProcessPWFile(curPWFile);
                    }
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Complete: Mode ProjectWise Folder (" + fileListProcess.Count + "), " + folderPath });
                }
                else
                {
                    //File Managed
                    List<string> fileListProcess = getNonPWFiles(); //root and subfolders (if selected)
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Started: Mode Folder (" + fileListProcess.Count + "), " + folderPath });
                    foreach (string curFilePath in fileListProcess)
                    {
                        openandProcessNonPWFile(curFilePath);
                    }

                    // Local runs reopen the original only once, after the last file, because each
                    // NewDesignFile call replaces the previously active design.
                    if (setACSTriad || includeNonIndexedModels || setSolidsArea || setFitView)
                    {
                        //Return to the org file if needed
                        Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(_orgOpenedFile);
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Returned to initial File" });
                    }


                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Process Complete: Mode Folder (" + fileListProcess.Count + "), " + folderPath });
                }
            }

            // Writes back the value read at the start rather than a fixed state, so a caller that
            // was already in some state gets that state back.
            if (openedfileforprocessing == true)
            {
                mdlSystem_setBatchProcessingState(procState, 0);
            }

        }

        /// <summary>
        /// Breadth-first walk from PWFolderID that uses searchIDlist as a queue. The head project's
        /// documents are filtered by extension, its child projects are appended when
        /// includeSubFolders is true, and then the head is removed. Example: root 10 with children
        /// 11 and 12, where 11 has child 13, is visited in the order 10, 11, 12, 13.
        /// </summary>
        public List<PWFile> getPWFiles()
        {
            List<PWFile> retList = new List<PWFile>();
            List<int> searchIDlist = new List<int>();
            searchIDlist.Add(this.PWFolderID);

            do
            {
                //Select Each document
                int retval = PWWrappers.aaApi_SelectDocumentsByProjectId(searchIDlist[0]);
                // The select call returns a count, and the property getters take only a row index.
                // Documents are therefore read right after this select, before the child-project
                // select that follows.
                if (retval > 0)
                {
                    // Rows 0 to retval - 1; a count of 0 or a negative return reads nothing.
                    for (int i = 0; i <= retval - 1; i++)
                    {
                        string PWFileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                        if ((PWFileName.ToUpper().EndsWith(".DGN") && this.includeDGN) || (PWFileName.ToUpper().EndsWith(".CEL") && this.includeCEL) || (PWFileName.ToUpper().EndsWith(".DGNLIB") && this.includeDGNLIB))
                        {
                            int PWDocId = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);
                            // Each hit keeps both the owning project ID and the document ID; the
                            // path and the local copy are rebuilt from these two later.
                            retList.Add(new PWFile() { FolderID = searchIDlist[0], FileID = PWDocId });
                        }

                    }
                }

                if (this.includeSubFolders)
                {
                    int retval2 = PWWrappers.aaApi_SelectChildProjects(searchIDlist[0]);
                    if (retval2 > 0)
                    {
                        for (int i = 0; i <= retval2 - 1; i++)
                        {
                            int CurProjId = PWWrappers.aaApi_GetProjectNumericProperty(1, i);
                            searchIDlist.Add(CurProjId);
                        }
                    }
                }
                // Removing the head after its children were appended keeps the loop going until no
                // project is left. With subfolders off, the loop ends after the root alone.
                searchIDlist.RemoveAt(0);

            } while (searchIDlist.Count > 0);

            return retList;
        }

        public List<string> getNonPWFiles()
        {
            List<string> retList = new List<string>();
            string[] files;
            // Any exception from Directory.GetFiles, such as a missing folder or an unreadable
            // subfolder during a recursive search, leaves files null. The method then returns an
            // empty list without logging.
            try
            {
                if (includeSubFolders)
                {
                    files = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                }
                else
                {
                    files = Directory.GetFiles(folderPath, "*", SearchOption.TopDirectoryOnly);
                }

            }
            catch (Exception)
            {
                files = null;
            }

            if (files != null)
            {
                foreach (var curFile in files)
                {
                    // Same case-insensitive extension filter as getPWFiles; paths are returned in
                    // the order the directory listing gives them.
                    if ((curFile.ToUpper().EndsWith(".DGN") && this.includeDGN) || (curFile.ToUpper().EndsWith(".CEL") && this.includeCEL) || (curFile.ToUpper().EndsWith(".DGNLIB") && this.includeDGNLIB))
                    {
                        retList.Add(curFile);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Read-only counterpart of openandProcessPWFile, used to build the group list. It copies
        /// the document out instead of checking it out, opens it read-only or uses the active file
        /// when the names match, and adds each indexed model to ModelConfigList.
        /// </summary>
        public void GetPWFileModelConfigs(PWFile curPWFile)
        {
            char sepchar = '\\';
            StringBuilder projectPath = new StringBuilder(1024);
            PWWrappers.aaApi_GetProjectNamePath2(curPWFile.FolderID, false, sepchar, projectPath, 1024);
            string PWParentPath = projectPath.ToString();
            StringBuilder fileNameget = new StringBuilder(1024);
            PWWrappers.aaApi_GetDocumentFileName(curPWFile.FolderID, curPWFile.FileID, fileNameget, 1024);
            string PWFileName = System.IO.Path.GetFileName(fileNameget.ToString());

            string curFilePath = PWParentPath.TrimEnd(new char[] { '\\' }) + "\\" + PWFileName;

            DgnFileOwner curDgnFileObj = null;
            DgnFile CurDgnFile = null;
            bool isActiveFile = false;


            #region Check out PW file and update file name
            bool isAlreadyCheckedOut = false;

            bool canCheckOut = false;
            StringBuilder PWWorkingDir = new StringBuilder(1024);
            // The bool result of reading the working-directory setting gates everything below.
            // When it is false, nothing is opened and the document adds no groups, with no log
            // entry.
            canCheckOut = PWWrappers.aaApi_GetUserStringSetting(171, PWWorkingDir, 1024);
            string curWorkingDir = PWWorkingDir.ToString();

            //Get the Checked-out file
            StringBuilder COFileName = new StringBuilder(1024);
            if (canCheckOut == true)
            {
                // A failed query is treated as 'not checked out to this user'.
                if (PWWrappers.aaApi_IsDocumentCheckedOutToMe(curPWFile.FolderID, curPWFile.FileID, ref isAlreadyCheckedOut) == false)
                {
                    isAlreadyCheckedOut = false;
                }

                bool canOpen = false;
                COFileName = new StringBuilder(1024);
                if (isAlreadyCheckedOut == false)
                {
                    // This path calls aaApi_CopyOutDocument, whereas openandProcessPWFile calls
                    // aaApi_CheckOutDocument; in both, COFileName receives the local file name.
                    canOpen = PWWrappers.aaApi_CopyOutDocument(curPWFile.FolderID, curPWFile.FileID, curWorkingDir, COFileName, 1024); //PW module must be initilized for this to work
                }
                else
                {
                    // When the document is already checked out to this user, its existing local
                    // file name is used.
                    canOpen = PWWrappers.aaApi_GetDocumentFileName(curPWFile.FolderID, curPWFile.FileID, COFileName, 1024);
                }

                if (canOpen == true)
                {
                    //Opened the file manually for processing
                    curDgnFileObj = DgnFile.Create(DgnDocument.CreateForLocalFile(COFileName.ToString()), DgnFileOpenMode.ReadOnly);
                    CurDgnFile = curDgnFileObj.DgnFile;


                    //Load Model
                    StatusInt retStatus1;
                    DgnFile activeFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                    // Equal names mean the document is the active file. The fresh handle is
                    // released and disposed, the active instance is read instead, and it stays
                    // open afterwards.
                    if (activeFile.GetFileName() == curDgnFileObj.DgnFile.GetFileName())
                    {
                        //File is the active file use its already loaded & open version to process changes
                        try
                        {
                            CurDgnFile.Release();
                        }
                        catch { }
                        try
                        {
                            curDgnFileObj.Dispose();
                        }
                        catch { }
                        CurDgnFile = activeFile;
                        isActiveFile = true;
                    }
                    else
                    {
                        // If LoadDgnFile fails, the handle is released and CurDgnFile is set to
                        // null, so the check below skips the file without a log entry.
                        CurDgnFile.LoadDgnFile(out retStatus1);
                        isActiveFile = false;
                        if (retStatus1 != StatusInt.Success)
                        {
                            try
                            {
                                CurDgnFile.Release();
                            }
                            catch { }
                            try
                            {
                                curDgnFileObj.Dispose();
                            }
                            catch { }
                            CurDgnFile = null;
                        }
                    }
                }
            }
            #endregion

            // Only loaded and open files are read, using the same grouping rule as
            // populateModelConfig's active-file branch.
            if (CurDgnFile != null && CurDgnFile.IsLoaded && CurDgnFile.IsOpen)
            {
                foreach (var curmodel in CurDgnFile.GetModelIndexCollection())
                {
                    StatusInt retStatus;
                    DgnModel curModel = CurDgnFile.LoadRootModelById(out retStatus, curmodel.Id);
                    ModelInfo curModelInfo = curModel.GetModelInfo();

                    ModelConfig newConfig = new ModelConfig() { ModelCount = 1, Resolution = curModelInfo.UorPerStorage, StorageUnitName = curModelInfo.GetStorageUnit().GetName(true, true) };
                    newConfig.DisplayString = "Resolution: " + newConfig.Resolution + " / " + newConfig.StorageUnitName + " (Model Count: " + newConfig.ModelCount + ")";
                    ModelConfig existConfig = ModelConfigList.FirstOrDefault(x => x.Resolution == newConfig.Resolution && x.StorageUnitName == newConfig.StorageUnitName);
                    if (existConfig == null)
                    {
                        ModelConfigList.Add(newConfig);
                    }
                    else
                    {
                        existConfig.ModelCount++;
                        existConfig.DisplayString = "Resolution: " + existConfig.Resolution + " / " + existConfig.StorageUnitName + " (Model Count: " + existConfig.ModelCount + ")";
                    }
                }

                //Close file if not the active file
                if (!isActiveFile)
                {
                    try
                    {
                        CurDgnFile.Release();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Opens a local file read-only, or uses the active file when the full names match, and
        /// adds each indexed model's resolution and storage unit to ModelConfigList by the usual
        /// grouping rule. The file is released and disposed unless it is the active one.
        /// </summary>
        public void GetNonPWFileModelConfigs(string curFilePath)
        {

            #region Open and Load
            DgnFileOwner curDgnFileObj;
            DgnFile CurDgnFile = null;
            bool isActiveFile = false;
            // DgnFile.Create only creates the handle; the model index is read only after
            // LoadDgnFile succeeds.
            curDgnFileObj = DgnFile.Create(DgnDocument.CreateForLocalFile(curFilePath), DgnFileOpenMode.ReadOnly);
            CurDgnFile = curDgnFileObj.DgnFile;

            //Load Model
            StatusInt retStatus1;
            DgnFile activeFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
            // GetFileName results are compared with plain string equality, so a path that differs
            // only in letter case counts as a different file.
            if (activeFile.GetFileName() == curDgnFileObj.DgnFile.GetFileName())
            {
                //File is the active file use its already loaded & open version to process changes
                try
                {
                    CurDgnFile.Release();
                }
                catch { }
                try
                {
                    curDgnFileObj.Dispose();
                }
                catch { }
                CurDgnFile = activeFile;
                isActiveFile = true;
            }
            else
            {
                CurDgnFile.LoadDgnFile(out retStatus1);
                isActiveFile = false;
                if (retStatus1 != StatusInt.Success)
                {
                    try
                    {
                        CurDgnFile.Release();
                    }
                    catch { }
                    try
                    {
                        curDgnFileObj.Dispose();
                    }
                    catch { }
                    CurDgnFile = null;
                }
            }
            #endregion

            if (CurDgnFile != null && CurDgnFile.IsLoaded)
            {
                foreach (var curmodel in CurDgnFile.GetModelIndexCollection())
                {
                    StatusInt retStatus;
                    DgnModel curModel = CurDgnFile.LoadRootModelById(out retStatus, curmodel.Id);
                    ModelInfo curModelInfo = curModel.GetModelInfo();

                    ModelConfig newConfig = new ModelConfig() { ModelCount = 1, Resolution = curModelInfo.UorPerStorage, StorageUnitName = curModelInfo.GetStorageUnit().GetName(true, true) };
                    newConfig.DisplayString = "Resolution: " + newConfig.Resolution + " / " + newConfig.StorageUnitName + " (Model Count: " + newConfig.ModelCount + ")";
                    ModelConfig existConfig = ModelConfigList.FirstOrDefault(x => x.Resolution == newConfig.Resolution && x.StorageUnitName == newConfig.StorageUnitName);
                    if (existConfig == null)
                    {
                        ModelConfigList.Add(newConfig);
                    }
                    else
                    {
                        existConfig.ModelCount++;
                        existConfig.DisplayString = "Resolution: " + existConfig.Resolution + " / " + existConfig.StorageUnitName + " (Model Count: " + existConfig.ModelCount + ")";
                    }
                }
                if (!isActiveFile)
                {
                    try
                    {
                        CurDgnFile.Release();
                    }
                    catch { }
                    try
                    {
                        curDgnFileObj.Dispose();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Processes one PW document. It rebuilds the display path from the project and document
        /// IDs, and checks the document out unless it is already checked out to this user. It then
        /// strips GCSs if asked and opens the file: as the active design when any of the four COM
        /// flags is set, otherwise as a writable handle. After ProcessFile it checks the document
        /// back in, but only if this call checked it out, and logs every outcome.
        /// </summary>
        public void openandProcessPWFile(PWFile curPWFile)
        {
            string curFilePath = "";

            #region Generate file name from IDs
            char sepchar = '\\';
            StringBuilder projectPath = new StringBuilder(1024);
            PWWrappers.aaApi_GetProjectNamePath2(curPWFile.FolderID, false, sepchar, projectPath, 1024);
            string PWParentPath = projectPath.ToString();
            StringBuilder fileNameget = new StringBuilder(1024);
            PWWrappers.aaApi_GetDocumentFileName(curPWFile.FolderID, curPWFile.FileID, fileNameget, 1024);
            string PWFileName = System.IO.Path.GetFileName(fileNameget.ToString());

            // Used only for log lines: the project path plus one backslash and the file name, e.g.
            // 'Proj\Sub' and 'a.dgn' give 'Proj\Sub\a.dgn'.
            curFilePath = PWParentPath.TrimEnd(new char[] { '\\' }) + "\\" + PWFileName;
            #endregion

            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Processing File, " + curFilePath });

            DgnFileOwner curDgnFileObj;
            DgnFile CurDgnFile = null;
            bool isActiveFile = false;


            List<COMGCSClass> curOrgGCSList = new List<COMGCSClass>();

            #region Check out PW file and update file name
            bool isAlreadyCheckedOut = false; //Use to determine if CheckedIn by user needed to be checked out

            bool canCheckOut = false;
            StringBuilder PWWorkingDir = new StringBuilder(1024);
            canCheckOut = PWWrappers.aaApi_GetUserStringSetting(171, PWWorkingDir, 1024);
            string curWorkingDir = PWWorkingDir.ToString();

            //Get the Checked-out file
            StringBuilder COFileName = new StringBuilder(1024);
            if (canCheckOut == true)
            {
                if (PWWrappers.aaApi_IsDocumentCheckedOutToMe(curPWFile.FolderID, curPWFile.FileID, ref isAlreadyCheckedOut) == false)
                {
                    isAlreadyCheckedOut = false;
                }

                bool canOpen = false;
                COFileName = new StringBuilder(1024);
                if (isAlreadyCheckedOut == false)
                {
                    // Unlike the read-only grouping path, this checks the document out.
                    // isAlreadyCheckedOut later decides whether this call checks the document in
                    // or frees it.
                    canOpen = PWWrappers.aaApi_CheckOutDocument(curPWFile.FolderID, curPWFile.FileID, curWorkingDir, COFileName, 1024); //PW module must be initilized for this to work
                }
                else
                {
                    canOpen = PWWrappers.aaApi_GetDocumentFileName(curPWFile.FolderID, curPWFile.FileID, COFileName, 1024);
                }

                if (canOpen == true)
                {
                    //Opened the file manually for processing

                    if (isAlreadyCheckedOut == true)
                    {
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Document already checked out" });
                    }
                    else
                    {
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Checked out document" });
                    }
                    // Runs on the local copy before it is opened here, so the COM open, save and
                    // close of the GCS removal are finished before processing starts.
                    this.storeandremoveGCSCOM(COFileName.ToString(), out curOrgGCSList);

                    // With any of the four COM flags set, the copy becomes the active design.
                    // curDgnFileObj stays null because the session owns that file, and
                    // isActiveFile stays false so that the original file is reopened afterwards.
                    if (this.setACSTriad || this.includeNonIndexedModels || this.setSolidsArea || this.setFitView)
                    {
                        //Open the file for COM work if necessary (saved an open file previously!)
                        Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(COFileName.ToString());
                        CurDgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                        curDgnFileObj = null;
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Loaded File" });
                    }
                    else
                    {

                        // Opens a ReadWrite handle. If the file turns out to be the active one,
                        // the active instance is used instead and left open.
                        curDgnFileObj = DgnFile.Create(DgnDocument.CreateForLocalFile(COFileName.ToString()), DgnFileOpenMode.ReadWrite);
                        CurDgnFile = curDgnFileObj.DgnFile;


                        //Load Model
                        StatusInt retStatus1;
                        DgnFile activeFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                        if (activeFile.GetFileName() == CurDgnFile.GetFileName())
                        {
                            //File is the active file use its already loaded & open version to process changes
                            try
                            {
                                CurDgnFile.Release();
                            }
                            catch { }
                            try
                            {
                                curDgnFileObj.Dispose();
                            }
                            catch { }
                            CurDgnFile = activeFile;
                            isActiveFile = true;
                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File is the active file (already loaded)" });
                        }
                        else
                        {
                            CurDgnFile.LoadDgnFile(out retStatus1);
                            isActiveFile = false;
                            if (retStatus1 != StatusInt.Success)
                            {
                                try
                                {
                                    CurDgnFile.Release();
                                }
                                catch { }
                                try
                                {
                                    curDgnFileObj.Dispose();
                                }
                                catch { }
                                CurDgnFile = null;

                                // Only a check-out made by this call is undone with
                                // aaApi_FreeDocument; a document that was already checked out is
                                // left as it was.
                                if (isAlreadyCheckedOut == false)
                                {
                                    int userid = PWWrappers.aaApi_GetCurrentUserId();
                                    bool freeStatus = PWWrappers.aaApi_FreeDocument(curPWFile.FolderID, curPWFile.FileID, userid);
                                    if (freeStatus)
                                    {
                                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to load File, File was Freed" });
                                    }
                                    else
                                    {
                                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to load File, Failed to free file! File left checked out!" });
                                    }
                                }
                                else
                                {
                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to load File, File was already checked out, left checked out" });
                                }

                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Loaded File" });
                            }
                        }
                    }


                }
                else
                {
                    string preventstr = "";
                    // Looks up the document's checked-out location to name the user who holds it.
                    // If any lookup step returns nothing, preventstr stays empty and the general
                    // message is logged.
                    if (PWWrappers.aaApi_SelectLocationsByProp(curPWFile.FolderID, curPWFile.FileID, -1, "CO", null, null) > 0)
                    {
                        int euserid = PWWrappers.aaApi_GetLocationNumericProperty(5, 0);
                        if (euserid != 0)
                        {
                            if (PWWrappers.aaApi_SelectUser(euserid) == 1)
                            {
                                preventstr = PWWrappers.aaApi_GetUserStringProperty(2, 0);
                            }
                        }
                    }

                    if (preventstr != "")
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to check out File, File is checked out to " + preventstr });
                    }
                    else
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to check out File" });
                    }


                }
            }
            else
            {
                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to check out File, could not find PW working directory" });
            }
            #endregion

            // Reached only when a file was opened and loaded. A read-only file is logged and not
            // processed, and the closing log line is still written.
            if (CurDgnFile != null && CurDgnFile.IsLoaded && CurDgnFile.IsOpen)
            {
                if (CurDgnFile.IsReadOnly)
                {
                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    File is ReadOnly, can not update" });
                }
                else
                {
                    ProcessFile(CurDgnFile, curOrgGCSList);
                    if (isActiveFile)
                    {
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File is active file, left opened" });
                    }
                    else
                    {
                        // Switching back to the original design closes the processed file before
                        // check-in is attempted; on the handle path the file is released instead.
                        if (setACSTriad || includeNonIndexedModels || setSolidsArea || setFitView)
                        {
                            Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(_orgOpenedFile);
                        }
                        else
                        {
                            try
                            {
                                CurDgnFile.Release();
                            }
                            catch
                            {
                            }
                        }

                        // Check-in happens only after a check-out made by this call. A failed
                        // check-in is logged, and the document stays checked out.
                        if (isAlreadyCheckedOut == true)
                        {
                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File unloaded, File was already checked out, left checked out" });
                        }
                        else
                        {
                            if (PWWrappers.aaApi_CheckInDocument(curPWFile.FolderID, curPWFile.FileID))
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File unloaded, Checked in File" });
                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    File unloaded, Failed to check in file! File left checked out!" });
                            }

                        }

                    }
                }


            }

            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Finished Processing File, " + curFilePath });
        }

        /// <summary>
        /// Processes one local file in the same stages as openandProcessPWFile, without check-out:
        /// GCS removal, opening as the active design or as a writable handle, then ProcessFile.
        /// Afterwards the file is released, unless it stays active for COM work.
        /// </summary>
        public void openandProcessNonPWFile(string curFilePath)
        {
            List<COMGCSClass> curOrgGCSList = new List<COMGCSClass>();

            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Processing File, " + curFilePath });

            // Runs before the file is opened here, so its COM open, save and close finish first.
            this.storeandremoveGCSCOM(curFilePath, out curOrgGCSList);


            #region Open and Load
            DgnFileOwner curDgnFileObj;
            DgnFile CurDgnFile = null;
            bool isActiveFile = false;

            // With any COM flag set, the file replaces the active design and is not released here;
            // setupFilesForProcess reopens the original after the last file.
            if (this.setACSTriad || this.includeNonIndexedModels || this.setSolidsArea || this.setFitView)
            {
                //Open the file for COM work if necessary (saved an open file previously!)
                Bentley.MstnPlatformNET.Session.Instance.NewDesignFile(curFilePath);
                CurDgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Loaded File" });
                curDgnFileObj = null;
            }
            else
            {
                curDgnFileObj = DgnFile.Create(DgnDocument.CreateForLocalFile(curFilePath), DgnFileOpenMode.ReadWrite);
                CurDgnFile = curDgnFileObj.DgnFile;

                //Load Model
                StatusInt retStatus1;
                DgnFile activeFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                if (activeFile.GetFileName() == CurDgnFile.GetFileName())
                {
                    //File is the active file use its already loaded & open version to process changes
                    try
                    {
                        CurDgnFile.Release();
                    }
                    catch { }
                    try
                    {
                        curDgnFileObj.Dispose();
                    }
                    catch { }
                    CurDgnFile = activeFile;
                    isActiveFile = true;
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File is the active file (already loaded)" });
                }
                else
                {
                    CurDgnFile.LoadDgnFile(out retStatus1);
                    isActiveFile = false;
                    if (retStatus1 != StatusInt.Success)
                    {
                        try
                        {
                            CurDgnFile.Release();
                        }
                        catch { }
                        try
                        {
                            curDgnFileObj.Dispose();
                        }
                        catch { }
                        CurDgnFile = null;

                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to load File" });
                    }
                    else
                    {
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Loaded File" });
                    }
                }
            }
            #endregion

            // A failed load leaves CurDgnFile null and processing is skipped; the closing log line
            // is still written.
            if (CurDgnFile != null && CurDgnFile.IsLoaded && CurDgnFile.IsOpen)
            {
                if (CurDgnFile.IsReadOnly)
                {
                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    File is ReadOnly, can not update" });
                }
                else
                {
                    ProcessFile(CurDgnFile, curOrgGCSList);
                    if (isActiveFile)
                    {
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File is active file, left opened" });
                    }
                    else
                    {
                        if (!(setACSTriad || includeNonIndexedModels || setSolidsArea || setFitView))
                        {
                            //In the other case the file is intentionally left loaded to work with the COM components
                            try
                            {
                                CurDgnFile.Release();
                            }
                            catch { }
                            try
                            {
                                curDgnFileObj.Dispose();
                            }
                            catch { }
                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File unloaded" });
                        }
                    }
                }


            }

            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "Finished Processing File, " + curFilePath });
        }

        /// <summary>
        /// When setRemoveGCS is true, records and deletes the GCS of every writable model in the
        /// file, then saves it; otherwise it returns an empty list without opening anything. It
        /// reads each model's GCS twice: first through DgnPlatform, to keep one DgnGCS per model
        /// name for processModel to reapply, then through COM, where the deletion happens.
        /// </summary>
        public void storeandremoveGCSCOM(string fullfilepath, out List<COMGCSClass> orgGCSList)
        {
            List<COMGCSClass> retVal = new List<COMGCSClass>();

            // Parallel lists: index i of modelName and index i of modelGCS describe the same
            // model, in model-index order.
            List<string> modelName = new List<string>();
            List<DgnGCS> modelGCS = new List<DgnGCS>();

            if (setRemoveGCS)
            {

                // A read-only platform pass that only collects names and GCSs. When the file is
                // the active one, the active instance is read and is not released.
                DgnFileOwner dgnFileObj = DgnFile.Create(DgnDocument.CreateForLocalFile(fullfilepath), DgnFileOpenMode.ReadOnly);
                DgnFile curFile = dgnFileObj.DgnFile;

                //Load Model
                StatusInt retStatus;
                DgnFile activeFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                bool isActiveFile = false;
                if (activeFile.GetFileName() == dgnFileObj.DgnFile.GetFileName())
                {
                    //File is the active file use its already loaded & open version to process changes
                    try
                    {
                        curFile.Release();
                    }
                    catch { }
                    try
                    {
                        dgnFileObj.Dispose();
                    }
                    catch { }
                    curFile = activeFile;
                    isActiveFile = true;
                }
                else
                {
                    curFile.LoadDgnFile(out retStatus);
                    isActiveFile = false;
                    if (retStatus != StatusInt.Success)
                    {
                        try
                        {
                            curFile.Release();
                        }
                        catch { }
                        try
                        {
                            dgnFileObj.Dispose();
                        }
                        catch { }
                        curFile = null;
                    }
                }

                if (curFile != null)
                {
                    foreach (var curmodel in curFile.GetModelIndexCollection())
                    {
                        StatusInt retStatus1;
                        DgnModel curModel = curFile.LoadRootModelById(out retStatus1, curmodel.Id);
                        // A model without a GCS adds null. That null is carried into
                        // COMGCSClass.dgnGCS if COM reports a GCS on a model of the same name.
                        DgnGCS curModelGCS = DgnGCS.FromModel(curModel, true);

                        modelName.Add(curModel.ModelName);
                        modelGCS.Add(curModelGCS);
                    }
                }

                // The platform handle is released before COM opens the file; the active file is
                // left as it is.
                if (!isActiveFile)
                {
                    try
                    {
                        curFile.Release();
                    }
                    catch { }
                    try
                    {
                        dgnFileObj.Dispose();
                    }
                    catch { }
                }


                Bentley.Interop.MicroStationDGN.Application app = Bentley.MstnPlatformNET.InteropServices.Utilities.ComApp;
                Bentley.Interop.MicroStationDGN.DesignFile comDgnFile;

                // The active-file test compares fullfilepath with Path + '\' + Name as exact
                // strings; for example, 'C:\d\a.dgn' equals 'C:\d' + '\' + 'a.dgn'. Any other file
                // is opened for program use and closed after saving.
                if (fullfilepath == (app.ActiveDesignFile.Path + "\\" + app.ActiveDesignFile.Name))
                {
                    comDgnFile = app.ActiveDesignFile;
                }
                else
                {
                    comDgnFile = app.OpenDesignFileForProgram(fullfilepath, false);
                }

                if (setRemoveGCS)
                {
                    foreach (Bentley.Interop.MicroStationDGN.ModelReference curmodel in comDgnFile.Models)
                    {

                        // GetGCS(true) returns null for a model without a GCS; such models are
                        // only logged.
                        Bentley.Interop.MicroStationDGN.GeographicCoordinateSystem curModelGCS = curmodel.GetGCS(true);

                        if (curModelGCS == null)
                        {
                            //Log no GCS no need to remove nothing
                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        No GCS Defined on model " + curmodel.Name + ", nothing to remove" });
                        }
                        else
                        {
                            if (curmodel.IsReadOnly)
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        GCS cant be removed, model " + curmodel.Name + " is readonly" });
                            }
                            else
                            {
                                //Need to get model static GCS also
                                DgnGCS dgnGCS = null;
                                // Finds this model's platform GCS by name and stores it with the
                                // COM GCS and name before DeleteGCS runs. With duplicate model
                                // names, IndexOf always returns the first index.
                                foreach (string curName in modelName)
                                {
                                    if (curName == curmodel.Name)
                                    {
                                        dgnGCS = modelGCS[modelName.IndexOf(curName)];
                                    }
                                }


                                //Store the GCS on the object before removal
                                retVal.Add(new COMGCSClass() { ModelName = curmodel.Name, GCS = curModelGCS, GCSName = curModelGCS.Name, dgnGCS = dgnGCS });

                                //Remove the GCS
                                curmodel.DeleteGCS(true);

                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        GCS removed from model " + curmodel.Name + ", " + curModelGCS.Name });
                            }
                        }
                    }
                }

                // Saves whether or not anything was deleted, so that any deletions are on disk
                // before the file is opened again for processing.
                comDgnFile.Save();


                // Closes only a file this method opened itself; the active design stays open.
                if (fullfilepath == (app.ActiveDesignFile.Path + "\\" + app.ActiveDesignFile.Name))
                {
                    comDgnFile = app.ActiveDesignFile;
                }
                else
                {
                    comDgnFile.Close();
                }
            }

            orgGCSList = retVal;
        }

        /// <summary>
        /// Loads every indexed root model with all of its sections, and optionally widens the set
        /// to every loaded model. It then runs processModel on each model, saves the file with
        /// ProcessChanges, and appends the log to RalraLin.txt in the temp folder.
        /// </summary>
        public void ProcessFile(DgnFile dgntoProcess, List<COMGCSClass> orgGCSList)
        {
            List<DgnModel> loadedModels = new List<DgnModel>();
            List<DgnModel> indexedModels = new List<DgnModel>();




            foreach (var curmodel in dgntoProcess.GetModelIndexCollection())
            {
                StatusInt retStatus;
                DgnModel curModel = dgntoProcess.LoadRootModelById(out retStatus, curmodel.Id);

                curModel.FillSections(DgnModelSections.All); //Need graphics if I want all model configurations!

                loadedModels.Add(curModel);
                indexedModels.Add(curModel);
            }

            // This list replaces the indexed one. It is read after the indexed models were loaded,
            // and indexedModels keeps the original set so that isIndexedModel can still be worked
            // out.
            if (includeNonIndexedModels)
            {
                loadedModels.Clear();
                foreach (var curmodel in dgntoProcess.GetLoadedModelsCollection())
                {
                    curmodel.FillSections(DgnModelSections.All); //Need graphics if I want all model configurations!
                    loadedModels.Add(curmodel);
                }
            }

            //Iterate models on the file and process each
            foreach (DgnModel curModel in loadedModels)
            {
                // Solids area, ACS triad and fit view act on the active COM design, so the model
                // with the same name is activated first. Any failure to activate is ignored, and
                // processing continues.
                if (setSolidsArea == true || setACSTriad == true || setFitView == true)
                {
                    Bentley.Interop.MicroStationDGN.Application app = Bentley.MstnPlatformNET.InteropServices.Utilities.ComApp;
                    Bentley.Interop.MicroStationDGN.DesignFile comDgnFile = app.ActiveDesignFile;
                    try
                    {
                        comDgnFile.Models[curModel.ModelName].Activate();
                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Activated model: " + curModel.ModelName });
                    }
                    catch
                    {
                    }
                }

                bool isIndexedModel = false;
                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Processing model: " + curModel.ModelName });

                // Membership in the original index list sets isIndexedModel, which processModel
                // uses to limit GCS changes to indexed models.
                if (indexedModels.Exists(x => x == curModel))
                {
                    isIndexedModel = true;
                }
                else
                {
                    isIndexedModel = false;
                }

                //Pass Model, GCSList, isIndexedModel
                processModel(curModel, orgGCSList, isIndexedModel);


                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Finished Processing model: " + curModel.ModelName });
            }


            #region Save Active File
            // A single ProcessChanges call saves the file after every model has been processed; a
            // failure is only logged.
            StatusInt retsave = dgntoProcess.ProcessChanges(DgnSaveReason.ElementModified);
            if (retsave != StatusInt.Success)
            {
                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "    Failed to save file!" });
            }
            else
            {
                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    File Saved" });
            }
            #endregion

            #region AppendLog
            string logFilePath = System.IO.Path.GetTempPath();
            logFilePath += "RalraLin.txt";


            // The file is opened in append mode on each call. The log is cleared only when a run
            // starts, so in a folder run each file's call writes every entry since the start of
            // the run, and the file grows across runs.
            using (TextWriter file = new StreamWriter(logFilePath, true))
            {
                foreach (Logger curlog in log)
                {
                    file.WriteLine(curlog.ToString());
                }
            }

            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "    Updated Log file with results, " + logFilePath });

            #endregion
        }

        /// <summary>
        /// Applies the enabled changes to one model in a fixed order: resolution, working units and
        /// labels, unit display, scale, accuracy, solids area, GCS, ACS triad, fit view. Each stage
        /// has its own try/catch, so a failure is logged and the next stage still runs. The model
        /// info is written back after each stage that changed something.
        /// </summary>
        public void processModel(DgnModel curModel, List<COMGCSClass> OrgGCSList, bool isIndexedModel)
        {
            bool modelChanged = false;

            #region errorhandling
            try
            {
                #endregion errorhandling

                // The cur_* values captured here are the model's state before any change. The
                // 'already set' checks and the 'changed from' messages use them.
                ModelInfo curModelInfo = curModel.GetModelInfo();
                DgnGCS curModelGCS = DgnGCS.FromModel(curModel, true);
                GCSClass curOldModelGCS;
                // The model's present GCS is only a fallback. A stored entry with this model's
                // name replaces it, so the original is still known when setRemoveGCS has removed
                // it.
                if (curModelGCS == null)
                {
                    curOldModelGCS = new GCSClass() { GCS = null, GCSName = "No GCS" };
                }
                else
                {
                    curOldModelGCS = new GCSClass() { GCS = curModelGCS, GCSName = curModelGCS.Name };
                }

                #region populate GCS Stored
                foreach (COMGCSClass curStoredGCS in OrgGCSList)
                {
                    if (curStoredGCS.ModelName == curModel.ModelName)
                    {
                        // Takes the platform DgnGCS kept before deletion, not the COM object,
                        // because the GCS stage calls DgnGCS.ToModel on it.
                        curOldModelGCS.GCSName = curStoredGCS.GCSName;
                        curOldModelGCS.GCS = curStoredGCS.dgnGCS;
                    }
                }
                #endregion populate GCS Stored


                double cur_Resolution = curModelInfo.UorPerStorage;
                UnitClass cur_StorageUnit = new UnitClass()
                {
                    unitDef = curModelInfo.GetStorageUnit(),
                    unitNamePlural = curModelInfo.GetStorageUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetStorageUnit().GetName(true, true)
                };
                UnitClass cur_MasterUnit = new UnitClass()
                {
                    unitDef = curModelInfo.GetMasterUnit(),
                    unitNamePlural = curModelInfo.GetMasterUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetMasterUnit().GetName(true, true)
                };
                string cur_MasterUnitLabel = cur_MasterUnit.unitDef.Label;
                UnitClass cur_SubUnit = new UnitClass()
                {
                    unitDef = curModelInfo.GetSubUnit(),
                    unitNamePlural = curModelInfo.GetSubUnit().GetName(false, true),
                    unitNameSingular = curModelInfo.GetSubUnit().GetName(true, true)
                };
                string cur_SubUnitLabel = cur_SubUnit.unitDef.Label;
                // Null when the mode or precision is not among the listed choices. The
                // unit-display or accuracy stage then fails inside its own catch and logs the
                // error.
                UnitFormatClass cur_UnitFormat = UnitFormatList.FirstOrDefault(x => x.Format == curModelInfo.LinearUnitMode);
                AccuracyClass cur_Accuracy = AccuracyList.FirstOrDefault(x => x.Format == curModelInfo.LinearPrecision);

                // Current SolidArea
                double extent = curModelInfo.SolidExtent;
                double actualArea;
                double getUnitConverted;
                // Same extent-to-area conversion as refresh; actualArea is kept for the 'already
                // set' test in the solids stage.
                if (cur_StorageUnit.unitDef.UnitSystem == UnitSystem.Metric)
                {
                    getUnitConverted = 1.0;
                }
                else
                {
                    getUnitConverted = 1609.344;
                }

                actualArea = extent / getUnitConverted / curModelInfo.UorPerMeter;
                string cur_SolidsArea = actualArea.ToString();


                #region Change Resolution
                bool changeit = false;
                // The 'All Model Configurations' entry is recognised by its display text.
                // Otherwise the model's resolution and singular storage-unit name must both equal
                // the selected group's; for example, a group of 10000 / Meter skips a model at
                // 1000 per Meter.
                if (this.selModelConfig.DisplayString == "All Model Configurations") //run all
                {
                    changeit = true;
                }
                else if (cur_Resolution == selModelConfig.Resolution && cur_StorageUnit.unitNameSingular == selModelConfig.StorageUnitName)
                {
                    //run matching selection
                    changeit = true;
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Model matches selected model config, processing model" });
                }
                else
                {
                    //Skip
                    changeit = false;
                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.Orange, message = "        Model config is " + cur_Resolution + "/" + cur_StorageUnit.unitNameSingular + " which does not match selected model config, model skipped " });
                }


                if (changeit)
                {
                    #region changeresolution
                    try
                    {
                        if (setResolution == true)
                        {
                            double dumForResolution;
                            // The text is parsed again here. A model already at this value in the
                            // same unit, compared by upper-cased plural name, is only logged.
                            if (double.TryParse(Resolution, out dumForResolution))
                            {
                                if (StorageUnit.unitDef != null)
                                {
                                    if (cur_Resolution == dumForResolution && cur_StorageUnit.unitNamePlural.ToUpper() == StorageUnit.unitDef.GetName(false, true).ToUpper()) //the false on both is the plural name
                                    {
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Resolution already set to " + dumForResolution + " per " + StorageUnit.unitDef.GetName(true, true) });
                                    }
                                    else
                                    {

                                        // SetStorageUnit changes only the in-memory info;
                                        // SetModelInfo and SaveModelSettings below store it on the
                                        // model.
                                        curModelInfo.SetStorageUnit(StorageUnit.unitDef, dumForResolution);
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Resolution changed from " + cur_Resolution + " per " + cur_StorageUnit.unitNameSingular + " to " + dumForResolution + " per " + StorageUnit.unitDef.GetName(true, true) });
                                        modelChanged = true;

                                        try
                                        {
                                            if (modelChanged == true)
                                            {
                                                curModel.SetModelInfo(curModelInfo);
                                                curModel.SaveModelSettings();
                                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                            }
                                        }
                                        catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                                        {
                                            log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                                        }
                                    }

                                }
                                else
                                {
                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Resolution cant be set, Unable to find " + StorageUnit.unitNamePlural + " unit" });
                                }
                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Resolution cant be set, specified value is not a number!" });
                            }
                        }

                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update Resolution,  " + ex.Message });
                    }

                    #endregion changeresolution

                    #region changeunit
                    bool change_MasterUnit = false;
                    bool change_SubUnit = false;
                    UnitDefinition newMasterUnit = null;
                    UnitDefinition newSubUnit = null;
                    try
                    {
                        if (setMasterUnit == true)
                        {
                            // A requested unit whose plural name matches the current one, ignoring
                            // case, is swapped back to the current definition, so SetWorkingUnits
                            // keeps it unchanged.
                            newMasterUnit = MasterUnit.unitDef;
                            if (newMasterUnit != null)
                            {
                                if (cur_MasterUnit.unitNamePlural.ToUpper() == newMasterUnit.GetName(false, true).ToUpper())
                                {
                                    change_MasterUnit = false;
                                    newMasterUnit = cur_MasterUnit.unitDef; //Prevent unit from changing by setting back
                                }
                                else
                                {
                                    change_MasterUnit = true;
                                }

                            }
                            else
                            {
                                change_MasterUnit = false;
                                newMasterUnit = cur_MasterUnit.unitDef; //Prevent unit from changing by setting back
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Master unit cant be set, Unable to find " + MasterUnit.unitNamePlural + " unit" });
                            }
                        }
                        else
                        {
                            change_MasterUnit = false;
                            // When no change is requested, the current unit is passed through,
                            // because SetWorkingUnits always takes both units.
                            newMasterUnit = cur_MasterUnit.unitDef;
                        }

                        if (setSubUnit == true)
                        {
                            newSubUnit = SubUnit.unitDef;
                            // Same handling as the master unit: a matching name falls back to the
                            // current sub unit, and a null definition logs an error and keeps it.
                            if (newSubUnit != null)
                            {
                                if (cur_SubUnit.unitNamePlural.ToUpper() == newSubUnit.GetName(false, true).ToUpper())
                                {
                                    change_SubUnit = false;
                                    newSubUnit = cur_SubUnit.unitDef; //Prevent unit from changing by setting back
                                }
                                else
                                {
                                    change_SubUnit = true;
                                }

                            }
                            else
                            {
                                change_SubUnit = false;
                                newSubUnit = cur_SubUnit.unitDef; //Prevent unit from changing by setting back
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Sub unit cant be set, Unable to find " + SubUnit.unitNamePlural + " unit" });
                            }
                        }
                        else
                        {
                            change_SubUnit = false;
                            newSubUnit = cur_SubUnit.unitDef;
                        }

                        //Detect change of unit label
                        bool change_MasterUnitLabel = false;
                        bool change_SubUnitLabel = false;

                        if (setMasterUnitLabel == true)
                        {
                            // The label is set on whichever unit object SetWorkingUnits receives
                            // below, either the selected unit or the model's current one. A typed
                            // label equal to the current one counts as no change.
                            if (newMasterUnit.Label == MasterUnitLabel)
                            {
                                change_MasterUnitLabel = false;
                            }
                            else
                            {
                                newMasterUnit.SetLabel(MasterUnitLabel);
                                change_MasterUnitLabel = true;

                            }
                        }
                        else
                        {
                            change_MasterUnitLabel = false;
                        }

                        if (setSubUnitLabel == true)
                        {
                            if (newSubUnit.Label == SubUnitLabel)
                            {
                                change_SubUnitLabel = false;
                            }
                            else
                            {
                                newSubUnit.SetLabel(SubUnitLabel);
                                change_SubUnitLabel = true;

                            }
                        }
                        else
                        {
                            change_SubUnitLabel = false;
                        }


                        // SetWorkingUnits is skipped when neither the units nor the labels differ.
                        // Otherwise both units are passed together, and both are logged as changed
                        // even if only one of them differed.
                        if (change_MasterUnit == false && change_MasterUnitLabel == false && change_SubUnit == false && change_SubUnitLabel == false)
                        {
                            if (setMasterUnit == true || setMasterUnitLabel == true)
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Master Unit already set to " + newMasterUnit.GetName(false, true) + " Label " + MasterUnitLabel });
                            }
                            if (setSubUnit == true || setSubUnitLabel == true)
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Sub Unit already set to " + newSubUnit.GetName(false, true) + " Label " + SubUnitLabel });
                            }
                        }
                        else
                        {

                            curModelInfo.SetWorkingUnits(newMasterUnit, newSubUnit);

                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Master Unit changed from " + cur_MasterUnit.unitNamePlural + " Label " + cur_MasterUnitLabel + " to " + newMasterUnit.GetName(false, true) + " Label " + MasterUnitLabel });
                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Sub Unit changed from " + cur_SubUnit.unitNamePlural + " Label " + cur_SubUnitLabel + " to " + newSubUnit.GetName(false, true) + " Label " + SubUnitLabel });
                            modelChanged = true;
                            try
                            {
                                if (modelChanged == true)
                                {
                                    curModel.SetModelInfo(curModelInfo);
                                    curModel.SaveModelSettings();
                                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                }
                            }
                            catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                            }

                        }

                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update Master and Sub Units , " + ex.Message });
                    }
                    #endregion changeunit

                    #region UnitDisplay
                    try
                    {
                        if (setUnitDisplay == true)
                        {
                            // Compared against the format read before any stage ran; an unchanged
                            // format is only logged.
                            if (cur_UnitFormat.Format == UnitFormat.Format)
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Unit Display already set to " + UnitFormat.FormatDisplay });
                            }
                            else
                            {
                                // Only the in-memory info changes here; the save just below stores
                                // it.
                                curModelInfo.LinearUnitMode = UnitFormat.Format;
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Unit Display changed from " + cur_UnitFormat.FormatDisplay + " to " + UnitFormat.FormatDisplay });
                                modelChanged = true;
                                try
                                {
                                    if (modelChanged == true)
                                    {
                                        curModel.SetModelInfo(curModelInfo);
                                        curModel.SaveModelSettings();
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                    }
                                }
                                catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                                {
                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                                }
                            }
                        }

                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update Unit Display, " + ex.Message });
                    }
                    #endregion UnitDisplay

                    #region ScaleModel
                    try
                    {
                        if (setScale == true)
                        {
                            double dumForScale;
                            if (double.TryParse(Scale, out dumForScale))
                            {
                                modelChanged = true; //need to save if model changed
                                // Each graphic element is transformed in memory and written over
                                // the stored copy found by its ID. Failures are collected as a
                                // comma-separated list of IDs, and the other elements still scale.
                                // Example: a factor of 2 maps (1, 2, 0) to (2, 4, 0).
                                ModelElementsCollection elements2 = curModel.GetGraphicElements();
                                TransformInfo info = new TransformInfo(Bentley.GeometryNET.DTransform3d.Scale(dumForScale));

                                string modelFailedElms = "";
                                bool modelScaleAnyFailed = false;
                                foreach (var element in elements2)
                                {
                                    using (var element2 = curModel.FindElementById(element.ElementId))
                                    {
                                        try
                                        {
                                            element.ApplyTransform(info);
                                            element.ReplaceInModel(element2);
                                        }
                                        catch (Exception)
                                        {
                                            modelScaleAnyFailed = true;
                                            modelFailedElms = modelFailedElms + element2.ElementId + ", ";
                                        }
                                    }
                                }

                                if (modelScaleAnyFailed)
                                {
                                    log.Add(new Logger() { Type = LogTypes.Warning, BrushColor = Brushes.Red, message = "        Model Scaled about 0,0,0 by " + Scale + ", but the following Element IDs failed to scale " + modelFailedElms });
                                }
                                else
                                {
                                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Model Scaled about 0,0,0 by " + Scale });
                                }

                                try
                                {
                                    if (modelChanged == true)
                                    {
                                        curModel.SetModelInfo(curModelInfo);
                                        curModel.SaveModelSettings();
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                    }
                                }
                                catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                                {
                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                                }

                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Scale cant be set, specified value is not a number!" });
                            }
                        }
                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to Scale Model, " + ex.Message });
                    }
                    #endregion ScaleModel

                    #region ModelAccuracy
                    try
                    {
                        if (setAccuracy == true)
                        {
                            // Compared against the precision read before any stage ran; an
                            // unchanged precision is only logged.
                            if (cur_Accuracy.Format == Accuracy.Format)
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Accuracy already set to " + Accuracy.FormatDisplay });
                            }
                            else
                            {
                                curModelInfo.LinearPrecision = Accuracy.Format;
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Accuracy changed from " + cur_Accuracy.FormatDisplay + " to " + Accuracy.FormatDisplay });
                                modelChanged = true;
                                try
                                {
                                    if (modelChanged == true)
                                    {
                                        curModel.SetModelInfo(curModelInfo);
                                        curModel.SaveModelSettings();
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                    }
                                }
                                catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                                {
                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                                }
                            }
                        }

                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update accuracy, " + ex.Message });
                    }
                    #endregion ModelAccuracy

                    #region SolidsArea
                    curModelInfo = curModel.GetModelInfo(); //Update as above changed some things!
                    try
                    {
                        // Because the info was just read again, the conversion below uses the
                        // storage unit and UorPerMeter from after any resolution change, while
                        // actualArea still holds the area from before it.
                        if (setSolidsArea == true)
                        {
                            double dumForArea;
                            if (double.TryParse(SolidsArea, out dumForArea))
                            {
                                // Exact comparison with the area from before any change; typed
                                // '100' against a stored 100 matches, and any other difference is
                                // written.
                                if (actualArea == dumForArea)
                                {
                                    log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Solids Area already set to " + SolidsArea });
                                }
                                else
                                {
                                    double getUnitConvertedCH;
                                    if (curModelInfo.GetStorageUnit().UnitSystem == UnitSystem.Metric)
                                    {
                                        getUnitConvertedCH = 1.0;
                                    }
                                    else
                                    {
                                        getUnitConvertedCH = 1609.344;
                                    }
                                    // The inverse of the read conversion: area times factor times
                                    // UorPerMeter. Example: 100 with a metric unit and UorPerMeter
                                    // 10,000 gives 1,000,000 UORs; if UorPerMeter is 1,000, the
                                    // same 100 gives 100,000.
                                    double dumCalcedformTest = dumForArea * getUnitConvertedCH * curModelInfo.UorPerMeter;
                                    modelChanged = true;

                                    // The native call changes the extent directly on the model.
                                    // The info is read again afterwards, before being written
                                    // back, so that the new extent is not overwritten by stale
                                    // info.
                                    if (mdlModelRef_changeSolidExtent(curModel.GetNative(), dumCalcedformTest) == StatusInt.Success)
                                    {
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Solids Area changed from " + cur_SolidsArea + " to " + SolidsArea });
                                        curModelInfo = curModel.GetModelInfo(); //Update as above changed some things!

                                        curModel.SetModelInfo(curModelInfo);
                                        curModel.SaveModelSettings();
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                    }
                                    else
                                    {
                                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Failed to change Solids Area from " + cur_SolidsArea + " to " + SolidsArea });
                                    }
                                }
                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Solids area cant be set, specified value is not a number!" });
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update Solids Area, " + ex.Message });
                    }
                    #endregion SolidsArea

                    #region GCS
                    try
                    {
                        if (setGCS == true)
                        {
                            // GCS changes are limited to models from the file's model index;
                            // models added through includeNonIndexedModels keep their GCS.
                            if (isIndexedModel == true)
                            {
                                //Set GCS is only valid for Indexed DGNs

                                if (useOrgGCS == true)
                                {
                                    if (curOldModelGCS.GCS == null)
                                    {
                                        //If useOrgGCS = true but there is no GCS to use, nothing to do just log that fact
                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        No GCS was set on model before processing starting, Model left with No GCS" });
                                    }
                                    else
                                    {
                                        // The present GCS may be null after removal. It is
                                        // compared with == to the recorded original, and when they
                                        // differ the recorded DgnGCS is written back with ToModel,
                                        // passing reprojectData.
                                        DgnGCS modelGCS = DgnGCS.FromModel(curModel, true);

                                        string curModelGCSName = "No GCS";
                                        if (modelGCS == null)
                                        {
                                            curModelGCSName = "No GCS";
                                        }
                                        else
                                        {
                                            curModelGCSName = modelGCS.Name;
                                        }

                                        if (modelGCS == curOldModelGCS.GCS)
                                        {
                                            //Do Nothing! Already set
                                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Model already has GCS " + curModelGCSName + " (No need to set GCS)" });
                                        }
                                        else
                                        {
                                            //Change to use org GCS as not already set
                                            curOldModelGCS.GCS.ToModel(curModel, true, true, reprojectData, true);
                                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Reset model GCS back to " + curOldModelGCS.GCSName });
                                        }
                                    }


                                }
                                else
                                {
                                    //Setting to new GCS

                                    DgnGCS modelGCS = DgnGCS.FromModel(curModel, true);

                                    string curModelGCSName = "No GCS";
                                    if (modelGCS == null)
                                    {
                                        curModelGCSName = "No GCS";
                                    }
                                    else
                                    {
                                        curModelGCSName = modelGCS.Name;
                                    }

                                    bool dochange = true;
                                    if (onlyifOrgGCSis == true)
                                    {
                                        // The keys are GCS names, with 'No GCS' for null. A model
                                        // with no original GCS therefore matches the 'No GCS'
                                        // placeholder set by OrgNoGCSCommandMethod or refresh.
                                        string curOldModelGCSKey = curOldModelGCS.GCS == null ? "No GCS" : curOldModelGCS.GCS.Name;
                                        string orgGCSKey = OrgGCS.GCS == null ? "No GCS" : OrgGCS.GCS.Name;
                                        if (curOldModelGCSKey == orgGCSKey)
                                        {
                                            //Was set to a GCS and check that GCS is the same
                                            dochange = true;
                                        }
                                        else
                                        {
                                            //Was set to a GCS that is not the same as the org GCS then do not do anything
                                            dochange = false;
                                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Models original GCS " + curOldModelGCS.GCSName + " is not " + OrgGCS.GCSName + " leaving GCS at " + curModelGCSName });
                                        }
                                    }

                                    if (dochange)
                                    {
                                        // If the model's GCS already equals the chosen one under
                                        // ==, this is only logged. A null GCS.GCS, which Apply
                                        // normally refuses, is also only logged.
                                        if (modelGCS == GCS.GCS)
                                        {
                                            //Do Nothing! Already set
                                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Model already has GCS " + curModelGCSName + " (No need to set GCS)" });
                                        }
                                        else
                                        {
                                            if (GCS.GCS == null)
                                            {
                                                //Was set to process but GCS not set from Dialog will be null. Just log and nothing to do
                                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        GCS was not set in dialog, model left on GCS " + curModelGCSName });
                                            }
                                            else
                                            {
                                                //Change to use selected GCS as its not already set
                                                GCS.GCS.ToModel(curModel, true, true, reprojectData, true);
                                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Changed model GCS from " + curOldModelGCS.GCSName + " to " + GCS.GCSName });

                                                try
                                                {
                                                    // Model info is saved here only when an earlier
                                                    // stage already set modelChanged; the GCS write
                                                    // itself does not set it.
                                                    if (modelChanged == true)
                                                    {
                                                        curModel.SetModelInfo(curModelInfo);
                                                        curModel.SaveModelSettings();
                                                        log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Saved Model Info and Saved Model Settings" });
                                                    }
                                                }
                                                catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                                                {
                                                    log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to save Model," + ex.Message });
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to set GCS, " + ex.Message });
                    }
                    #endregion GCS



                    #region Set ACS Triad
                    try
                    {
                        // Sets the triad flag on every view of the active COM design, then saves
                        // the model settings, the design file and the application settings. It
                        // relies on ProcessFile having activated this model.
                        if (setACSTriad == true)
                        {
                            Bentley.Interop.MicroStationDGN.Application app = Bentley.MstnPlatformNET.InteropServices.Utilities.ComApp;
                            Bentley.Interop.MicroStationDGN.DesignFile comDgnFile = app.ActiveDesignFile;

                            foreach (Bentley.Interop.MicroStationDGN.View curview in comDgnFile.Views)
                            {
                                curview.DisplaysAcsTriad = ACSTriadOn;


                            }

                            curModel.SaveModelSettings();
                            comDgnFile.Save();
                            app.SaveSettings();

                            if (ACSTriadOn)
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Turned on ACS Triad in all views for this model and saved model settings" });
                            }
                            else
                            {
                                log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Turned off ACS Triad in all views for this model and saved model settings" });
                            }



                        }
                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to update ACS triad setting in all views for this model,  " + ex.Message });
                    }
                    #endregion Set ACS Triad

                    #region Fit View
                    try
                    {
                        if (setFitView == true)
                        {
                            Bentley.Interop.MicroStationDGN.Application app = Bentley.MstnPlatformNET.InteropServices.Utilities.ComApp;
                            Bentley.Interop.MicroStationDGN.DesignFile comDgnFile = app.ActiveDesignFile;
                            Bentley.Interop.MicroStationDGN.Views comViews = comDgnFile.Views;
                            string viewOpenedFits = "";
                            // Only open views are fitted. A view whose Fit throws is skipped and
                            // left out of the logged list; for example, views 1 and 3 open gives
                            // '1, 3'.
                            foreach (Bentley.Interop.MicroStationDGN.View curview in comViews)
                            {
                                if (curview.IsOpen)
                                {
                                    try
                                    {
                                        curview.Fit(true);
                                        if (viewOpenedFits == "")
                                        {
                                            viewOpenedFits = curview.Index.ToString();
                                        }
                                        else
                                        {
                                            viewOpenedFits = viewOpenedFits + ", " + curview.Index.ToString();
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                            }

                            // The saves run even when no view was open, in which case the logged
                            // list is empty.
                            curModel.SaveModelSettings();
                            comDgnFile.Save();
                            app.SaveSettings();

                            log.Add(new Logger() { Type = LogTypes.Message, BrushColor = Brushes.White, message = "        Fit the following opened views " + viewOpenedFits + " for this model and saved model settings" });
                        }
                    }
                    catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
                    {
                        log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, Failed to Fit open views for this model,  " + ex.Message });
                    }
                    #endregion Fit View
                }
                #endregion changeit

                #region errorhandling
            }
            catch (Exception ex) //Dumping out more messages to the log but won't do anything with them
            {
                // Catches anything the stage handlers do not, including failures while reading the
                // model's starting state. The error is logged and ProcessFile moves on to the next
                // model.
                log.Add(new Logger() { Type = LogTypes.Error, BrushColor = Brushes.Red, message = "        Unforeseen error accured, " + ex.Message });
            }

            #endregion errorhandling


        }

        #endregion Functions

    }


}
