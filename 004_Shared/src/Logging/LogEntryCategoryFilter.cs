/*
 * Passes or blocks log entries by a category list: with Allow true only listed categories pass,
 * with Allow false listed categories are blocked.
 */
using System.Collections;

namespace Shared.Logging {
	public class LogEntryCategoryFilter : LogEntryFilter {
		public bool Allow {
			get {return _allow;}
			set {_allow = value;}
		}

		protected IList Categories {
			get {return _categories;}
			set {_categories = value;}
		}

		private IList _categories = new ArrayList();
		private bool _allow = true;

		protected LogEntryCategoryFilter() {}

		public LogEntryCategoryFilter(bool allowFlag) : this() {
			Allow = allowFlag;
		}

		public void AddCategory(object aCategory) {
			Categories.Add(aCategory);
		}

		public void removeCategory(object aCategory) {
			Categories.Remove(aCategory);
		}

		protected override bool CanPass(LogEntry aLogEntry) {
			// Example: categories {"Db"} with Allow false lets an entry with category "Net" pass
			// and blocks "Db"; matching uses the list's Contains.
			bool categoryMatchesCategoryFilter = Categories.Contains(aLogEntry.Category);
			if (!Allow)
				return !categoryMatchesCategoryFilter;
			else
				return categoryMatchesCategoryFilter;
		}
	}
}
