using System.Web.UI;

namespace CallAlert {
    /// <summary>
    /// Signature of the delegate for a before button click event
    /// </summary>
    /// <param name="errorMessage">Error message in case of cancel</param>
    /// <param name="cancel">Set to true if the action must be canceled</param>
    public delegate void beforeButonClick(ref bool cancel, ref string errorMessage);

}
