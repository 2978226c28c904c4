/*
 * Holds string constants for cursor names, toolbar keys and user setting keys. The value of every
 * constant here equals its own identifier, for example ShowGrid = "ShowGrid". The classes expose
 * no behaviour of their own, and callers refer to these names instead of repeating literal
 * strings.
 */
namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Internal, so only this assembly can use these cursor names.
    /// </summary>
    internal static class CursorNames
    {
        public const string Arrow = "Arrow";
        public const string AltCross = "AltCross";

        /// <summary>
        /// Three target cursors share one naming pattern and differ only by colour prefix.
        /// </summary>
        public const string GreenTarget = "GreenTarget";
        public const string AmberTarget = "AmberTarget";
        public const string RedTarget = "RedTarget";

        public const string No = "No";

        public const string SizeWE = "SizeWE";
        public const string SizeNS = "SizeNS";

        public const string AltHand = "AltHand";
        public const string ClenchedHand = "ClenchedHand";

        public const string ZoomIn = "ZoomIn";
        public const string ZoomOut = "ZoomOut";

        public const string Dropper = "Dropper";
    }
    
    /// <summary>
    /// Public, unlike the other two classes, so other assemblies can share these keys. Because they
    /// are const, their values are compiled into callers, so a changed value reaches another
    /// assembly only after that assembly is rebuilt.
    /// </summary>
    public static class ToolbarKeys
    {
        public const string StandardToolbar = "StandardToolbar";
        public const string ToolsToolbar = "ToolsToolbar";
        public const string RuntimeToolbar = "RuntimeToolbar";
        public const string FilterBuilderToolbar = "FilterBuilderToolbar";
        public const string LookupTableToolbar = "LookupTableToolbar";
        public const string NodeHierarchyToolbar = "NodeHierarchyToolbar";
        public const string EditToolbar = "EditToolbar";
    }

    // DO NOT CHANGE THESE STRINGS; THEY ARE USED TO PUBLISH/SUBSCRIBE TO AND FROM THE SETTING STORE!!!
    internal static class UserSettingKeys
    {
        /// <summary>
        /// The settings store reads and writes values under the literal text of each key, so two
        /// keys with equal text would share one stored value.
        /// </summary>
        public const string AllowNonGuaranteedTransmissionConnections = "AllowNonGuaranteedTransmissionConnections";
        public const string NumberOfUndoableActions = "NumberOfUndoableActions";
        public const string FeatureGroupContentVisualRank = "FeatureGroupContentVisualRank";
        public const string DefaultWorkingDirectory = "DefaultWorkingDirectory";
        public const string NumberOfRecentlyAccessedProjects = "NumberOfRecentlyAccessedProjects";
        public const string AutomaticallyRerouteOccludedConnections = "AutomaticallyRerouteOccludedConnections";
        public const string ShowGrid = "ShowGrid";
        public const string SnapToGrid = "SnapToGrid";
        public const string MaximumGridCellSize = "MaximumGridCellSize";
        public const string CellSubdivisionCount = "CellSubdivisionCount";
        /// <summary>
        /// SnapResolutionIndex and SnapResolution are separate keys and are stored independently.
        /// </summary>
        public const string SnapResolutionIndex = "SnapResolutionIndex";
        public const string SnapResolution = "SnapResolution";
        public const string GridLineWeight = "GridLineWeight";
        public const string GridLineColour = "GridLineColour";
        public const string ShowScrollBars = "ShowScrollBars";
        public const string CreateMultithreadedSocketsByDefault = "CreateMultithreadedSocketsByDefault";
        public const string GlidePanAndZoomOperations = "GlidePanAndZoomOperations";
    }
}
