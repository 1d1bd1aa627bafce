namespace GLET_WebApi.Areas.HelpPage
{
    /// <summary>
    /// A help page sample given as plain text.
    /// </summary>
    public class TextSample
    {
        public TextSample(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
