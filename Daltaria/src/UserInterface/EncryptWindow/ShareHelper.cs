/*
 * Works out which recipients a file can be encrypted for and collects the public keys to encrypt
 * with. Initialize sets the email list and download mode, then PrepareKeys adds the current user,
 * then company keys from local storage, then keys fetched from the server, blocking until the
 * server call ends. CanNotEncryptFor is recomputed on every read, so each step only looks at
 * recipients that are still unresolved. Problems reported by the server are kept for the filtered
 * problem lists.
 */
using API.Endpoints;
using API.Exceptions;
using API.Responses;
using Shared.DataTypes;
using Shared.Enums;
using Daltaria.UserInterface.EncryptWindow.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using User = Daltaria.User;

namespace Daltaria.UserInterface.EncryptWindow
{
	class ShareHelper
	{
		public List<string> Emails;

		public List<string> CanEncryptFor { get; set; } = new List<string>();

		public List<string> CanEncryptForWithoutCurrentUser
		{
			get { return this.CanEncryptFor.Where(email => !email.Equals(User.Account.CurrentUser.Email)).ToList(); }
		}

		public List<string> CanNotEncryptFor
		{
			// Except works as a set difference, so duplicates collapse: Emails [a, b, a] with
			// CanEncryptFor [me, b] gives [a]. Emails must already be set, which Initialize does.
			get { return this.Emails.Except(this.CanEncryptFor).ToList(); }
		}

		List<Tuple<string, Enums.ShareProblemEnum>> ProblemList { get; set; } = new List<Tuple<string, Enums.ShareProblemEnum>>();

		public List<Tuple<string, Enums.ShareProblemEnum>> UpgradeProblems
		{
			get { return this.ProblemList.Where(problem => problem.Item2.Equals(Enums.ShareProblemEnum.NotUserOnHigherPlan)).ToList(); }
		}

		public List<Tuple<string, Enums.ShareProblemEnum>> EmailProblems
		{
			get { return this.ProblemList.Where(problem => problem.Item2.Equals(Enums.ShareProblemEnum.InvalidEmail)).ToList(); }
		}

		public List<Tuple<string, Enums.ShareProblemEnum>> ShareProblems
		{
			get { return this.ProblemList.Where(problem => problem.Item2.Equals(Enums.ShareProblemEnum.NotRegistered) || problem.Item2.Equals(Enums.ShareProblemEnum.NoKeys)).ToList(); }
		}

		public List<Tuple<string, string>> PublicKeys { get; set; } = new List<Tuple<string, string>>();

		DownloadKeysMode DownloadMode { get; set; }

		public static ShareHelper Initialize(List<string> emails, DownloadKeysMode download_keys_mode)
		{
			ShareHelper helper = new ShareHelper
			{
				Emails = emails,
				DownloadMode = download_keys_mode
			};
			helper.PrepareKeys();
			return helper;
		}

		void PrepareKeys()
		{
			this.CanEncryptFor.Add(User.Account.CurrentUser.Email);
			this.PublicKeys.Add(new Tuple<string, string>(User.Account.CurrentUser.Id, Config.Property.UserPublicKey));
			if (User.Account.CurrentUser.IsAdmin)
				this.PublicKeys.Add(new Tuple<string, string>(User.Account.CurrentUser.Id, Config.Property.CompanyPublicKey));

			this.ProcessLocalStorage();
			// The server call is waited on synchronously; a failure, including
			// ResponseFailedException, comes out of Wait wrapped in an AggregateException.
			Task.Run(async () => await this.ProcessServerAsync()).Wait();
		}

		void ProcessLocalStorage()
		{
			foreach (PublicKey key in LocalStorage.CompanyKeys)
			{
				// Marking an email and adding a key are independent steps: a company key is added
				// even if its email is not a recipient, and is skipped only when the same key
				// string is already held.
				if (this.CanNotEncryptFor.Contains(key.Email))
				{
					this.CanEncryptFor.Add(key.Email);
				}

				if (!this.PublicKeys.Exists(pubKey => pubKey.Item2.SequenceEqual(key.Key)))
				{
					this.PublicKeys.Add(new Tuple<string, string>(key.UUID, key.Key));
				}
			}
		}

		async Task ProcessServerAsync()
		{
			if (this.CanNotEncryptFor.Any())
			{
				APIDownloadKeysResponse response = await DownloadKeysEndpoint.PostAsync(this.CanNotEncryptFor, this.DownloadMode);
				if (response.Success)
				{
					foreach (KeyInstance key in response.Keys)
					{
						if (key.Action.Equals(Enums.ShareProblemEnum.NoProblem))
						{
							// A personal key counts only for an email that is still unresolved and
							// a key not yet held; if the key is a duplicate, the email stays in
							// CanNotEncryptFor. The company key check below ignores the email.
							if (!string.IsNullOrEmpty(key.PersonalPubKey) && this.CanNotEncryptFor.Contains(key.Email) && !this.PublicKeys.Exists(pubKey => pubKey.Item2.SequenceEqual(key.PersonalPubKey)))
							{
								this.CanEncryptFor.Add(key.Email);
								this.PublicKeys.Add(new Tuple<string, string>(key.UserId, key.PersonalPubKey));
							}

							if (!string.IsNullOrEmpty(key.CompanyPubKey) && !this.PublicKeys.Exists(pubKey => pubKey.Item2.SequenceEqual(key.CompanyPubKey)))
							{
								this.PublicKeys.Add(new Tuple<string, string>(key.UserId, key.CompanyPubKey));
							}
						}
						else
						{
							this.ProblemList.Add(new Tuple<string, Enums.ShareProblemEnum>(key.Email, key.Action));
						}
					}
				}
				else
				{
					throw new ResponseFailedException();
				}
			}
		}
	}
}
