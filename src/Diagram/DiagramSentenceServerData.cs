/*
 * Plain holder for one diagram sentence. The constructor fills only the id and text, leaving the
 * audio path, locale and country code null until they are set.
 */
namespace Diagram
{
    public class DiagramSentenceServerData
    {
        public string strSentenceId;
        public string strSentence;
        public string sentenceAudioPath;
        public string sentenceLocale;
        public string countryCd;

        public DiagramSentenceServerData(string strSentenceId, string strSentence)
        {
            this.strSentenceId = strSentenceId;
            this.strSentence = strSentence;
        }
    }
}
