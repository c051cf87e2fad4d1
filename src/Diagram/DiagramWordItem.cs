/*
 * Plain holder that pairs a text box id with its word and an optional localized word, which stays
 * null when omitted.
 */
namespace Diagram
{
    public class DiagramWordItem
    {
        public string strTextBoxId;
        public string strWord;
        public string strLocaleWord;

        public DiagramWordItem(string id, string word, string localeWord = null)
        {
            strTextBoxId = id;
            strWord = word;
            strLocaleWord = localeWord;
        }
    }
}
