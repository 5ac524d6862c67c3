namespace Shared
{
    public class Reflection
    {
        /// <summary>
        /// The fields of the object's type, public or not, that carry an attribute whose type is
        /// named attributeTypeName (the short name, as "ConfigurableAttribute").
        /// </summary>
        public static System.Reflection.FieldInfo[] getFields(object obj, string attributeTypeName)
        {
            System.Collections.ArrayList fields = new System.Collections.ArrayList();
            foreach (System.Reflection.FieldInfo field in obj.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                foreach (object attribute in field.GetCustomAttributes(true))
                {
                    if (attribute.GetType().Name == attributeTypeName)
                    {
                        fields.Add(field);
                        break;
                    }
                }
            }
            return (System.Reflection.FieldInfo[])fields.ToArray(typeof(System.Reflection.FieldInfo));
        }

        /// <summary>
        /// The folder this assembly was loaded from (its original place, not a shadow copy).
        /// </summary>
        public static string getCurrentAssemblyPath()
        {
            return System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        }
    }
}
