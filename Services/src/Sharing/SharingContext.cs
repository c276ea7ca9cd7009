/*
 * Collects public RSA keys for a list of recipient addresses, first from local key storage and
 * then from the server for addresses still lacking one. Process fills CanEncryptFor, PublicRSAKeys
 * and ProblemList, and the problem views filter ProblemList by kind. For example, with a, b and c
 * given and only a stored locally, just b and c are posted to the server.
 */
using System;
using System.Collections.Generic;
using Shared.DataTypes;
using System.Threading.Tasks;
using System.Linq;
using Shared.Enums;
using Services.Sharing;
using Enums;

namespace Services.Sharing
{
	public class SharingContext
	{
		public List<string> EmailAddresses { get; set; }
		public List<string> CanEncryptFor { get; private set; }
		/// <summary>
		/// Recomputed on each read as EmailAddresses minus CanEncryptFor, so it shrinks as Process
		/// adds addresses; Except also drops duplicates.
		/// </summary>
		public List<string> CanNotEncryptFor
		{
			get { return EmailAddresses.Except(CanEncryptFor).ToList(); }
		}
		public DownloadKeysMode ShareMode { get; set; }
		public List<Tuple<string, ShareProblemEnum>> ProblemList { get; private set; }
		public List<Tuple<string, ShareProblemEnum>> UpgradeProblems
		{
			get { return ProblemList.Where(problem => problem.Item2 == ShareProblemEnum.NotUserOnHigherPlan).ToList(); }
		}
		public List<Tuple<string, ShareProblemEnum>> InvalidEmailProblems
		{
			get { return ProblemList.Where(problem => problem.Item2 == ShareProblemEnum.InvalidEmail).ToList(); }
		}
		public List<Tuple<string, ShareProblemEnum>> SharingProblems
		{
			get { return ProblemList.Where(problem => problem.Item2 == ShareProblemEnum.NotRegistered
																											|| problem.Item2 == ShareProblemEnum.NoKeys).ToList(); }
		}
		/// <summary>
		/// Each entry pairs a user id with one public key, so a user can have both a company and a
		/// personal entry.
		/// </summary>
		public List<Tuple<string, string>> PublicRSAKeys { get; set; }

		public SharingContext(DownloadKeysMode shareMode, List<string> emailAddresses)
		{
			ShareMode = shareMode;
			EmailAddresses = new List<string>(emailAddresses);
			CanEncryptFor = new List<string>();
			ProblemList = new List<Tuple<string, ShareProblemEnum>>();
			PublicRSAKeys = new List<Tuple<string, string>>();
		}

		public async Task Process()
		{
			using (var keyStorageContext = new LocalPublicKeysStorageContext())
			{
				// Only stored entries with at least one non-empty key count, so an address whose
				// stored keys are empty still goes to the server.
				var keysFromStorage = keyStorageContext.LocalPublicRSAKeys.Where(x => CanNotEncryptFor.Contains(x.EmailAddress) && (!string.IsNullOrEmpty(x.CompanyRSAKey) || !string.IsNullOrEmpty(x.PersonalRSAKey))).ToList();

				CanEncryptFor.AddRange(keysFromStorage.Select(x => x.EmailAddress));

				foreach (var storageKey in keysFromStorage)
				{
					if (!string.IsNullOrEmpty(storageKey.CompanyRSAKey))
						PublicRSAKeys.Add(new Tuple<string, string>(storageKey.UserGUID, storageKey.CompanyRSAKey));

					if (!string.IsNullOrEmpty(storageKey.PersonalRSAKey))
						PublicRSAKeys.Add(new Tuple<string, string>(storageKey.UserGUID, storageKey.PersonalRSAKey));
				}


				if (CanNotEncryptFor.Any())
				{
					// If the call is not successful, nothing is added and the remaining addresses
					// stay in CanNotEncryptFor.
					var downloadKeysResponse = await API.Endpoints.DownloadKeysEndpoint.PostAsync(CanNotEncryptFor, ShareMode);

					if (downloadKeysResponse.Success)
					{
						IEnumerable<KeyInstance> keysWithoutProblems = downloadKeysResponse.Keys.Where(x => x.Action.Equals(ShareProblemEnum.NoProblem));
						ProblemList.AddRange(downloadKeysResponse.Keys.Where(x => !x.Action.Equals(ShareProblemEnum.NoProblem)).Select(x => new Tuple<string, ShareProblemEnum>(x.Email, x.Action)));

						//Add personal keys
						foreach (var key in keysWithoutProblems.Where(x => CanNotEncryptFor.Contains(x.Email)).Where(x => !string.IsNullOrEmpty(x.PersonalPubKey)))
						{
							// Only a personal key marks an address as encryptable; since the
							// filter runs lazily, a later key for an address added here is
							// skipped.
							CanEncryptFor.Add(key.Email);

							if (!PublicRSAKeys.Exists(pubKey => pubKey.Item2.SequenceEqual(key.PersonalPubKey)))
								PublicRSAKeys.Add(new Tuple<string, string>(key.UserId, key.PersonalPubKey));
						}

						//Add company keys
						foreach (var key in keysWithoutProblems.Where(x => !string.IsNullOrEmpty(x.CompanyPubKey)))
						{
							// Company keys are taken from every problem-free entry but mark no
							// address as encryptable, and a key string already present is not
							// added again.
							if (!PublicRSAKeys.Exists(pubKey => pubKey.Item2.SequenceEqual(key.CompanyPubKey)))
								PublicRSAKeys.Add(new Tuple<string, string>(key.UserId, key.CompanyPubKey));
						}
					}
				}
			}

		}
	}
}
