namespace DALLETRA.Resources {
    public partial class TextResources {
        
        public static string UnitName_Ampere {
            get {
                return ResourceManager.GetString("UnitName_Ampere", resourceCulture);
            }
        }
        
        public static string UnitName_Centimetre {
            get {
                return ResourceManager.GetString("UnitName_Centimetre", resourceCulture);
            }
        }
        
        public static string UnitName_Coulomb {
            get {
                return ResourceManager.GetString("UnitName_Coulomb", resourceCulture);
            }
        }
        
        public static string UnitName_CubicMetre {
            get {
                return ResourceManager.GetString("UnitName_CubicMetre", resourceCulture);
            }
        }
        
        public static string UnitName_Day {
            get {
                return ResourceManager.GetString("UnitName_Day", resourceCulture);
            }
        }
        
        public static string UnitName_DegreeCelsius {
            get {
                return ResourceManager.GetString("UnitName_DegreeCelsius", resourceCulture);
            }
        }
        
        public static string UnitName_DegreeFahrenheit {
            get {
                return ResourceManager.GetString("UnitName_DegreeFahrenheit", resourceCulture);
            }
        }
        
        public static string UnitName_Farad {
            get {
                return ResourceManager.GetString("UnitName_Farad", resourceCulture);
            }
        }
        
        public static string UnitName_Foot {
            get {
                return ResourceManager.GetString("UnitName_Foot", resourceCulture);
            }
        }
        
        public static string UnitName_Gigahertz {
            get {
                return ResourceManager.GetString("UnitName_Gigahertz", resourceCulture);
            }
        }
        
        public static string UnitName_Gramme {
            get {
                return ResourceManager.GetString("UnitName_Gramme", resourceCulture);
            }
        }
        
        public static string UnitName_Hectare {
            get {
                return ResourceManager.GetString("UnitName_Hectare", resourceCulture);
            }
        }
        
        public static string UnitName_Henry {
            get {
                return ResourceManager.GetString("UnitName_Henry", resourceCulture);
            }
        }
        
        public static string UnitName_Hertz {
            get {
                return ResourceManager.GetString("UnitName_Hertz", resourceCulture);
            }
        }
        
        public static string UnitName_Hour {
            get {
                return ResourceManager.GetString("UnitName_Hour", resourceCulture);
            }
        }
        
        public static string UnitName_Inch {
            get {
                return ResourceManager.GetString("UnitName_Inch", resourceCulture);
            }
        }
        
        public static string UnitName_Joule {
            get {
                return ResourceManager.GetString("UnitName_Joule", resourceCulture);
            }
        }
        
        public static string UnitName_Kelvin {
            get {
                return ResourceManager.GetString("UnitName_Kelvin", resourceCulture);
            }
        }
        
        public static string UnitName_Kilogramme {
            get {
                return ResourceManager.GetString("UnitName_Kilogramme", resourceCulture);
            }
        }
        
        public static string UnitName_KilogrammePerCubicMetre {
            get {
                return ResourceManager.GetString("UnitName_KilogrammePerCubicMetre", resourceCulture);
            }
        }
        
        public static string UnitName_Kilohertz {
            get {
                return ResourceManager.GetString("UnitName_Kilohertz", resourceCulture);
            }
        }
        
        public static string UnitName_Kilohm {
            get {
                return ResourceManager.GetString("UnitName_Kilohm", resourceCulture);
            }
        }
        
        public static string UnitName_Kilojoule {
            get {
                return ResourceManager.GetString("UnitName_Kilojoule", resourceCulture);
            }
        }
        
        public static string UnitName_Kilometre {
            get {
                return ResourceManager.GetString("UnitName_Kilometre", resourceCulture);
            }
        }
        
        public static string UnitName_KilometrePerHour {
            get {
                return ResourceManager.GetString("UnitName_KilometrePerHour", resourceCulture);
            }
        }
        
        public static string UnitName_Kilovolt {
            get {
                return ResourceManager.GetString("UnitName_Kilovolt", resourceCulture);
            }
        }
        
        public static string UnitName_Kilowatt {
            get {
                return ResourceManager.GetString("UnitName_Kilowatt", resourceCulture);
            }
        }
        
        public static string UnitName_KilowattHour {
            get {
                return ResourceManager.GetString("UnitName_KilowattHour", resourceCulture);
            }
        }
        
        public static string UnitName_Litre {
            get {
                return ResourceManager.GetString("UnitName_Litre", resourceCulture);
            }
        }
        
        public static string UnitName_Megahertz {
            get {
                return ResourceManager.GetString("UnitName_Megahertz", resourceCulture);
            }
        }
        
        public static string UnitName_Megajoule {
            get {
                return ResourceManager.GetString("UnitName_Megajoule", resourceCulture);
            }
        }
        
        public static string UnitName_Megawatt {
            get {
                return ResourceManager.GetString("UnitName_Megawatt", resourceCulture);
            }
        }
        
        public static string UnitName_Megohm {
            get {
                return ResourceManager.GetString("UnitName_Megohm", resourceCulture);
            }
        }
        
