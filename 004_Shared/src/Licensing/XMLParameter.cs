namespace Shared.Licensing
{
    /// <summary>
    /// One named value of a secured parameter file, with the label shown to a reader.
    /// </summary>
    public class XMLParameter
    {
        public string label;
        public string name;
        public string value;

        public XMLParameter(string label, string name, string value)
        {
            this.label = label;
            this.name = name;
            this.value = value;
        }
    }
}
