using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DALLETRA.Resources;
using Xunit;

namespace DALLETRA.Resources.Tests
{
    public class TextResourcesTests
    {
        /// <summary>
        /// The keys each caller hands to String.Format (or StringBuilder.AppendFormat), grouped by
        /// the number of arguments the caller passes. Gathered by a scan of the tree's callers.
        /// </summary>
        public static readonly object[][] FormattedKeys =
        {
            new object[] { 0,
                "ErrMsg_UnspecifiedFileError UndoableAction_ReshapeConnection" },
            new object[] { 1,
                "AboutText_ExpiresOn AboutText_LicensedTo Caption_Save Caption_SaveAs " +
                "ColHeader_AvailableToConnectTo ColHeader_ConnectedTo ErrMsg_AbortedDuringFunctionCall " +
                "ErrMsg_CannotDeleteDirectory ErrMsg_DirIsFileOrNetworkUnknown ErrMsg_DirectoryNotFound " +
                "ErrMsg_FailedToAcquireData ErrMsg_FailedToMapXToY ErrMsg_FailedToMapYToX " +
                "ErrMsg_FailedToOpenFile ErrMsg_FailedToSetMemberValue ErrMsg_FileExistsAtDestination " +
                "ErrMsg_FileInUse ErrMsg_FileNotFound ErrMsg_GetDirectoryListingFailed " +
                "ErrMsg_GetPropertyValueFailed ErrMsg_InvalidDirectory ErrMsg_InvalidFactorialInputValue " +
                "ErrMsg_InvalidFileName ErrMsg_InvalidIndex ErrMsg_InvalidOutputChannelIndex " +
                "ErrMsg_InvalidUri ErrMsg_InwardFacingSocketNotKnown ErrMsg_NoSchemeBinding " +
                "ErrMsg_ObjectFactoryCreateFailed ErrMsg_PathInvalid ErrMsg_PathTooLong " +
                "ErrMsg_ProviderFailedToFetchResource ErrMsg_RowDeleted ErrMsg_SetPropertyValueFailed " +
                "ErrMsg_TargetDirExistsOrOnOtherVolume ErrMsg_UnauthorisedAccess ErrMsg_UriNotSet " +
                "ErrMsg_ValueTypesNotAllowed LookupTestResult_MatchingRowFound " +
                "MessageBox_Test_MailLogFile MessageBox_Text_AlreadyActivated " +
                "MessageBox_Text_CannotOpenRecentProjectFile MessageBox_Text_DeleteLookupTableParameter " +
                "MessageBox_Text_DirectoryNotFound MessageBox_Text_FailedToCreateInstanceFromType " +
                "MessageBox_Text_ReplaceCompositeFilter MessageBox_Text_SaveChangesToPrompt " +
                "MessageBox_Text_UnknownActivationServerResponse ObjectFactory_ConstructorN " +
                "Runtime_ExitDataReceived Title_GetProjectPassword Title_ParametersPromptDialogue " +
                "Title_SetPasswordFor ToolTip_Save ToolTip_SaveAs UndoableAction_AdvanceConnections " +
                "UndoableAction_ChangePropertyValue UndoableAction_ConnectToSelected " +
                "UndoableAction_DeferConnections UndoableAction_DeleteSelectedItems " +
                "UndoableAction_Disconnect UndoableAction_DisconnectFromSelected " +
                "UndoableAction_ExcludeInwardFacingConnectors UndoableAction_RerouteConnectorConnections" },
            new object[] { 2,
                "ErrMsg_ConfigBindingProblem ErrMsg_EitherPathInvalid ErrMsg_EitherPathTooLong " +
                "ErrMsg_ProgramLaunchFailed ErrMsg_RemoteGroupSerializationFailed ErrMsg_SetInvalidUri " +
                "ErrMsg_TargetFileOrNoSourceFile ResourceProvider_CouldNotFindResource " +
                "UndoableAction_AddFeature UndoableAction_AddInwardFacingConnector " +
                "UndoableAction_CreateConnection UndoableAction_DeleteConnection " +
                "UndoableAction_RemoveFeature UndoableAction_RemoveInwardFacingConnector " +
                "UndoableAction_ReplaceFeature" },
            new object[] { 3,
                "ErrMsg_MathOperationFailed FailedTransmissionErrorText" }
        };

        [Fact]
        public void EveryKeyResolvesToTextThroughTheResourceManager()
        {
            var properties = typeof(TextResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToList();

            // A property counts as missing if its text is blank or differs from what the
            // ResourceManager returns for the property's own name under the invariant culture.
            var missing = properties
                .Where(p => String.IsNullOrWhiteSpace((string)p.GetValue(null, null))
                    || TextResources.ResourceManager.GetString(p.Name, CultureInfo.InvariantCulture) != (string)p.GetValue(null, null))
                .Select(p => p.Name).ToList();

            // Without a lower bound, a reflection query that found almost nothing would let the
            // empty check below pass on nothing; the count is the failure message.
            Assert.True(properties.Count > 1800, properties.Count.ToString());
            Assert.Empty(missing);
        }

        [Theory]
        [MemberData(nameof(FormattedKeys))]
        public void FormattedTextsTakeExactlyTheArgumentsTheirCallersPass(int argumentCount, string keys)
        {
            // Each placeholder text is distinct, such as "<arg0>", so every argument can be looked
            // for on its own in the formatted result.
            var args = Enumerable.Range(0, argumentCount).Select(i => (object)("<arg" + i + ">")).ToArray();
            // The key lists are split on single spaces, so exactly one space must sit between keys
            // and none at either end, or an empty key reaches GetProperty.
            foreach (string key in keys.Split(' '))
            {
                // GetProperty returns null for a key with no matching property, so a misspelt key
                // fails here with a NullReferenceException.
                string text = (string)typeof(TextResources).GetProperty(key).GetValue(null, null);
                // String.Format throws a FormatException when a placeholder index is at or beyond
                // argumentCount, so a text that wants more arguments than its callers pass fails
                // here.
                string formatted = String.Format(text, args);

                // Every argument must show up, so a text that drops one fails; any "{" left in the
                // result, such as one from an escaped "{{", fails too.
                Assert.All(args, a => Assert.Contains((string)a, formatted));
                Assert.DoesNotContain("{", formatted);
            }
        }
    }
}