        public static string UnitName_Metre {
            get {
                return ResourceManager.GetString("UnitName_Metre", resourceCulture);
            }
        }
        
        public static string UnitName_MetrePerSecond {
            get {
                return ResourceManager.GetString("UnitName_MetrePerSecond", resourceCulture);
            }
        }
        
        public static string UnitName_MetrePerSecondPerSecond {
            get {
                return ResourceManager.GetString("UnitName_MetrePerSecondPerSecond", resourceCulture);
            }
        }
        
        public static string UnitName_Microampere {
            get {
                return ResourceManager.GetString("UnitName_Microampere", resourceCulture);
            }
        }
        
        public static string UnitName_Microfarad {
            get {
                return ResourceManager.GetString("UnitName_Microfarad", resourceCulture);
            }
        }
        
        public static string UnitName_Micrometre {
            get {
                return ResourceManager.GetString("UnitName_Micrometre", resourceCulture);
            }
        }
        
        public static string UnitName_Microsecond {
            get {
                return ResourceManager.GetString("UnitName_Microsecond", resourceCulture);
            }
        }
        
        public static string UnitName_Mile {
            get {
                return ResourceManager.GetString("UnitName_Mile", resourceCulture);
            }
        }
        
        public static string UnitName_MilePerHour {
            get {
                return ResourceManager.GetString("UnitName_MilePerHour", resourceCulture);
            }
        }
        
        public static string UnitName_Milliampere {
            get {
                return ResourceManager.GetString("UnitName_Milliampere", resourceCulture);
            }
        }
        
        public static string UnitName_Millifarad {
            get {
                return ResourceManager.GetString("UnitName_Millifarad", resourceCulture);
            }
        }
        
        public static string UnitName_Milligramme {
            get {
                return ResourceManager.GetString("UnitName_Milligramme", resourceCulture);
            }
        }
        
        public static string UnitName_Millihenry {
            get {
                return ResourceManager.GetString("UnitName_Millihenry", resourceCulture);
            }
        }
        
        public static string UnitName_Millilitre {
            get {
                return ResourceManager.GetString("UnitName_Millilitre", resourceCulture);
            }
        }
        
        public static string UnitName_Millimetre {
            get {
                return ResourceManager.GetString("UnitName_Millimetre", resourceCulture);
            }
        }
        
        public static string UnitName_Millisecond {
            get {
                return ResourceManager.GetString("UnitName_Millisecond", resourceCulture);
            }
        }
        
        public static string UnitName_Millivolt {
            get {
                return ResourceManager.GetString("UnitName_Millivolt", resourceCulture);
            }
        }
        
        public static string UnitName_Milliwatt {
            get {
                return ResourceManager.GetString("UnitName_Milliwatt", resourceCulture);
            }
        }
        
        public static string UnitName_Minute {
            get {
                return ResourceManager.GetString("UnitName_Minute", resourceCulture);
            }
        }
        
        public static string UnitName_Nanofarad {
            get {
                return ResourceManager.GetString("UnitName_Nanofarad", resourceCulture);
            }
        }
        
        public static string UnitName_Nanometre {
            get {
                return ResourceManager.GetString("UnitName_Nanometre", resourceCulture);
            }
        }
        
        public static string UnitName_Nanosecond {
            get {
                return ResourceManager.GetString("UnitName_Nanosecond", resourceCulture);
            }
        }
        
        public static string UnitName_Newton {
            get {
                return ResourceManager.GetString("UnitName_Newton", resourceCulture);
            }
        }
        
        public static string UnitName_Ohm {
            get {
                return ResourceManager.GetString("UnitName_Ohm", resourceCulture);
            }
        }
        
        public static string UnitName_Ounce {
            get {
                return ResourceManager.GetString("UnitName_Ounce", resourceCulture);
            }
        }
        
        public static string UnitName_Pascal {
            get {
                return ResourceManager.GetString("UnitName_Pascal", resourceCulture);
            }
        }
        
        public static string UnitName_Picofarad {
            get {
                return ResourceManager.GetString("UnitName_Picofarad", resourceCulture);
            }
        }
        
        public static string UnitName_Pound {
            get {
                return ResourceManager.GetString("UnitName_Pound", resourceCulture);
            }
        }
        
        public static string UnitName_PoundPerSquareInch {
            get {
                return ResourceManager.GetString("UnitName_PoundPerSquareInch", resourceCulture);
            }
        }
        
        public static string UnitName_Second {
            get {
                return ResourceManager.GetString("UnitName_Second", resourceCulture);
            }
        }
        
        public static string UnitName_SquareCentimetre {
            get {
                return ResourceManager.GetString("UnitName_SquareCentimetre", resourceCulture);
            }
        }
        
        public static string UnitName_SquareKilometre {
            get {
                return ResourceManager.GetString("UnitName_SquareKilometre", resourceCulture);
            }
        }
        
        public static string UnitName_SquareMetre {
            get {
                return ResourceManager.GetString("UnitName_SquareMetre", resourceCulture);
            }
        }
        
