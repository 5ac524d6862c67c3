/*
 * Pairs a label with a string value; ToString returns only the label, so anything displaying the
 * object shows the label.
 */
namespace Shared.DataStructures
{
    public class LabeledString
    {
        public string label_;
        public string stringValue_;

        public LabeledString(string label, string stringValue)
        {
            label_ = label;
            stringValue_ = stringValue;
        }

        public override string ToString()
        {
            return label_;
        }
    }
}
