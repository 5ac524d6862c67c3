using System;

namespace Shared.DataStructures
{
	/// <summary>
	///     a label and guid pair so that it can be added to lists and
	///     help identify the item whose id is in the list
	/// </summary>
	public class LabeledGuid
	{
		public string label;
		/// <summary>
		/// Both are public fields; nothing checks for a null label or Guid.Empty.
		/// </summary>
		public Guid guid;

		/// <summary>
		///     initialize a LabeledGuid with the specified label and guid
		/// </summary>
		/// <param name="label">the label for the specified guid</param>
		/// <param name="guid">the guid for the specified label</param>
		public LabeledGuid(string label, Guid guid)
		{
			this.label = label;
			this.guid = guid;
		}

		/// <summary>
		///     return the label for this LabeledGuid, this is so that if its
		///     asked to display itself it shows, what?  we want it to show
		///     the label so that a human user can see what the guid is.
		/// </summary>
		/// <returns>
		///     the string representation of this object which is just the label
		/// </returns>
		public override string ToString()
		{
			// List controls show this text, so entries with the same label look alike and only the
			// guid tells them apart.
			return label;
		}
	}
}