        public static string UnitName_SquareMile {
            get {
                return ResourceManager.GetString("UnitName_SquareMile", resourceCulture);
            }
        }
        
        public static string UnitName_SquareMillimetre {
            get {
                return ResourceManager.GetString("UnitName_SquareMillimetre", resourceCulture);
            }
        }
        
        public static string UnitName_Terahertz {
            get {
                return ResourceManager.GetString("UnitName_Terahertz", resourceCulture);
            }
        }
        
        public static string UnitName_Tick {
            get {
                return ResourceManager.GetString("UnitName_Tick", resourceCulture);
            }
        }
        
        public static string UnitName_Tonne {
            get {
                return ResourceManager.GetString("UnitName_Tonne", resourceCulture);
            }
        }
        
        public static string UnitName_Volt {
            get {
                return ResourceManager.GetString("UnitName_Volt", resourceCulture);
            }
        }
        
        public static string UnitName_Watt {
            get {
                return ResourceManager.GetString("UnitName_Watt", resourceCulture);
            }
        }
        
        public static string UnitName_Week {
            get {
                return ResourceManager.GetString("UnitName_Week", resourceCulture);
            }
        }
        
        public static string UnitName_Yard {
            get {
                return ResourceManager.GetString("UnitName_Yard", resourceCulture);
            }
        }
        
        public static string UserSetting_AllowNonGuaranteedTransmissionConnections {
            get {
                return ResourceManager.GetString("UserSetting_AllowNonGuaranteedTransmissionConnections", resourceCulture);
            }
        }
        
        public static string UserSetting_AutomaticallyRerouteOccludedConnections {
            get {
                return ResourceManager.GetString("UserSetting_AutomaticallyRerouteOccludedConnections", resourceCulture);
            }
        }
        
        public static string UserSetting_Category_General {
            get {
                return ResourceManager.GetString("UserSetting_Category_General", resourceCulture);
            }
        }
        
        public static string UserSetting_Category_Grid {
            get {
                return ResourceManager.GetString("UserSetting_Category_Grid", resourceCulture);
            }
        }
        
        public static string UserSetting_Category_View {
            get {
                return ResourceManager.GetString("UserSetting_Category_View", resourceCulture);
            }
        }
        
        public static string UserSetting_CellSubdivisionCount {
            get {
                return ResourceManager.GetString("UserSetting_CellSubdivisionCount", resourceCulture);
            }
        }
        
        public static string UserSetting_CreateMultithreadedSocketsByDefault {
            get {
                return ResourceManager.GetString("UserSetting_CreateMultithreadedSocketsByDefault", resourceCulture);
            }
        }
        
        public static string UserSetting_DefaultWorkingDirectory {
            get {
                return ResourceManager.GetString("UserSetting_DefaultWorkingDirectory", resourceCulture);
            }
        }
        
        public static string UserSetting_FeatureGroupContentVisualRank {
            get {
                return ResourceManager.GetString("UserSetting_FeatureGroupContentVisualRank", resourceCulture);
            }
        }
        
        public static string UserSetting_GlidePanAndZoomOperations {
            get {
                return ResourceManager.GetString("UserSetting_GlidePanAndZoomOperations", resourceCulture);
            }
        }
        
        public static string UserSetting_GridLineColour {
            get {
                return ResourceManager.GetString("UserSetting_GridLineColour", resourceCulture);
            }
        }
        
        public static string UserSetting_GridLineWeight {
            get {
                return ResourceManager.GetString("UserSetting_GridLineWeight", resourceCulture);
            }
        }
        
        public static string UserSetting_MaximumGridCellSize {
            get {
                return ResourceManager.GetString("UserSetting_MaximumGridCellSize", resourceCulture);
            }
        }
        
        public static string UserSetting_NumberOfRecentlyAccessedProjects {
            get {
                return ResourceManager.GetString("UserSetting_NumberOfRecentlyAccessedProjects", resourceCulture);
            }
        }
        
        public static string UserSetting_NumberOfUndoableActions {
            get {
                return ResourceManager.GetString("UserSetting_NumberOfUndoableActions", resourceCulture);
            }
        }
        
        public static string UserSetting_ShowGrid {
            get {
                return ResourceManager.GetString("UserSetting_ShowGrid", resourceCulture);
            }
        }
        
        public static string UserSetting_ShowScrollBars {
            get {
                return ResourceManager.GetString("UserSetting_ShowScrollBars", resourceCulture);
            }
        }
        
        public static string UserSetting_SnapResolution {
            get {
                return ResourceManager.GetString("UserSetting_SnapResolution", resourceCulture);
            }
        }
        
        public static string UserSetting_SnapToGrid {
            get {
                return ResourceManager.GetString("UserSetting_SnapToGrid", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string Values {
            get {
                return ResourceManager.GetString("Values", resourceCulture);
            }
        }
        
        public static string Various {
            get {
                return ResourceManager.GetString("Various", resourceCulture);
            }
        }
        
        public static string VisualRenderer_Default_Name {
            get {
                return ResourceManager.GetString("VisualRenderer_Default_Name", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
