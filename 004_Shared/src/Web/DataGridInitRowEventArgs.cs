using System;
using System.Data;

namespace Shared.Web
{
	/// <summary>
	/// IssueDataGridInitRowEvent args
	/// </summary>
	public sealed class DataGridInitRowEventArgs : EventArgs
	{
		/// <summary>
		/// Row
		/// </summary>
		public System.Data.DataRow Row;
	}
}
