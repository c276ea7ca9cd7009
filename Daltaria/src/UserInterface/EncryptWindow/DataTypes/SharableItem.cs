/*
 * Attaches share problems to recipient entries in the encrypt window. Each SharableItem holds an
 * email and, optionally, a ShareProblem whose Message comes from the action's Description(). The
 * properties are plain auto-properties, so the mutating methods raise change notifications
 * themselves. The static helpers apply problems to, or clear them from, a whole observable
 * collection.
 */
using System.Collections.Generic;
using System.Linq;

namespace Daltaria.UserInterface.EncryptWindow.DataTypes
{
	public class ShareProblem : BaseNotifyClass
	{
		public string Message { get; set; }

		public Enums.ShareProblemEnum Action { get; set; }

		public ShareProblem(Enums.ShareProblemEnum action)
		{
			this.Message = action.Description();
			this.Action = action;
			this.RaisePropertyChanged("Message");
			this.RaisePropertyChanged("Action");
		}
	}

	public class SharableItem : BaseNotifyClass
	{
		public string Email { get; set; }

		public ShareProblem ShareProblem { get; set; }

		public bool ShowShareProblem { get; set; }

		public SharableItem(string email)
		{
			this.Email = email;
			this.RaisePropertyChanged("Email");
		}

		public void AssignProblem(Enums.ShareProblemEnum action)
		{
			this.ShareProblem = new ShareProblem(action);
			this.ShowShareProblem = true;
			this.RaisePropertyChanged("ShareProblem");
			this.RaisePropertyChanged("ShowShareProblem");
		}

		public void ResetProblem()
		{
			this.ShareProblem = null;
			this.ShowShareProblem = false;
			this.RaisePropertyChanged("ShareProblem");
			this.RaisePropertyChanged("ShowShareProblem");
		}

		public static void AssignProblemsStatic(System.Collections.ObjectModel.ObservableCollection<SharableItem> share_items, List<System.Tuple<string, Enums.ShareProblemEnum>> problems)
		{
			foreach (SharableItem item in share_items)
			{
				// Matching uses exact, case-sensitive string equality. If several tuples share an
				// email, only the first is applied. Items with no match keep whatever problem they
				// already had, so call ResetProblemsStatic first to get a clean result.
				if (problems.Exists(problem => problem.Item1.Equals(item.Email)))
				{
					item.AssignProblem(problems.First(problem => problem.Item1.Equals(item.Email)).Item2);
				}
			}
		}

		public static void ResetProblemsStatic(System.Collections.ObjectModel.ObservableCollection<SharableItem> share_items)
		{
			foreach (SharableItem item in share_items)
			{
				item.ResetProblem();
			}
		}
	}
}
