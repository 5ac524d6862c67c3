using System.Collections;

namespace Shared.Licensing
{
    /// <summary>
    /// The parameters of a secured parameter file in file order; a name that is not there reads
    /// as null.
    /// </summary>
    public class XMLParameters
    {
        private ArrayList items_ = new ArrayList();

        public void add(string label, string name, string value)
        {
            add(new XMLParameter(label, name, value));
        }

        public void add(XMLParameter parameter)
        {
            items_.Add(parameter);
        }

        public int count
        {
            get
            {
                return items_.Count;
            }
        }

        public XMLParameter this[int index]
        {
            get
            {
                return (XMLParameter)items_[index];
            }
        }

        public XMLParameter this[string name]
        {
            get
            {
                foreach (XMLParameter parameter in items_)
                    if (parameter.name == name)
                        return parameter;
                return null;
            }
        }
    }
}
