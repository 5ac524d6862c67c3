using System.Web;
using System.Web.UI;

namespace Shared.Modules.Wizard {
    /// <summary>
    /// Interface that must be implemented by all wizard controls.
    /// Kept as simple as possible.
    /// </summary>
    public interface IWizard {

        /// <summary>
        /// Title and Description are read-only for callers.
        /// </summary>
        string Title {
            get;
        }

        string Description {
            get;
        }

        // methods that will be called before going to the next or previous step

        void onNextStep();
        /// <summary>
        /// Called before moving back to the previous step.
        /// </summary>
        void onPreviousStep();
    }
}
