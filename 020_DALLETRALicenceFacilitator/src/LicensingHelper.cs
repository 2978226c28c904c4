/*
 * Validates, activates and re-checks licence keys through the SoftActivate library, and every call
 * goes through one shared key template. The static constructor reads the activation server address
 * and fixes the field names and sizes. GetLicenceKeyTemplate then builds the template on first use
 * and caches it. IsLicenceKeyValid checks a key offline against a user name and an optional client
 * id. Activate acquires the licence from the server, writes the hardware and activation keys onto
 * the record and calls its Update, and Update derives status and expiry from those stored keys.
 * DetectClockManipulation scans temp files once and caches the answer.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using DALLETRA.Extensions;
using SoftActivate.Licensing;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Resources;

namespace DALLETRA.LicenceFacilitator
{
	internal static class LicensingHelper
	{
		internal static readonly string ActivationServerUrl;
		internal static readonly string DefaultTrialLicenceKey;
		internal static readonly string ProductIdFieldName;
		internal static readonly string IsTrialLicenceFieldName;
		internal static readonly string EnabledFeaturesFieldName;
		internal static readonly string UserNameFieldName;
		internal static readonly string ClientIdFieldName;
		internal static readonly int ProductId;
		internal static readonly int LicenceUserNameByteCount;
		internal static readonly int LicenceUserNameBitCount;
		internal static readonly int LicenceClientIdByteCount;
		internal static readonly int LicenceClientIdBitCount;
		/// <summary>
		/// Null until GetLicenceKeyTemplate first runs, then reused by every later call.
		/// </summary>
		private static KeyTemplate kt;
		/// <summary>
		/// Null until DetectClockManipulation first runs, then holds its answer for the rest of the
		/// process.
		/// </summary>
		private static bool? clockManipulated;

		static LicensingHelper()
		{
			ActivationServerUrl = GetActivationServerUrl();
			DefaultTrialLicenceKey = GlobalSuppressions.LicensingHelper_DefaultTrialLicenceKey;
			ProductIdFieldName = GlobalSuppressions.LicensingHelper_ProductIdFieldName;
			IsTrialLicenceFieldName = GlobalSuppressions.LicensingHelper_IsTrialLicenceFieldName;
			EnabledFeaturesFieldName = GlobalSuppressions.LicensingHelper_EnabledFeaturesFieldName;
			UserNameFieldName = GlobalSuppressions.LicensingHelper_UserNameFieldName;
			ClientIdFieldName = GlobalSuppressions.LicensingHelper_ClientIdFieldName;
			ProductId = 1;

			LicenceUserNameByteCount = 100;
			// Validation widths are in bits. 100 bytes gives 800 bits for the user name, and 32
			// bytes gives 256 bits for the client id, which formatted as "N" is exactly 32 hex
			// digits.
			LicenceUserNameBitCount = LicenceUserNameByteCount*8;
			LicenceClientIdByteCount = 32;
			LicenceClientIdBitCount = LicenceClientIdByteCount*8;
		}

		/// <summary>
		/// A missing setting, or any exception while reading configuration, falls back to the
		/// built-in development address.
		/// </summary>
		private static string GetActivationServerUrl()
		{
			string url = null;
			try
			{
				url = ConfigurationManager.AppSettings[GlobalSuppressions.LicensingHelper_ActivationServerUrlKeyName];
			}
			catch
			{
			}
			return url ?? GlobalSuppressions.LicensingHelper_DevActivationServerUrl;
		}

		public static KeyTemplate GetLicenceKeyTemplate()
		{
			if (kt == null)
			{
				KeyTemplate keyTemplate = new KeyTemplate();

				keyTemplate.CharactersPerGroup = 5;
				keyTemplate.NumberOfGroups = 5;
				keyTemplate.Encoding = LicenseKeyEncoding.Encoding25Chars;
				keyTemplate.GroupSeparator = GlobalSuppressions.KeyTemplate_GroupSeparator;
				keyTemplate.DataSize = 17;
				keyTemplate.SignatureSize = 108;
				keyTemplate.SetPublicKey(GlobalSuppressions.KeyTemplate_PublicKey);

				// Data fields are packed by bit offset: product id in bits 0 to 7, the trial flag
				// in bit 8 and enabled features in bits 9 to 16. That gives 8 + 1 + 8 = 17 bits,
				// the DataSize above.
				keyTemplate.AddDataField(ProductIdFieldName, LicenseKeyFieldType.Integer, 8, 0);
				keyTemplate.AddDataField(IsTrialLicenceFieldName, LicenseKeyFieldType.Integer, 1, 8);
				keyTemplate.AddDataField(EnabledFeaturesFieldName, LicenseKeyFieldType.Integer, 8, 9);
				// Validation fields sit back to back, user name at bit 0 and client id at bit 800,
				// in the same order that GetValidationData uses for its bytes.
				keyTemplate.AddValidationField(
					UserNameFieldName, LicenseKeyFieldType.String, LicenceUserNameBitCount, 0);
				keyTemplate.AddValidationField(
					ClientIdFieldName, LicenseKeyFieldType.String, LicenceClientIdBitCount, LicenceUserNameBitCount);
				kt = keyTemplate;
			}
			return kt;
		}

		/// <summary>
		/// Reads only the trial bit. The key's signature is not checked here, and exceptions from
		/// the validator propagate to the caller.
		/// </summary>
		public static bool IsTrialLicence(string licenceKey)
		{
			KeyTemplate keyTemplate = GetLicenceKeyTemplate();
			KeyValidator kv = new KeyValidator(keyTemplate, licenceKey);
			int value = kv.QueryIntKeyData(IsTrialLicenceFieldName);
			return value == 1;
		}

		/// <summary>
		/// Collapses each run of whitespace to one space and trims, so "  A \t B  " becomes "A B".
		/// Null becomes an empty string.
		/// </summary>
		public static string GetValidationUserName(string userName)
		{
			string s = Regex.Replace(userName ?? String.Empty, @"\s+", " ");

			return s.Trim();
		}

		/// <summary>
		/// Any exception yields false. isTrial and options are filled before the product id check,
		/// so they can hold values even when the result is false.
		/// </summary>
		internal static bool IsLicenceKeyValid(string licenceKey, string userName, Guid? clientId, out bool isTrial, out LicenceOption options)
		{
			KeyTemplate keyTemplate = GetLicenceKeyTemplate();
			isTrial = false;
			options = LicenceOption.None;

			bool valid;
			try
			{
				// Check licence key for correctness.

				KeyValidator kv = new KeyValidator(keyTemplate, licenceKey);

				kv.SetValidationData(UserNameFieldName, userName);
				// Set only when a client id is given. The "N" format produces 32 hex digits with
				// no hyphens, matching the 256-bit field.
				if (clientId != null)
				{
					kv.SetValidationData(ClientIdFieldName, clientId.Value.ToString("N"));
				}

				valid = kv.IsKeyValid();

				if (valid)
				{
					int pId = kv.QueryIntKeyData(ProductIdFieldName);
					// Get the field values from the licence key string in order to determine the type and options the user has.
					isTrial = kv.QueryIntKeyData(IsTrialLicenceFieldName) == 1;
					int enabledFeatures = kv.QueryIntKeyData(EnabledFeaturesFieldName);
					options = GetOptions(enabledFeatures);

					// Product id 1 is required last, after the signature has already passed.
					valid = pId==ProductId;
				}
			}
			catch
			{
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Values 0 to 14 are cast straight through, and anything else becomes None rather than
		/// being masked. So 6 gives ServerUsage|BatchClientUsage, and 18 gives None.
		/// </summary>
		private static LicenceOption GetOptions(int enabledFeatures)
		{
			LicenceOption options = enabledFeatures >= 0 && enabledFeatures <= (int) LicenceOption.AllUserOptions ?
				(LicenceOption) enabledFeatures : LicenceOption.None;
			return options;
		}

		/// <summary>
		/// Builds an offline client from the stored hardware and activation keys. The checks are
		/// ordered: invalidate forces Invalid, then a valid licence means Activated, then a missing
		/// activation key means PendingActivation.
		/// </summary>
		internal static void Update(LicenceData licenceData, bool invalidate)
		{
			KeyTemplate keyTemplate = GetLicenceKeyTemplate();

			byte[] vd = GetValidationData(licenceData);

			LicensingClient lc = new LicensingClient(keyTemplate, licenceData.LicenceKey, vd,
				licenceData.HardwareId, licenceData.ActivationKey);



			if (invalidate)
				{
					licenceData.Status = LicenceStatus.Invalid;
					licenceData.ExpiryDate = null;
				}
			else if (lc.IsLicenseValid())
			{
				licenceData.Status = LicenceStatus.Activated;
				licenceData.ExpiryDate = lc.LicenseExpirationDate;
			}
			else
			{
				// A key that has never been activated has no activation key, so it is pending
				// rather than invalid.
				if (licenceData.ActivationKey == null)
				{
					licenceData.Status = LicenceStatus.PendingActivation;
					licenceData.ExpiryDate = null;
				}
				else
				{
					// Any other client status leaves Status and ExpiryDate unchanged.
					switch (lc.LicenseStatus)
					{
						case LICENSE_STATUS.EXPIRED_LICENSE:
							licenceData.Status = LicenceStatus.Expired;
							licenceData.ExpiryDate = lc.LicenseExpirationDate;
							break;

						case LICENSE_STATUS.ACQUIRING_FAILED:
						case LICENSE_STATUS.INVALID_LICENSE:
							licenceData.Status = LicenceStatus.Invalid;
							licenceData.ExpiryDate = null;
							break;
					}
				}
			}
		}

		/// <summary>
		/// An activated record skips the server. Connect failures and protocol errors map to their
		/// result codes with no message or log entry. Every other failure keeps Unknown, records
		/// the message and is logged.
		/// </summary>
		internal static ActivationOutcome Activate(ILicenceData licenceData)
		{
			ActivationResult result = ActivationResult.Unknown;
			string outcome = null;
			if (licenceData.Status == LicenceStatus.Activated)
			{
				result = ActivationResult.AlreadyActivated;
			}
			else
			{
				LicensingClient lc = GetLicensingClient(licenceData);
				try
				{
					lc.AcquireLicense();

					// Update hardware id for the licence.
					licenceData.HardwareId = lc.HardwareId;
					// Update activation id for the licence.
					licenceData.ActivationKey = lc.ActivationKey;

					// Update must follow the key assignments, because it rebuilds the client from
					// them to set status and expiry.
					licenceData.Update();
					result = ActivationResult.Ok;
				}
				catch (WebException e)
				{
					switch (e.Status)
					{
						case WebExceptionStatus.ConnectFailure:
							result = ActivationResult.NoServerResponse;
							break;
						case WebExceptionStatus.ProtocolError:
							result = ActivationResult.ActivationRejected;
							break;
						default:
							outcome = e.Message;
							HttpWebResponse webResponse = e.Response as HttpWebResponse;
							if (webResponse != null)
							{
								// Appends the HTTP status code and description in parentheses when
								// the exception carries an HTTP response.
								outcome += String.Format(" ({0} - '{1}')",
								                         webResponse.StatusCode,
								                         webResponse.StatusDescription);
							}
							LogException(e, licenceData);
							break;
					}
				}
				catch (Exception e)
				{
					outcome = e.Message;
					LogException(e, licenceData);
				}
			}
			return new ActivationOutcome(result, outcome);
		}

		private static void LogException(Exception e, ILicenceData licenceData)
		{
			// Writes a newline, the composite exception message and then the record's string form,
			// at error level under the class name.
			string message = String.Format("{0}{1}{2}",
				                               Environment.NewLine, 
				                               e.GetCompositeExceptionMessage(),
				                               licenceData);
			LabHelper.Write(message, typeof (LicensingHelper).Name, 1, 1, TraceEventType.Error);
		}

		private static LicensingClient GetLicensingClient(ILicenceData licenceData)
		{
			KeyTemplate keyTemplate = GetLicenceKeyTemplate();

			byte[] vd = GetValidationData(licenceData);

			// Unlike the offline client in Update, this one carries the server address and product
			// id so that AcquireLicense can reach the server.
			LicensingClient licensingClient = new LicensingClient(
				ActivationServerUrl, keyTemplate, licenceData.LicenceKey, vd, ProductId);

			return licensingClient;
		}

		/// <summary>
		/// User name bytes come first and client id bytes follow, matching the template's
		/// validation offsets. The client id is encoded from its 32 hex digits with a length of 32
		/// bytes.
		/// </summary>
		private static byte[] GetValidationData(ILicenceData licenceData)
		{
			List<byte> vbs = new List<byte>();
			vbs.AddRange(licenceData.ByteEncodedUserValidationName);
			if (licenceData.ClientId != null)
			{
				byte[] cids = LicenceData.GetByteEncodedString(licenceData.ClientId.Value.ToString("N"),
				                                               LicenceClientIdByteCount);
				vbs.AddRange(cids);
			}
			byte[] vd = vbs.ToArray();
			return vd;
		}

		internal static bool DetectClockManipulation()
		{
			// Computed once. Later calls return the cached result even if the clock changes
			// meanwhile.
			if (clockManipulated == null)
			{
				clockManipulated = Detect(DateTime.Now);
			}
			return clockManipulated.Value;
		}

		/// <summary>
		/// True if any TmpT*.tmp file directly in the temp folder was created after 23:59:59 on the
		/// given date. For example, when called during one day, a file stamped 00:30 the next day
		/// counts, but one from earlier today does not.
		/// </summary>
		private static bool Detect(DateTime date)
		{
			string[] fileNames = Directory.GetFiles(Path.GetTempPath(), "TmpT*.tmp", SearchOption.TopDirectoryOnly);
			// Comparing against the end of the day rather than the exact time means files created
			// later today are never flagged.
			DateTime lastDate = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
			return fileNames.Any(fileName =>
			{
				FileInfo fi = new FileInfo(fileName);
				return fi.CreationTime > lastDate;
			});
		}
	}
}
