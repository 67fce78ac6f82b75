/*
 * Converts every loaded model of the active design file to International Feet working units and
 * records what changed. For each model it reads the current storage unit, working units, precision
 * and solid extent. It then sets storage to 12000 UORs per foot, feet and inches as master and sub
 * units, four decimal places and a 10-mile solid extent, saves the settings and reads them back.
 * Before and after values, skipped models and per-model errors build up in one text block, which
 * is appended to a log file at the end.
 */
using System;
using System.IO;
using Bentley.MstnPlatformNET;
using Bentley.DgnPlatformNET;
using System.Linq;


namespace RalraLin.Globals
{
    public static class GlobalMethods
    {

        /// <summary>
        /// Needs an active design file in the session. Only models that are currently loaded are
        /// visited, and the log is written even if there are none.
        /// </summary>
        public static void changeModelUnits()
        {
            // Holds the report for the whole run, which is written to the file once, after the
            // model loop ends.
            String Log_Line = "";
            //Get Active Dgn File Handle
            DgnFile myActiveDgnFile = Session.Instance.GetActiveDgnFile();
            Log_Line = "Processing File: " + myActiveDgnFile.GetFileName();
            //Loop Through the models
            foreach (DgnModel myModel in myActiveDgnFile.GetLoadedModelsCollection())
            {
                Log_Line += "\n    Processing Model: " + myModel.ModelName;
                // Each model has its own try, so a failure is logged and the loop goes on to the
                // next model.
                try
                {
                    ModelInfo modelInfo = myModel.GetModelInfo();
                    // 1) Get the settings values before the change
                    string Before_Storage_Unit_Name = modelInfo.GetStorageUnit().GetName(abbrevName: true, useDescription: true);
                    double Before_Storage_UOR_Per = modelInfo.UorPerStorage;
                    string Before_Master_Unit = modelInfo.GetMasterUnit().GetName(abbrevName: false, useDescription: true);
                    string Before_Sub_Unit = modelInfo.GetSubUnit().GetName(abbrevName: false, useDescription: true);
                    // Converts the extent from UORs to miles. Dividing by UorPerMeter gives
                    // meters, and dividing by 1609.344 gives miles, so an extent of 16093.44
                    // meters reads as 10.
                    double Before_Solid_Extent_Miles = modelInfo.SolidExtent / 1609.344 / modelInfo.UorPerMeter;
                    PrecisionFormat Before_Accuracy = modelInfo.LinearPrecision;

                    // 2) Set the Unit Definition and working units  For International Feet
                    UnitListItem[] unitList = UnitDefinition.BuildUnitListForUI(null, null, UnitBase.Meter, false, false, false);

                    // Both sides are upper-cased, so the match ignores case. FirstOrDefault gives
                    // null when no entry matches, which the check below handles.
                    UnitListItem internationalFeetUnitDef = unitList.FirstOrDefault(x => x.m_name.ToUpper() == "International Feet".ToUpper());
                    UnitListItem internationalInchesUnitDef = unitList.FirstOrDefault(x => x.m_name.ToUpper() == "International Inches".ToUpper());

                    // A model that lacks either unit is left unchanged but still gets its start
                    // and finish lines in the log.
                    if (internationalFeetUnitDef == null || internationalInchesUnitDef == null)
                        Log_Line += "\n        International Feet Unit NOT FOUND, no changes made to this model";
                    else
                    {
                        // 3) Set the model unit defintion (International Feet)
                        modelInfo.SetStorageUnit(internationalFeetUnitDef.m_unitDef, 12000);
                        modelInfo.SetWorkingUnits(internationalFeetUnitDef.m_unitDef, internationalInchesUnitDef.m_unitDef);
                        modelInfo.LinearPrecision = PrecisionFormat.Decimal4Places;

                        // 4) Save the changes.
                        myModel.SetModelInfo(modelInfo);

                        // 5) Load the modelinfo again to update the solid extent
                        modelInfo = myModel.GetModelInfo();
                        // 16093.44 meters is 10 miles. It is multiplied by UorPerMeter from the
                        // info just reloaded, which reflects the storage unit saved above, so the
                        // extent is in the new UORs.
                        modelInfo.SolidExtent = (16093.44) * modelInfo.UorPerMeter;   // Total Width of Drawing - (Miles * 1609.344 Meters per Mile) * UORs/Meter

                        // 6) Save the changes.
                        myModel.SetModelInfo(modelInfo);
                        // Runs after the second SetModelInfo, so the unit changes and the extent
                        // are saved together.
                        myModel.SaveModelSettings();


                        // 7) Get the settings values after the change
                        ModelInfo Results_Model_Info = myModel.GetModelInfo();
                        string Results_Storage_Unit_Name = Results_Model_Info.GetStorageUnit().GetName(abbrevName: true, useDescription: true);
                        double Results_Storage_UOR_Per = Results_Model_Info.UorPerStorage;
                        string Results_Master_Unit = Results_Model_Info.GetMasterUnit().GetName(abbrevName: false, useDescription: true);
                        string Results_Sub_Unit = Results_Model_Info.GetSubUnit().GetName(abbrevName: false, useDescription: true);
                        double Results_Solid_Extent_Miles = Results_Model_Info.SolidExtent / 1609.344 / Results_Model_Info.UorPerMeter;
                        PrecisionFormat Results_Accuracy = Results_Model_Info.LinearPrecision;


                        Log_Line += "\n        Master Unit changed from " + Before_Master_Unit + " to " + Results_Master_Unit;
                        Log_Line += "\n        Sub Unit changed from " + Before_Sub_Unit + " to " + Results_Sub_Unit;
                        Log_Line += "\n        Accuracy changed from " + Before_Accuracy + " to " + Results_Accuracy;
                        Log_Line += "\n        Storage Unit changed from " + Before_Storage_UOR_Per + " per " + Before_Storage_Unit_Name + " to " + Results_Storage_UOR_Per + " per " + Results_Storage_Unit_Name;
                        Log_Line += "\n        Solids Area changed from " + Before_Solid_Extent_Miles + " to " + Results_Solid_Extent_Miles;
                        Log_Line += "\n        Saved Model Settings";
                    }
                }
                catch (Exception E)
                {
                    Log_Line += "\n        Unforeseen error accured; " + E.Message;
                }
                // This runs after both success and failure.
                Log_Line += "\n    Finished Processing Model: " + myModel.ModelName;
            }
            Log_Line += "\nFinished Processing File: " + myActiveDgnFile.GetFileName();
            
            // Update the Log File
            string filepath = @"X:\CADDServices\Support\CADD_Projects\InternationalFeet\ConversionLog.txt";
            try
            {
                // The true argument opens the file in append mode, so each run's report goes after
                // earlier ones instead of replacing them.
                using (TextWriter tw = new StreamWriter(filepath, true))
                {
                    tw.WriteLine(Log_Line);
                }
            }
            catch
            {

            }
        }


    }
}
