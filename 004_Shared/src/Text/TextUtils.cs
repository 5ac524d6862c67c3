namespace Shared.Text
{
    public class TextUtils
    {
        /// <summary>
        /// Splits on the whole separator; empty parts are kept, so a trailing separator gives an
        /// empty last part.
        /// </summary>
        public static string[] split(string s, string separator)
        {
            return s.Split(new string[] { separator }, System.StringSplitOptions.None);
        }
    }
}
