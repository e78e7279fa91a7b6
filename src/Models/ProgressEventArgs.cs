/*
 * Immutable pair of a percentage and a text, both set once in the constructor and read through
 * getters.
 */
namespace PriraRa.Installer.Models
{
    public class ProgressEventArgs
    {
        public ProgressEventArgs(int percentage, string text)
        {
            Percentage = percentage;
            Text = text;
        }
        public int Percentage { get; }
        public string Text { get; }
    }
}
